/*
 * Fills every axis of an mcMMC100Device with the same attribute replies, opens it, and links an
 * mcMMC100 controller to it through two events. The controller's Transmit handler sets the pending
 * reply state and forwards the message to the device. Replies from the device go back to the
 * controller for decoding. Main polls until querySystem returns 10, prints each stage's
 * attributes, then sends each well-formed argument. Both handlers are attached before any traffic
 * starts.
 */
using System;
using System.IO;
using SELNOVIA.COMM;
using SELNOVIA.Controller.MMC100;

namespace SELNOVIA.Examples
{
    // Joins an mcMMC100 to the MMC-100 stand-in of stubs/ as a program joins it to the serial port:
    // discovers the axes, shows their attribute sheets, then sends each argument (e.g. 1POS? 3VEL2.5 3VEL?).
    class Program
    {
        static mcMMC100Device port;
        static mcMMC100 controller;

        static void Main(string[] args)
        {
            // Each row is a command code and its reply; DBD, PID and POS replies hold several
            // comma-separated values.
            string[,] values = {
                { "AMX", "2000" }, { "VER", "Firmware Version 1.2" }, { "VMX", "100" }, { "JAC", "50" },
                { "TLN", "-25" }, { "TLP", "25" }, { "REZ", "10" }, { "ENC", "0.1" }, { "FBK", "3" },
                { "DBD", "5,0.1" }, { "PID", "1.5,0.2,0.05" }, { "EPL", "0" }, { "ACC", "200" },
                { "VEL", "10" }, { "ANR", "0" }, { "POS", "1.234567,1.234600" }, { "DEC", "200" }, { "MPL", "0" } };

            // the MMC-100 stand-in with axes 1 and 3 on its chain
            port = new mcMMC100Device(1, 3);
            foreach (int axis in port.Axes.Keys)
            {
                // Every axis key receives the same 18 pairs.
                for (int i = 0; i < values.GetLength(0); i++)
                    port.Axes[axis][values[i, 0]] = values[i, 1];
            }
            port.event_OnMsgReceived += OnMsgReceived;
            port.Open("MMC-100", 38400);

            controller = new mcMMC100();
            controller.Transmit += Transmit;

            while (controller.querySystem() != 10)
                ;

            Console.WriteLine("OpMode " + controller.OpMode.ToString());
            foreach (mcMMC101 stage in controller.Stages)
            {
                Console.WriteLine("Axis " + stage.Axis.ToString());
                stage.updateAttributes(true);
                foreach (ucMMCAttribute attribute in stage.DeviceAttributes)
                    Console.WriteLine("  " + attribute.Name + ": " + attribute.Value);
            }

            mcInstruction instruction = new mcInstruction(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "commands.xml"));
            foreach (string msg in args)
            {
                // Strips the axis digits, so "3VEL2.5" becomes "VEL2.5"; input without digits, or
                // with fewer than three characters left, is rejected.
                string cmd = msg.TrimStart("0123456789".ToCharArray());
                if (cmd.Length == msg.Length || cmd.Length < 3)
                {
                    Console.WriteLine("> " + msg + ": expected <axis><CMD>? or <axis><CMD><value>, e.g. 1POS?");
                    continue;
                }
                mcCommand command = instruction.getCommand(cmd.Substring(0, 3));
                Console.WriteLine("> " + msg + ((command != null) ? " (" + command.CmdNName + ")" : ""));
                controller.TransmitMessage(msg, true);
                instruction.updateHistory(msg);
            }
            port.Close();
        }

        // the controller's Transmit event: set the reply state, then send the message on the link
        static void Transmit(String msg, Boolean visible)
        {
            string cmd = msg.TrimStart("0123456789".ToCharArray());
            // For "3VEL2.5" the stripped prefix is "3", which is passed as axis 3 with code "VEL",
            // before the message reaches the device.
            controller.setState(Convert.ToInt32(msg.Substring(0, msg.Length - cmd.Length)), cmd.Substring(0, 3), visible);
            port.TransmitCmd(msg);
        }

        static void OnMsgReceived(object sender, string msg)
        {
            // Decoding comes first, so Visible reflects the state set when the message was sent.
            controller.decodeStageResponse(msg);
            if (controller.Visible)
                Console.WriteLine(controller.ActiveStage.PaintTerminal(msg));
        }
    }
}
