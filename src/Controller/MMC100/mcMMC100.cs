/*
 * Keeps a list of motion-stage controllers, each with an axis number, finds which axes answer, and
 * then reads each one's settings over a text command link. Commands leave only through the
 * Transmit event. setState selects the stage for an axis and records a command name as an rxState,
 * and decodeStageResponse either registers a new stage or passes reply text to the selected stage.
 * querySystem is a polled state machine that sends at most one command per call, so each reply
 * must be decoded before the next call changes DiscoverAxis or Offset. Offset is shared by all of
 * these as the index of the selected stage, and SerialClone carries one stage's settings to and
 * from XML files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;


namespace SELNOVIA.Controller.MMC100
{
    /// <summary>
    /// Stages are held in the order decodeStageResponse added them, which during discovery is the
    /// order in which the probed axes replied.
    /// </summary>
    public class mcMMC100
    {

       // config parameters
        

        private List<mcMMC101> _Stages;
        /// <summary>
        /// Axis number most recently probed in discovery state 1; decodeStageResponse gives each
        /// new stage this number.
        /// </summary>
        private int _DiscoverAxis;
        private int _MaxAxisScan;
        /// <summary>
        /// DISCOVERY while axes are being probed, NORMAL otherwise; it decides whether
        /// decodeStageResponse adds a stage or decodes into the selected one, and whether setState
        /// reselects the stage.
        /// </summary>
        private opMode _Mode;

        /// <summary>
        /// Index into _Stages of the selected stage; nothing range-checks it, so it must stay below
        /// Stages.Count whenever stages exist.
        /// </summary>
        private int _Offset;
  
        /// <summary>
        /// Last command name passed to setState, as an rxState value.
        /// </summary>
        private rxState _State;
        private Boolean _Visible;
        /// <summary>
        /// Coarse status written by querySystem: IDLE after construction, DISCOVERY while probing,
        /// QUERY while reading settings, then ACTIVE, or INACTIVE when no stage answered.
        /// </summary>
        private opStates _opMode;

        // variables for multi stage discovery
        // -----------------------------------
        public int DiscoveryState;
        /// <summary>
        /// DiscoveryState is never set by the constructors, so it starts at 0. DiscoverySubState is
        /// the next axis to probe in state 1, or the query slot from 0 to 20 for the selected stage
        /// in state 2.
        /// </summary>
        public int DiscoverySubState;
        public int DiscoveryDelay;

        /// <summary>
        /// Progress counter: plus one for each settings query in state 2 and for each call after
        /// the pass ends; it is set to 0 at construction and when a pass starts.
        /// </summary>
        private int _DiscoveryStatus;
        private int _DiscoveryMax;


        // VARIABLE FOR SERIALIZATION AND CLONING

        private mcser_MMC101 _SerialClone;


        // events and delegates
        public event TransmitHandler Transmit;

        /// <summary>
        /// Handlers get the command text and a visibility flag; querySystem always passes false.
        /// </summary>
        public delegate void TransmitHandler(String msg, Boolean visible);
         

        // PROPERTIES
        // ----------
        public int DiscoverAxis
        {
            get
            {
                return this._DiscoverAxis;

            }
            set
            {
                this._DiscoverAxis = value;

            }
        }

        public int MaxAxisScan
        {
            get
            {
                return this._MaxAxisScan;

            }
            set
            {
                this._MaxAxisScan = value;

            }
        }

        public opMode Mode
        {
            get
            {
                return this._Mode;

            }
            set
            {
                this._Mode = value;
            }
        }

        public int Offset
        {
            get
            {
                return this._Offset;

            }
            set
            {
                this._Offset = value;

            }
        }

        public rxState State
        {
            get
            {
                return this._State;

            }
            set
            {
                this._State = value;
            }
        }

         public Boolean Visible
        {
            get
            {
                return this._Visible;

            }
            set
            {
                this._Visible = value;
            }
        }

         public opStates OpMode
         {
             get
             {
                 return this._opMode;

             }
             set
             {
                 this._opMode = value;
             }
         }

        public int DiscoveryStatus
        {
            get
            {
                return this._DiscoveryStatus;

            }
            set
            {
                this._DiscoveryStatus = value;
            }
        }

        public int DiscoveryMax
        {
            get
            {
                return this._DiscoveryMax;

            }
            set
            {
                this._DiscoveryMax = value;
            }
        }


        public mcser_MMC101 SerialClone
        {
            get
            {
                return this._SerialClone;

            }
            set
            {
                this._SerialClone = value;

            }

        }


        /// <summary>
        /// Returns null only when there are no stages; with stages present, an Offset at or past
        /// Count makes the list indexer throw ArgumentOutOfRangeException. The setter replaces the
        /// list entry at Offset and does not move Offset.
        /// </summary>
        public mcMMC101 ActiveStage
        {   get
            {
                if (this._Stages.Count > 0)
                   return this._Stages[this._Offset];
                else
                    return null;
            }
            set
            {
                this._Stages[this._Offset]= value;
            }
        }

        public List<mcMMC101> Stages
        {
            get
            {
                return this._Stages;
            }
            set
            {
                this._Stages = value;

            }
        }


        // CONSTRUCTOR AND DESTRUCTOR
        // --------------------------
        
        public mcMMC100()
        {
            // DiscoveryState keeps its default of 0, so the first querySystem call begins a
            // discovery pass.
            Stages = new List<mcMMC101>();
            
            Mode = opMode.NORMAL;
           
            Offset = 0;

            SerialClone = new mcser_MMC101();
            OpMode = opStates.IDLE;
            DiscoveryMax = 1;
            DiscoveryStatus = 0;
            // Axes 1 to 8 are probed by default; the other constructor takes this limit as an
            // argument.
            MaxAxisScan = 8;
 

        }


        /// <summary>
        /// Same defaults as the parameterless constructor except for the probe limit; a value below
        /// 1 makes state 1 of querySystem probe no axis at all.
        /// </summary>
        public mcMMC100(int maxAxisScan)
        {
            Stages = new List<mcMMC101>();

            Mode = opMode.NORMAL;

            Offset = 0;

            SerialClone = new mcser_MMC101();
            OpMode = opStates.IDLE;
            DiscoveryMax = 1;
            DiscoveryStatus = 0;
            MaxAxisScan = maxAxisScan;

        }

        // FUNCTIONS/METHODS
        // -----------------
        public void setActiveStage(int axis)
        {
            // The whole list is scanned, so if two stages share an axis number the later one wins;
            // if none matches, Offset keeps its old value.
            int count = 0;
            foreach (mcMMC101 stage in Stages)
            {
               if (stage.Axis == axis)
                    Offset = count;

                count++;
            }

        }
        

        /// ///////////////////////////////////////////////
        /// /////////// SERIALIZATION cloning
        public void CopyCloneToActiveState()
        {
            // ActiveStage must not be null here, or the first access throws
            // NullReferenceException. The same 19 settings are copied in both directions;
            // MaxVelocity and EncoderChannel are not among them.
            this.ActiveStage.Acceleration = this.SerialClone.Acceleration;
            this.ActiveStage.Deceleration = this.SerialClone.Deceleration;
            this.ActiveStage.TravelVelocity = this.SerialClone.TravelVelocity;
            this.ActiveStage.MaxAcceleration = this.SerialClone.MaxAcceleration;
            this.ActiveStage.PIDkd = this.SerialClone.PIDkd;
            this.ActiveStage.PIDki = this.SerialClone.PIDki;
            this.ActiveStage.PIDkp = this.SerialClone.PIDkp;
            this.ActiveStage.ControlLoopMode = this.SerialClone.ControlLoopMode;
            this.ActiveStage.Resolution = this.SerialClone.Resolution;
            this.ActiveStage.EncoderPolarity = this.SerialClone.EncoderPolarity;
            this.ActiveStage.EncoderResolution = this.SerialClone.EncoderResolution;
            this.ActiveStage.MotorPolarity = this.SerialClone.MotorPolarity;
            this.ActiveStage.JogAcceleration = this.SerialClone.JogAcceleration;
            this.ActiveStage.SoftLimitNegative = this.SerialClone.SoftLimitNegative;
            this.ActiveStage.SoftLimitPositive = this.SerialClone.SoftLimitPositive;
            this.ActiveStage.DeadbandCount = this.SerialClone.DeadbandCount;
            this.ActiveStage.DeadbandTimeout = this.SerialClone.DeadbandTimeout;
            this.ActiveStage.AddressMode= this.SerialClone.AddressMode;
            this.ActiveStage.RunProgramAtStartup = this.SerialClone.RunProgramAtStartup;

        }

        /// <summary>
        /// Writes into the existing SerialClone object rather than a new one, so anything else
        /// holding that object sees the new values.
        /// </summary>
        public void CopyActiveStateToClone()
        {
            this.SerialClone.Acceleration =this.ActiveStage.Acceleration;
            this.SerialClone.Deceleration=
        this.ActiveStage.Deceleration ;
            this.SerialClone.TravelVelocity=
        this.ActiveStage.TravelVelocity ;
            this.SerialClone.MaxAcceleration=
        this.ActiveStage.MaxAcceleration ;
            this.SerialClone.PIDkd =this.ActiveStage.PIDkd;
            this.SerialClone.PIDki=
        this.ActiveStage.PIDki;
            this.SerialClone.PIDkp=
        this.ActiveStage.PIDkp;
            this.SerialClone.ControlLoopMode=
        this.ActiveStage.ControlLoopMode;
            this.SerialClone.Resolution=
        this.ActiveStage.Resolution;
              this.SerialClone.EncoderPolarity=
        this.ActiveStage.EncoderPolarity;
            this.SerialClone.EncoderResolution=
        this.ActiveStage.EncoderResolution;
            this.SerialClone.MotorPolarity=
        this.ActiveStage.MotorPolarity;
            this.SerialClone.JogAcceleration=
        this.ActiveStage.JogAcceleration;
            this.SerialClone.SoftLimitNegative=
        this.ActiveStage.SoftLimitNegative;
            this.SerialClone.SoftLimitPositive=
        this.ActiveStage.SoftLimitPositive;
            this.SerialClone.DeadbandCount =
        this.ActiveStage.DeadbandCount ;
            this.SerialClone.DeadbandTimeout=
        this.ActiveStage.DeadbandTimeout ;
            this.SerialClone.AddressMode=
        this.ActiveStage.AddressMode;
            this.SerialClone.RunProgramAtStartup=
        this.ActiveStage.RunProgramAtStartup ;

        }


        public void DeserializeFileToActiveStage(string filename)
        {
            XmlSerializer serializer = 
                new XmlSerializer(typeof(mcser_MMC101));

            // With DTDs prohibited and no resolver, a file that contains a DTD is rejected with an
            // exception and no external resources are fetched while reading.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;

            using (TextReader reader = new StreamReader(filename))
            using (XmlReader xmlReader = XmlReader.Create(reader, settings))
            {
                // SerialClone is replaced only after a successful read; a missing or malformed
                // file throws before the stage is touched.
                this.SerialClone = (mcser_MMC101)serializer.Deserialize(xmlReader);
            }
            CopyCloneToActiveState();

        }


        public void SerializeActiveStageToFile(string filename)
        {
            // Copying first makes the file reflect the current stage rather than whatever
            // SerialClone last held.
            CopyActiveStateToClone();

                XmlSerializer serializer =
                    new XmlSerializer(typeof(mcser_MMC101));
                // StreamWriter creates the file, or overwrites it if it already exists.
                TextWriter writer = new StreamWriter(filename);
                serializer.Serialize(writer,this.SerialClone);
                writer.Close();
  
        }
        /// END SERIALIZATION CODE
        /// //////////////////////////////////////////////////


        // transmit message event call
        public void TransmitMessage(String msg, Boolean visible)
        {
        
            // Raises Transmit directly; with no subscriber the event is null and this throws
            // NullReferenceException, as do the Transmit calls in querySystem.
            this.Transmit(msg,visible);

        }

        // state machine with substates
        public int querySystem()
        {

            // Each call advances one step and returns 0 for an ordinary step, 2 on the call that
            // finds stages, 3 on the call that finds none, and 10 on every call once the pass is
            // over.
            int result = 0;

            switch (this.DiscoveryState)
            {
                // Start of a pass: DISCOVERY mode makes decodeStageResponse register each reply as
                // a new stage for DiscoverAxis. Stages is not cleared here; ClearStages does that.
                case 0:
                    DiscoveryState = 1;
                    DiscoverySubState = 1;
                    DiscoveryStatus = 0;
                    // now activate measure state
                    Mode = opMode.DISCOVERY;
                    OpMode = opStates.DISCOVERY;
                    break;

                case 1:
                  
                    // One axis per call: with MaxAxisScan 8, calls two to nine send 1VER? to
                    // 8VER?, and the tenth call takes the else branch.
                    if (DiscoverySubState <= MaxAxisScan)
                    {
                        DiscoverAxis = DiscoverySubState;
                        this.Transmit(DiscoverySubState.ToString() + "VER?", false);
                        DiscoverySubState++;
                    }
                    else
                        if (Stages.Count != 0)
                        {
                            // 18 queries per stage plus one: with 2 stages DiscoveryMax is 37, the
                            // 36 queries bring DiscoveryStatus to 36, and the first call after
                            // state 2 adds the last 1.
                            DiscoveryMax = Stages.Count * 18 + 1;
                            DiscoveryState = 2;
                            DiscoverySubState = 0;
                            Mode = opMode.NORMAL;
                            OpMode = opStates.QUERY;
                            Offset = 0;
                            result = 2;

                        }
                        else //NO MMC 101 controllers!
                        {
                            // Later calls reach the default case, which leaves OpMode INACTIVE and
                            // returns 10.
                            DiscoveryState = 10;
                            DiscoverySubState = 0;
                            Mode = opMode.NORMAL;
                            result = 3;
                            OpMode = opStates.INACTIVE;
                        }

                    break;

                case 2:
                    // make sure they exist
                    if (ActiveStage != null)
                    {
                        // Slot 0 is idle, slots 1 to 18 each send one query to the selected stage,
                        // slot 19 is idle and slot 20 moves on. The first stage starts at slot 0
                        // and each later one at slot 1, because the reset to 0 is followed by the
                        // increment below, so the first stage takes 21 calls and each later one
                        // 20.
                        switch (DiscoverySubState)
                        {
                            case 0:
                                break;

                            case 1:
                                Transmit(ActiveStage.Axis.ToString() + "AMX?", false);
                                DiscoveryStatus += 1;
                                break;

                            case 2:
                                Transmit(ActiveStage.Axis.ToString() + "VER?", false);
                                DiscoveryStatus += 1;
                                break;

                            case 3:
                                Transmit(ActiveStage.Axis.ToString() + "VMX?", false);
                                DiscoveryStatus += 1;
                                break;

                            case 4:
                                Transmit(ActiveStage.Axis.ToString() + "JAC?", false);
                                DiscoveryStatus += 1;
                                break;

                            case 5:
                                Transmit(ActiveStage.Axis.ToString() + "TLN?", false);
                                DiscoveryStatus += 1;
                                break;

                            case 6:
                                Transmit(ActiveStage.Axis.ToString() + "TLP?", false);
                                DiscoveryStatus += 1;
                                break;

                            case 7:
                                Transmit(ActiveStage.Axis.ToString() + "REZ?", false);
                                DiscoveryStatus += 1;
                                break;

                            case 8:
                                Transmit(ActiveStage.Axis.ToString() + "ENC?", false);
                                DiscoveryStatus += 1;
                                break;

                            case 9:
                                Transmit(ActiveStage.Axis.ToString() + "FBK?", false);
                                DiscoveryStatus += 1;
                                break;

                            case 10:
                                Transmit(ActiveStage.Axis.ToString() + "DBD?", false);
                                DiscoveryStatus += 1;
                                break;

                            case 11:
                                Transmit(ActiveStage.Axis.ToString() + "PID?", false);
                                DiscoveryStatus += 1;
                                break;


                            case 12:
                                Transmit(ActiveStage.Axis.ToString() + "EPL?", false);
                                DiscoveryStatus += 1;
                                break;


                            case 13:
                                Transmit(ActiveStage.Axis.ToString() + "ACC?", false);
                                DiscoveryStatus += 1;
                                break;


                            case 14:
                                Transmit(ActiveStage.Axis.ToString() + "VEL?", false);
                                DiscoveryStatus += 1;
                                break;


                            case 15:
                                Transmit(ActiveStage.Axis.ToString() + "ANR?", false);
                                DiscoveryStatus += 1;
                                break;


                            case 16:
                                Transmit(ActiveStage.Axis.ToString() + "POS?", false);
                                DiscoveryStatus += 1;
                                break;


                            case 17:
                                Transmit(ActiveStage.Axis.ToString() + "DEC?", false);
                                DiscoveryStatus += 1;
                                break;


                            case 18:
                                Transmit(ActiveStage.Axis.ToString() + "MPL?", false);
                                DiscoveryStatus += 1;
                                break;

                            case 19:
                                break;

                            // Reached at slot 20: either selects the next stage, or after the last
                            // one returns Offset to 0 and moves to state 3, where the default case
                            // ends the pass.
                            default:
                                // go to next stage
                                if (Offset < Stages.Count - 1)
                                {
                                   DiscoverySubState = 0;
                                   Offset ++;
                                }
                               else
                               {
                                            Offset = 0;
                                            DiscoveryState ++;
                               }
                                break;
                        }
                    }
                
                    // Runs even when ActiveStage is null, so with an empty list only this counter
                    // advances.
                    DiscoverySubState ++;
                    break;




                // After the settings pass, each call counts one more step and reports ACTIVE
                // unless discovery found no stage.
                default:
                    result = 10;
                    DiscoveryStatus += 1;

                    if (OpMode != opStates.INACTIVE)
                        OpMode = opStates.ACTIVE;

                    break;



            }
        return result;
        }


        public Boolean poplulateAxis(ObservableCollection<string> hv, int count)
        {
            // hv is cleared first, so it ends up holding only this call's entries. Without stages
            // it lists Axis 1 to Axis count-1: count 4 gives three entries, and count 1 or less
            // gives none. The return value tells which case ran.
            hv.Clear();

            if (Stages.Count > 0)
            {
                foreach (mcMMC101 stage in Stages)
                {
                    hv.Add("Axis " + stage.Axis.ToString());

                }
                return true;
            }
            else  //form array from 1 to count
            {
                for (int i = 1; i < count; i++)
                {
                        hv.Add("Axis " + i.ToString());
                }

                return false;
            }
        }
        
        public void ClearStages(ObservableCollection<string> hv)
        {
            // Resets the selection together with the list; with the list empty, ActiveStage
            // returns null.
            this._Offset = 0;
            this.Stages.Clear();
            hv.Clear();
 
        }

        // decode the response to a status command
        public void decodeStageResponse(String msg)
        {
            // In DISCOVERY mode msg is not examined: any reply creates a stage for the axis probed
            // last and selects it.
            if (this.Mode == opMode.DISCOVERY)
            {   // add the controller to the array 
                Stages.Add(new mcMMC101(DiscoverAxis, this));
                Offset = Stages.Count-1;
            }
            else   //perform detailed acqisition from packed strings
            {   try
                {   this.ActiveStage.decodeStatus(msg);
                }
                catch (Exception ex)
                {
                    // Any exception from decoding, including the NullReferenceException when there
                    // are no stages, is written to trace output and swallowed, so the caller never
                    // sees a failed decode.
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }


            }
        }



        // Tree View control
        public System.Windows.Controls.TreeViewItem populateTree()
        {

            // Creates WPF controls, so it has to run on a thread that may create them, normally
            // the UI thread; each stage supplies its own subtree.
            System.Windows.Controls.TreeViewItem t0 = new System.Windows.Controls.TreeViewItem();

            t0.Header = "MMC";
            t0.IsExpanded = true;

            foreach (mcMMC101 stage in Stages)
            {

                t0.Items.Add(stage.populateTree());
            }
            return t0;

        }

        public void setState(int axis, String cmd, Boolean visible)
        {
            // During discovery the replying axis may not have a stage yet, so selection is skipped
            // and Offset stays on the stage decodeStageResponse added last.
            if (this.Mode != opMode.DISCOVERY) this.setActiveStage(axis);

            this.Visible = visible;

            // Matches the exact, case-sensitive three-letter name; anything else, including null,
            // becomes NXX.
            switch (cmd)
            {
                case "ACC":
                    State = rxState.ACC;
                    break;

                case "AMX":
                    State = rxState.AMX;
                    break;

                case "ANR":
                    State = rxState.ANR;
                    break;

                case "CER":
                    State = rxState.CER;
                    break;

                case "DAT":
                    State = rxState.DAT;
                    break;

                case "DBD":
                    State = rxState.DBD;
                    break;

                case "DEC":
                    State = rxState.DEC;
                    break;

                case "EAD":
                    State = rxState.EAD;
                    break;

                case "ENC":
                    State = rxState.ENC;
                    break;

                case "END":
                    State = rxState.END;
                    break;

                case "EPL":
                    State = rxState.EPL;
                    break;

                case "ERA":
                    State = rxState.ERA;
                    break;

                case "ERR":
                    State = rxState.ERR;
                    break;

                case "EST":
                    State = rxState.EST;
                    break;

                case "EXC":
                    State = rxState.EXC;
                    break;
       
                case "FBK":
                    State = rxState.FBK;
                    break;

                case "FMR":
                    State = rxState.FMR;
                    break;

                case "HLP":
                    State = rxState.HLP;
                    break;

                case "HOM":
                    State = rxState.HOM;
                    break;
                case "JAC":
                    State = rxState.JAC;
                    break;
                case "JOG":
                    State = rxState.JOG;
                    break;
                case "LST":
                    State = rxState.LST;
                    break;

                case "MOT":
                    State = rxState.MOT;
                    break;

                case "MPL":
                    State = rxState.MPL;
                    break;

                case "MSA":
                    State = rxState.MSA;
                    break;

                case "MSR":
                    State = rxState.MSR;
                    break;

                case "MVA":
                     State = rxState.MVA;
                    break;

                    
                case "MVR":
                    State = rxState.MVR;
                    break;

                case "PGM":
                    State = rxState.PGM;
                    break;

                case "PGS":
                    State = rxState.PGS;
                    break;

                case "PID":
                    State = rxState.PID;
                    break;

                case "POS":
                    State = rxState.POS;
                    break;

                case "REZ":
                    State = rxState.REZ;
                    break;

                case "RST":
                    State = rxState.RST;
                    break;

                case "RUN":
                    State = rxState.RUN;
                    break;

                case "SAV":
                    State = rxState.SAV;
                    break;

                case "STA":
                    State = rxState.STA;
                    break;

                case "STP":
                    State = rxState.STP;
                    break;

                case "SYN":
                    State = rxState.SYN;
                    break;

                case "TLN":
                    State = rxState.TLN;
                    break;

                case "TLP":
                    State = rxState.TLP;
                    break;

                case "TRA":
                    State = rxState.TRA;
                    break;

                case "VEL":
                    State = rxState.VEL;
                    break;

                case "VER":
                    State = rxState.VER;
                    break;

                case "VMX":
                    State = rxState.VMX;
                    break;

                case "WST":
                    State = rxState.WST;
                    break;

                case "WSY":
                    State = rxState.WSY;
                    break;

                case "WTM":
                    State = rxState.WTM;
                    break;

                case "ZRO":
                    State = rxState.ZRO;
                    break;

                case "ZZZ":
                    State = rxState.ZZZ;
                    break;


                default:
                    State = rxState.NXX;
                    break;
            }

        }
        



    }

}
