// STAND-IN: a plain stand-in for the MMC-100 controller and its MMC-101 axes behind the serial link.
// It is not the device: each axis answers a query "<axis><CMD>?" with "#" and the value its caller
// gave it for that command, and stores the value of a set "<axis><CMD><value>".
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SELNOVIA.COMM
{
    public class mcMMC100Device : ICommBase
    {
        private Dictionary<int, Dictionary<string, string>> _Axes;
        private ObservableCollection<string> _AvailablePorts;
        private bool _IsOpen;

        public event PortEventHandler event_OnMsgReceived;
        public event PortEventHandler event_OnPortStatusChange;

        // PROPERTIES
        // ----------
        public Dictionary<int, Dictionary<string, string>> Axes
        {
            get { return _Axes; }
        }

        private bool _IsValidDevice;
        public bool IsValidDevice { get => _IsValidDevice; set => _IsValidDevice = value; }
        private bool _IsDiscovery;
        public bool IsDiscovery { get => _IsDiscovery; set => _IsDiscovery = value; }
        private string _PortName;
        public string PortName { get => _PortName; set => _PortName = value; }
        private int _InMsgCount;
        public int InMsgCount { get => _InMsgCount; set => _InMsgCount = value; }
        private int _OutMsgCount;
        public int OutMsgCount { get => _OutMsgCount; set => _OutMsgCount = value; }

        public bool IsOpen
        {
            get { return _IsOpen; }
        }

        public ObservableCollection<string> AvailablePorts
        {
            get { return _AvailablePorts; }
        }

        public int PortCount
        {
            get { return _AvailablePorts.Count; }
        }

        // CONSTRUCTOR
        // -----------
        public mcMMC100Device(params int[] axes)
        {
            _Axes = new Dictionary<int, Dictionary<string, string>>();
            _AvailablePorts = new ObservableCollection<string>();

            foreach (int axis in axes)
            {
                _Axes[axis] = new Dictionary<string, string>();
            }
        }

        // FUNCTIONS/METHODS
        // -----------------
        public bool Open(string host, int port)
        {
            _IsOpen = true;
            return true;
        }

        public void Close()
        {
            _IsOpen = false;
        }

        public void TransmitMsg(string msg)
        {
            TransmitCmd(msg);
        }

        // "<axis><CMD>?" answers "#<value>"; "<axis><CMD><value>" stores the value
        public void TransmitCmd(string msg)
        {
            int pos = 0;
            string value;

            while (pos < msg.Length && Char.IsDigit(msg[pos]))
                pos++;

            if (pos == 0 || msg.Length < pos + 3)
                return;

            int axis = Convert.ToInt32(msg.Substring(0, pos));
            if (!_Axes.ContainsKey(axis))
                return;     // an empty place on the chain answers nothing

            string cmd = msg.Substring(pos, 3);
            string arg = msg.Substring(pos + 3);

            if (arg == "?")
            {
                _Axes[axis].TryGetValue(cmd, out value);
                if (event_OnMsgReceived != null)
                    event_OnMsgReceived(this, "#" + value);
            }
            else
                _Axes[axis][cmd] = arg;
        }
    }
}
