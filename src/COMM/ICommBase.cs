/*
 * Defines a communication link: open by host and port, close, send messages or commands, raise
 * PortEventHandler events for received text and status changes, and expose message counts and the
 * list of ports.
 */
using System.Collections.ObjectModel;

namespace SELNOVIA.COMM
{
    public delegate void PortEventHandler(object sender, string msg);

    public interface ICommBase
    {
        bool IsValidDevice { get; set; }
        bool IsDiscovery { get; set; }
        bool IsOpen { get; }

        string PortName { get; set; }
        int InMsgCount { get; set; }
        int OutMsgCount { get; set; }
        ObservableCollection<string> AvailablePorts { get; }
        int PortCount { get; }

        event PortEventHandler event_OnMsgReceived;
        event PortEventHandler event_OnPortStatusChange;

        bool Open(string host, int port);
        void Close();
        void TransmitMsg(string msg);
        void TransmitCmd(string msg);
    }
}
