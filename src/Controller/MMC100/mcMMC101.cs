/*
 * Holds one axis's settings and readings for an mcMMC100 host, filled from text replies to that
 * host's queries. The host's State says which query the current reply answers: decodeStatus parses
 * the reply into the matching typed property, and PaintTerminal turns the same reply into readable
 * terminal text. updateAttributes then copies the stored values into DeviceAttributes as labelled
 * rows with linear or rotary units, and populateTree gives a tree node that names the axis. Host
 * must be set, and its State must match the reply, before either parser is called, because both
 * read State at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace SELNOVIA.Controller.MMC100 {

    /// <summary>
    /// Marked serializable and given an XML root namespace, so XmlSerializer can write it.
    /// XmlSerializer writes the public fields and the public read/write properties.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://www.stagecontrols.example")]
    public class mcMMC101 {
        
        /// <summary>
        /// Owning controller object, shared with the other axes that use it. Its State chooses how
        /// a reply is parsed, and its Visible flag decides whether PaintTerminal returns text. It
        /// is null after the parameterless constructor.
        /// </summary>
        private mcMMC100 _Host;
        public mcMMC100 Host { get => _Host; set => _Host = value; }
        /// <summary>
        /// Axis number. It is put in front of every PaintTerminal line and in the tree header.
        /// </summary>
        private int _Axis;
        public int Axis { get => _Axis; set => _Axis = value; }

        private int _AddressMode;
        public int AddressMode { get => _AddressMode; set => _AddressMode = value; }
        private float _Acceleration;
        public float Acceleration { get => _Acceleration; set => _Acceleration = value; }
        private float _MaxAcceleration;
        public float MaxAcceleration { get => _MaxAcceleration; set => _MaxAcceleration = value; }
        private string _FirmwareVersion;
        public string FirmwareVersion { get => _FirmwareVersion; set => _FirmwareVersion = value; }
        private float _Deceleration;
        public float Deceleration { get => _Deceleration; set => _Deceleration = value; }
        public int _DeadbandCount;
        public int DeadbandCount { get => _DeadbandCount; set => _DeadbandCount = value; }
        private float _DeadbandTimeout;
        public float DeadbandTimeout { get => _DeadbandTimeout; set => _DeadbandTimeout = value; }
        private float _EncoderResolution;
        public float EncoderResolution { get => _EncoderResolution; set => _EncoderResolution = value; }
        private int _EncoderChannel;
        public int EncoderChannel { get => _EncoderChannel; set => _EncoderChannel = value; }
        private int _EncoderPolarity;
        public int EncoderPolarity { get => _EncoderPolarity; set => _EncoderPolarity = value; }
        private int _ControlLoopMode;
        public int ControlLoopMode { get => _ControlLoopMode; set => _ControlLoopMode = value; }
        private float _JogAcceleration;
        public float JogAcceleration { get => _JogAcceleration; set => _JogAcceleration = value; }
        /// <summary>
        /// Raw value from the MOT reply. PaintTerminal reads a leading 0 as motor current off and
        /// any other digit as on.
        /// </summary>
        private int _MotorOn;
        public int MotorOn { get => _MotorOn; set => _MotorOn = value; }
        private int _MotorPolarity;
        public int MotorPolarity { get => _MotorPolarity; set => _MotorPolarity = value; }
        private float _PIDkp;
        public float PIDkp { get => _PIDkp; set => _PIDkp = value; }
        private float _PIDki;
        public float PIDki { get => _PIDki; set => _PIDki = value; }
        private float _PIDkd;
        public float PIDkd { get => _PIDkd; set => _PIDkd = value; }
        private double _PositionTheoretical;
        public double PositionTheoretical { get => _PositionTheoretical; set => _PositionTheoretical = value; }
        private double _PositionEncoder;
        public double PositionEncoder { get => _PositionEncoder; set => _PositionEncoder = value; }
        private float _Resolution;
        public float Resolution { get => _Resolution; set => _Resolution = value; }
        private float _SoftLimitNegative;
        public float SoftLimitNegative { get => _SoftLimitNegative; set => _SoftLimitNegative = value; }
        private float _SoftLimitPositive;
        public float SoftLimitPositive { get => _SoftLimitPositive; set => _SoftLimitPositive = value; }
        /// <summary>
        /// Kept as one decimal integer parsed from the STA reply; the individual bits are not split
        /// out here.
        /// </summary>
        private int _SystemStatusByte;
        public int SystemStatusByte { get => _SystemStatusByte; set => _SystemStatusByte = value; }
        private float _MaxVelocity;
        public float MaxVelocity { get => _MaxVelocity; set => _MaxVelocity = value; }
        private int _RunProgramAtStartup;
        public int RunProgramAtStartup { get => _RunProgramAtStartup; set => _RunProgramAtStartup = value; }
        private float _TravelVelocity;
        public float TravelVelocity { get => _TravelVelocity; set => _TravelVelocity = value; }
        /// <summary>
        /// Rows rebuilt by updateAttributes. Because this is an ObservableCollection, bound views
        /// are notified of the Clear and of each Add.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ucMMCAttribute> _DeviceAttributes;
        public System.Collections.ObjectModel.ObservableCollection<ucMMCAttribute> DeviceAttributes { get => _DeviceAttributes; set => _DeviceAttributes = value; }


        /// <summary>
        /// Builds an axis for a host. Every construction resets the shared host's State to NXX, so
        /// a reply still pending on that host is no longer read as its earlier query. A null host
        /// throws when State is set.
        /// </summary>
        public mcMMC101(Int32 axis, mcMMC100 host){
            Axis = axis;
            FirmwareVersion = "?";
            Host = host;
            Host.State = rxState.NXX;
            _DeviceAttributes = new System.Collections.ObjectModel.ObservableCollection<ucMMCAttribute>();
        }

        /// <summary>
        /// Parameterless constructor, which XmlSerializer needs to create the type. It leaves Host
        /// null, so decodeStatus and PaintTerminal can't be used until Host is assigned.
        /// </summary>
        public mcMMC101()
        {
            // Only this constructor starts the deadband count at 1; the other two leave it at 0
            // until a DBD reply arrives.
            _DeadbandCount = 1;
            _DeviceAttributes = new System.Collections.ObjectModel.ObservableCollection<ucMMCAttribute>();
        }

        /// <summary>
        /// Same as the integer constructor, but the axis number comes from text. Convert.ToInt32
        /// throws FormatException on non-numeric text and gives 0 for a null string.
        /// </summary>
        public mcMMC101(String axis, mcMMC100 host)
        {
            Axis = Convert.ToInt32(axis);
            FirmwareVersion = "?";
            Host = host;
            Host.State = rxState.NXX;
            _DeviceAttributes = new System.Collections.ObjectModel.ObservableCollection<ucMMCAttribute>();
        }

        /// <summary>
        /// Parses one reply into the property that matches Host.State. Each case catches its own
        /// conversion error, writes a line to the console and keeps the old value. A case that
        /// splits on commas may already have updated its first field before a later part fails.
        /// </summary>
        public void decodeStatus(String msg) {
            int pos;
            // Removes every '#' and every space, so a reply such as "# 12.5" parses as "12.5".
            // Line breaks are not removed here; the Convert numeric parsers accept trailing white
            // space.
            msg = msg.Replace("#", "");
            msg = msg.Replace(" ", "");
            // Only the states listed below change anything. Any other state, for example ERR, CER,
            // HOM or PGS, leaves every property untouched.
            switch (Host.State)
            {
                case rxState.ACC:
                    try { Acceleration = Convert.ToSingle(msg); } catch { Console.WriteLine(" Failure to convert Acceleration"); }
                    break;
                case rxState.AMX:
                    try { MaxAcceleration = Convert.ToSingle(msg); } catch { Console.WriteLine(" Failure to convert Max Acceleration"); }
                    break;
                case rxState.ANR:
                    try { AddressMode = Convert.ToInt32(msg); } catch { Console.WriteLine(" Failure Address Mode"); }
                    break;
                // Expects "count,timeout". For example "1,0.5" gives pos 1, DeadbandCount 1,
                // leaves "0.5" and sets DeadbandTimeout 0.5. Without a comma, pos is -1 and
                // Substring throws, so nothing is assigned.
                case rxState.DBD:
                    try{
                        pos = msg.IndexOf(',');
                        DeadbandCount = Convert.ToInt32(msg.Substring(0, pos));
                        msg = msg.Remove(0, pos+1);
                        DeadbandTimeout = Convert.ToSingle(msg);
                    }catch{Console.WriteLine("Failure to convert for DBD");}
                    break;
                case rxState.DEC:
                    try { Deceleration = Convert.ToSingle(msg); } catch { Console.WriteLine("Failure to convert for DBD"); }
                    break;
                case rxState.EAD:
                    try { EncoderChannel = Convert.ToInt32(msg); } catch { Console.WriteLine("Failure to convert for EAD"); }
                    break;
                case rxState.ENC:
                    try { EncoderResolution = Convert.ToSingle(msg); } catch { Console.WriteLine("Failure to convert for ENC"); }
                    break;
                case rxState.EPL:
                    try { EncoderPolarity = Convert.ToInt32(msg); } catch { Console.WriteLine("Failure to convert for EPL"); }
                    break;
                case rxState.FBK:
                    try { ControlLoopMode = Convert.ToInt32(msg); } catch { Console.WriteLine("Failure to convert for FBK"); }
                    break;
                case rxState.JAC:
                    try { JogAcceleration = Convert.ToSingle(msg); } catch { Console.WriteLine("Failure to convert for JAC"); }
                    break;
                case rxState.MPL:
                    try { MotorPolarity = Convert.ToInt32(msg); } catch { Console.WriteLine("Failure to convert for MPL"); }
                    break;
                case rxState.MOT:
                    try { MotorOn = Convert.ToInt32(msg); } catch { Console.WriteLine("Failure to convert for MOT"); }
                    break;
                // Expects "kp,ki,kd". For example "0.5,0.1,0.02" sets Kp 0.5, then Ki 0.1 from
                // "0.1,0.02", then Kd 0.02. An empty middle value, as in "0.5,,0.02", finds the
                // comma at 0, so Ki becomes 0 and Kd is still 0.02. An empty tail gives Kd 0.
                case rxState.PID:
                    try
                    {
                        pos = msg.IndexOf(',');
                        PIDkp = Convert.ToSingle(msg.Substring(0, pos));
                        msg = msg.Remove(0, pos + 1);
                        pos = msg.IndexOf(',');
                        PIDki = pos > 0 ? Convert.ToSingle(msg.Substring(0, pos)) : 0;
                        msg = msg.Remove(0, pos + 1);
                        PIDkd = msg.Length > 0 ? Convert.ToSingle(msg) : 0;
                    }catch { Console.WriteLine("Failure to convert for PID"); }
                    break;
                // Expects "theoretical,encoder" as two doubles. For example "10.25,10.24" sets
                // PositionTheoretical 10.25 and PositionEncoder 10.24. A missing comma throws
                // before either is set.
                case rxState.POS:
                    try
                    {
                        pos = msg.IndexOf(',');
                        PositionTheoretical = Convert.ToDouble(msg.Substring(0, pos));
                        msg = msg.Remove(0, pos + 1);
                        PositionEncoder = Convert.ToDouble(msg);
                    }
                    catch { Console.WriteLine("Failure to convert for POS"); }
                    break;
                case rxState.REZ:
                    try { Resolution = Convert.ToSingle(msg); } catch { Console.WriteLine("Failure to convert for REZ"); }
                    break;
                case rxState.STA:
                    try { SystemStatusByte = Convert.ToInt32(msg); } catch { Console.WriteLine("Failure to convert for STA"); }
                    break;
                case rxState.TLN:
                    try { SoftLimitNegative = Convert.ToSingle(msg); } catch { Console.WriteLine("Failure to convert for TLN"); }
                    break;
                case rxState.TLP:
                    try { SoftLimitPositive = Convert.ToSingle(msg); } catch { Console.WriteLine("Failure to convert for TLP"); }
                    break;
                case rxState.VEL:
                    try { TravelVelocity = Convert.ToSingle(msg); } catch { Console.WriteLine("Failure to convert for VEL"); }
                    break;
                // Spaces are already gone, so the words are removed in their joined form. A reply
                // reading "Firmware Version 1.2" ends as "1.2". Whatever remains, even text that
                // isn't a number, is stored as it is.
                case rxState.VER:
                    try { 
                        msg = msg.Replace("Firmware","");
                        msg = msg.Replace("Version", "");
                        FirmwareVersion = msg; 
                    } 
                    catch { Console.WriteLine("Failure to convert for VER"); }
                    break;
                case rxState.VMX:
                    try { MaxVelocity = Convert.ToSingle(msg); } catch { Console.WriteLine("Failure to convert for VMX"); }
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the display rows from the stored values in a fixed order of 20 entries. Only
        /// the unit labels differ between linear (mm) and rotary (Deg) stages. It reads the fields
        /// and doesn't query the device, so call it after the replies have been decoded.
        /// </summary>
        public void updateAttributes(Boolean isLinear)
        {
            // Clearing first keeps the row count at 20 on repeated calls instead of adding
            // duplicate rows.
            DeviceAttributes.Clear();
            if (isLinear)
            {
                DeviceAttributes.Add(new ucMMCAttribute("Firmware Version", _FirmwareVersion, ""));
                DeviceAttributes.Add(new ucMMCAttribute("Acceleration", Acceleration, "mm/s²"));
                DeviceAttributes.Add(new ucMMCAttribute("Max Acceleration", MaxAcceleration, "mm/s²"));
                DeviceAttributes.Add(new ucMMCAttribute("Deceleration", _Deceleration, "mm/s²"));
                DeviceAttributes.Add(new ucMMCAttribute("DeadBand Count", _DeadbandCount, "steps"));
                DeviceAttributes.Add(new ucMMCAttribute("DeadBand Timeout", _DeadbandTimeout, "sec"));
                DeviceAttributes.Add(new ucMMCAttribute("Encoder Resolution", _EncoderResolution, "um/cnt"));
                // Polarity codes are shown as words: 0 is Normal and any other value is Reverse.
                DeviceAttributes.Add(new ucMMCAttribute("Encoder Polarity", ((EncoderPolarity == 0) ? "Normal Mode" : "Reverse Mode" ), ""));
                DeviceAttributes.Add(new ucMMCAttribute("Motor Polarity", ((MotorPolarity == 0) ? "Normal Mode" : "Reverse Mode"), ""));
                // Any nonzero ControlLoopMode is shown here as Closed Loop.
                DeviceAttributes.Add(new ucMMCAttribute("Control", (ControlLoopMode == 0) ?"Open Loop":"Closed Loop", ""));
                DeviceAttributes.Add(new ucMMCAttribute("PID Kp", PIDkp, ""));
                DeviceAttributes.Add(new ucMMCAttribute("PID Ki", PIDki, ""));
                DeviceAttributes.Add(new ucMMCAttribute("PID kd", PIDkd, ""));
                DeviceAttributes.Add(new ucMMCAttribute("Position Theoretical", PositionTheoretical, "mm"));
                DeviceAttributes.Add(new ucMMCAttribute("Position Encoder", PositionEncoder, "mm"));
                DeviceAttributes.Add(new ucMMCAttribute("Resolution", Resolution, "st/um"));
                DeviceAttributes.Add(new ucMMCAttribute("- Soft Limit Position", SoftLimitNegative, "mm"));
                DeviceAttributes.Add(new ucMMCAttribute("+ Soft Limit Position", SoftLimitPositive, "mm"));
                DeviceAttributes.Add(new ucMMCAttribute("Travel Velocity", TravelVelocity, "mm/s"));
                DeviceAttributes.Add(new ucMMCAttribute("Max Velocity", MaxVelocity, "mm/s"));
            }
            else
            {
                // Rotary branch: same rows and order as the linear branch, with degree units in
                // place of millimetres.
                DeviceAttributes.Add(new ucMMCAttribute("Firmware Version", _FirmwareVersion, ""));
                DeviceAttributes.Add(new ucMMCAttribute("Acceleration", Acceleration, "Deg/s²"));
                DeviceAttributes.Add(new ucMMCAttribute("Max Acceleration", MaxAcceleration, "Deg/s²"));
                DeviceAttributes.Add(new ucMMCAttribute("Deceleration", _Deceleration, "Deg/s²"));
                DeviceAttributes.Add(new ucMMCAttribute("DeadBand Count", _DeadbandCount, "steps"));
                DeviceAttributes.Add(new ucMMCAttribute("DeadBand Timeout", _DeadbandTimeout, "sec"));
                DeviceAttributes.Add(new ucMMCAttribute("Encoder Resolution", _EncoderResolution, "uDeg/cnt"));
                DeviceAttributes.Add(new ucMMCAttribute("Encoder Polarity", ((EncoderPolarity == 0) ? "Normal Mode" : "Reverse Mode"), ""));
                DeviceAttributes.Add(new ucMMCAttribute("Motor Polarity", ((MotorPolarity == 0) ? "Normal Mode" : "Reverse Mode"), ""));
                DeviceAttributes.Add(new ucMMCAttribute("Control", (ControlLoopMode == 0) ? "Open Loop" : "Closed Loop", ""));
                DeviceAttributes.Add(new ucMMCAttribute("PID Kp", PIDkp, ""));
                DeviceAttributes.Add(new ucMMCAttribute("PID Ki", PIDki, ""));
                DeviceAttributes.Add(new ucMMCAttribute("PID kd", PIDkd, ""));
                DeviceAttributes.Add(new ucMMCAttribute("Position Theoretical", PositionTheoretical, "Deg"));
                DeviceAttributes.Add(new ucMMCAttribute("Position Encoder", PositionEncoder, "Deg"));
                DeviceAttributes.Add(new ucMMCAttribute("Resolution", Resolution, "st/uDeg"));
                DeviceAttributes.Add(new ucMMCAttribute("- Soft Limit Position", SoftLimitNegative, "Deg"));
                DeviceAttributes.Add(new ucMMCAttribute("+ Soft Limit Position", SoftLimitPositive, "Deg"));
                DeviceAttributes.Add(new ucMMCAttribute("Travel Velocity", TravelVelocity, "Deg/s"));
                DeviceAttributes.Add(new ucMMCAttribute("Max Velocity", MaxVelocity, "Deg/s"));
            }

        }

        /// <summary>
        /// Returns a new, already expanded node with only a header, for example "MMC-100 - Axis:
        /// 2". It has no children, and each call makes a fresh node that the caller places.
        /// </summary>
        public TreeViewItem populateTree(){
            return new TreeViewItem { Header = "MMC-100 - Axis: " + Axis.ToString(), IsExpanded = true };
        }

        /// <summary>
        /// Formats one reply as text for the terminal, using Host.State to pick the wording. Any
        /// exception during formatting is caught and replaced by a fixed "? Bad Response" line. The
        /// text is built even when the host is hidden, but it is returned only when Host.Visible is
        /// true.
        /// </summary>
        public String PaintTerminal(String msg) {
            int pos;
            StringBuilder retVal = new StringBuilder(1024);
            try
            {
                switch (Host.State)
                {
                    case rxState.ACC:
                        // Only this case strips carriage returns and line feeds. Most other cases
                        // remove only '#', so any line break in the reply stays in the text.
                        msg = msg.Replace("\n", "");
                        msg = msg.Replace("\r", "");
                        msg = msg.Replace("#", "");
                        retVal.Append("Axis #" + Axis.ToString() + " Acceleration: " + msg + " mm/s2");
                        break;
                    case rxState.AMX:
                        msg = msg.Replace("#", "");
                        retVal.Append("Axis #" + Axis.ToString() + " Max Acceleration: " + msg + " mm/s2");
                        break;
                    case rxState.ANR:
                        msg = msg.Replace("#", "");
                        // Mode replies are read from their first character alone: "0" picks the
                        // first wording and any other character the second. An empty reply makes
                        // Substring throw, which gives the Bad Response line.
                        if (msg.Substring(0, 1) == "0")
                            retVal.Append("Axis #" + Axis.ToString() + " In Auto Assign Axis Mode");
                        else
                            retVal.Append("Axis #" + Axis.ToString() + " In Manual Axis Mode");
                        break;
                    // Error-count replies are appended exactly as received, '#' included.
                    case rxState.CER:
                        retVal.Append("Axis #" + Axis.ToString() + " Errors:" + msg);
                        break;
                    // The '#' is not removed in this case, so the count is read starting at index
                    // 1. For "#1,0.5", pos is 2, Substring(1, 2) appends "1,", and removing up to
                    // the comma leaves "0.5" as the timeout.
                    case rxState.DBD:
                        pos = msg.IndexOf(',');
                        retVal.Append("Axis #" + Axis.ToString() + " DeadBand: Encoder Count: " + msg.Substring(1, pos));
                        pos = msg.IndexOf(',');
                        msg = msg.Remove(0, pos + 1);
                        retVal.Append(" TimeOut: " + msg);
                        break;
                    case rxState.DEC:
                        msg = msg.Replace("#", "");
                        retVal.Append("Axis #" + Axis.ToString() + " Deceleration: " + msg + " mm/s2");
                        break;
                    case rxState.EAD:
                        msg = msg.Replace("#", "");
                        if (msg.Substring(0, 1) == "0")
                            retVal.Append("Axis #" + Axis.ToString() + " Encoder Mode: Digital");
                        else
                            retVal.Append("Axis #" + Axis.ToString() + " Encoder Mode: Analog");
                        break;
                    case rxState.ENC:
                        msg = msg.Replace("#", "");
                        msg = msg.Replace(" ", "");
                        retVal.Append("Axis #" + Axis.ToString() + " Encoder Resolution: " + msg + " um");
                        break;
                    case rxState.EPL:
                        msg = msg.Replace("#", "");
                        if (msg.Substring(0, 1) == "0")
                            retVal.Append("Axis #" + Axis.ToString() + " Encoder Polarity in Normal Mode");
                        else
                            retVal.Append("Axis #" + Axis.ToString() + " Encoder Polarity in Reverse Mode");
                        break;
                    // Splits a reply that carries several '#'-prefixed messages into one output
                    // line each. It uses a larger builder for the longer result.
                    case rxState.ERR:
                        msg = msg.Replace("\n", "");
                        msg = msg.Replace("\r", "");
                        retVal = new StringBuilder(8192);
                        pos = msg.IndexOf('#');
                        // For "#E1#E2": the first pass removes the leading '#', finds the next '#'
                        // at 2, writes "E1" and keeps "#E2". The second pass writes "E2", finds no
                        // '#' and ends the loop. Text before the first '#' is dropped, and a reply
                        // with no '#' gives empty text.
                        while (pos != -1)
                        {
                            pos = msg.IndexOf('#');
                            if (pos == 0)
                            {
                                msg = msg.Remove(0, 1);
                                pos = msg.IndexOf('#');
                                if (pos == -1)
                                    retVal.AppendLine("Axis #" + Axis.ToString() + " " + msg);
                                else
                                {
                                    retVal.AppendLine("Axis #" + Axis.ToString() + " " + msg.Substring(0, pos));
                                    msg = msg.Remove(0, pos);
                                }
                            }
                            else
                                msg = msg.Remove(0, pos);
                        }
                        break;
                    case rxState.FBK:
                        msg = msg.Replace("#", "");
                        // The first digit chooses the loop wording: 0, 1 and 2 are open-loop
                        // variants, and anything else is reported as closed loop.
                        switch (msg.Substring(0, 1))
                        {
                            case ("0"):
                                retVal.Append("Axis #" + Axis.ToString() + " In Open Loop Mode");
                                break;
                            case ("1"):
                                retVal.Append("Axis #" + Axis.ToString() + " In Open Loop Mode M1");
                                break;
                            case ("2"):
                                retVal.Append("Axis #" + Axis.ToString() + " In Open Loop Mode M2");
                                break;
                            default:
                                retVal.Append("Axis #" + Axis.ToString() + " In Closed Loop Mode");
                                break;
                        }
                        break;
                    case rxState.HOM:
                        msg = msg.Replace("#", "");
                        if (msg.Substring(0, 1) == "0")
                            retVal.Append("Axis #" + Axis.ToString() + " Not calibrated to home position.");
                        else
                            retVal.Append("Axis #" + Axis.ToString() + " Calibrated to home position.");
                        break;
                    case rxState.JAC:
                        msg = msg.Replace("#", "");
                        retVal.Append("Axis #" + Axis.ToString() + " Jog Acceleration: " + msg + "mm/s2");
                        break;
                    case rxState.MOT:
                        msg = msg.Replace("#", "");
                        if (msg.Substring(0, 1) == "0")
                            retVal.Append("Axis #" + Axis.ToString() + " Motor current is off");
                        else
                            retVal.Append("Axis #" + Axis.ToString() + " Motor current is on");
                        break;
                    case rxState.MPL:
                        msg = msg.Replace("#", "");
                        if (msg.Substring(0, 1) == "0")
                            retVal.Append("Axis #" + Axis.ToString() + " Motor Polarity Normal");
                        else
                            retVal.Append("Axis #" + Axis.ToString() + " Motor Polarity Reversed");
                        break;
                    // A leading "0" means no startup program. Otherwise the whole stripped reply
                    // is shown as the program number.
                    case rxState.PGS:
                        msg = msg.Replace("#", "");
                        if (msg.Substring(0, 1) == "0")
                            retVal.Append("Axis #" + Axis.ToString() + " No program set to run @ startup");
                        else
                            retVal.Append("Axis #" + Axis.ToString() + " Program " + msg + " set to run @ startup");
                        break;
                    // Splits on commas the same way decodeStatus does, but works on the reply text
                    // as received. A missing or empty Ki or Kd is shown as 0.
                    case rxState.PID:
                        pos = msg.IndexOf(',');
                        retVal.Append("Axis #" + Axis.ToString() + " PID Kp: " + msg.Substring(0, pos));
                        msg = msg.Remove(0, pos + 1);
                        pos = msg.IndexOf(',');
                        if (pos > 0)
                            retVal.Append(" Ki: " + msg.Substring(0, pos));
                        else
                            retVal.Append(" Ki: 0");
                        msg = msg.Remove(0, pos + 1);
                        if (msg.Length > 0)
                            retVal.Append(" Kd: " + msg);
                        else
                            retVal.Append(" Kd: 0");
                        break;
                    // Writes the calculated and encoder positions on two lines, joined by "\n". A
                    // reply without a comma throws and gives the Bad Response line.
                    case rxState.POS:
                        msg = msg.Replace("#", "");
                        pos = msg.IndexOf(',');
                        retVal.Append("Axis #" + Axis.ToString() + " Calculated Position: " + msg.Substring(0, pos));
                        retVal.Append("\n");
                        msg = msg.Remove(0, pos + 1);
                        retVal.Append("Axis #" + Axis.ToString() + " Encoder Position: " + msg);
                        break;
                    case rxState.REZ:
                        msg = msg.Replace("#", "");
                        retVal.Append("Axis #" + Axis.ToString() + " Stage Resolution: " + msg + " s/u");
                        break;
                    case rxState.STA:
                        msg = msg.Replace("#", "");
                        retVal.Append("Axis #" + Axis.ToString() + " Status Byte: " + msg);
                        break;
                    case rxState.TLN:
                        msg = msg.Replace("#", "");
                        retVal.Append("Axis #" + Axis.ToString() + " Negative Travel Limit: " + msg + " mm/s");
                        break;
                    case rxState.TLP:
                        msg = msg.Replace("#", "");
                        retVal.Append("Axis #" + Axis.ToString() + " Positive Travel Limit: " + msg + " mm/s");
                        break;
                    case rxState.VEL:
                         msg = msg.Replace("#", "");
                        retVal.Append("Axis #" + Axis.ToString() + " Travel Velocity: " + msg + " mm/s");
                        break;
                    case rxState.VER:
                        msg = msg.Replace("#", "");
                        retVal.Append("Axis #" + Axis.ToString() + " Version: " + msg);
                        break;
                    case rxState.VMX:
                        msg = msg.Replace("#","");
                        retVal.Append("Axis #" + Axis.ToString() + " Maximum Velocity: " + msg + " mm/s");
                        break;
                    // States without a case, including NXX, echo the raw reply after a "?" marker.
                    default:
                        retVal.Append("Axis #" + Axis.ToString() + " ? Response: " + msg);
                        break;


                }
            }catch(Exception ex){
                // The failure goes to the trace output, and the half-built text is dropped so the
                // caller gets only the fallback line.
                System.Diagnostics.Trace.WriteLine("Bad Response Decoding : " + ex.Message);
                retVal = new StringBuilder(1024);
                retVal.Append("Axis #" + Axis.ToString() + " ? Bad Response");
            }
            // A hidden host gets an empty string, so callers can append the result without
            // checking visibility first.
            return ((Host.Visible) ? retVal.ToString() :"");
        }


    }
}
