/*
 * Holds one stage's configuration as plain public properties so that XmlSerializer can write and
 * read it. mcMMC100 copies values between this object and its selected stage before writing a file
 * and after reading one. Every property only reads or writes its own backing field, and no value
 * is validated or range-checked.
 */
using System;
using System.Xml.Serialization;


namespace SELNOVIA.Controller.MMC100
{
    /// <summary>
    /// XmlRoot sets the namespace of the root element; XmlSerializer accepts a file only if its
    /// root element carries the same name and namespace.
    /// </summary>
    [Serializable()]
    [XmlRoot(Namespace = "http://www.stagevendor.example")]
    public class mcser_MMC101
    {
        // config parameters
        // common 
        private float _Acceleration;
        private float _MaxAcceleration;
        private float _Deceleration;

        [NonSerialized]
        private float _MaxVelocity;
        private float _TravelVelocity;

        // PID parameters
        private float _PIDkp;
        private float _PIDki;
        private float _PIDkd;
        /// <summary>
        /// Stored as a plain int; this class attaches no meaning to the number, and the same holds
        /// for the polarity, address-mode and startup fields.
        /// </summary>
        private int _ControlLoopMode;
        private float _Resolution;

        // encoder parameters
        private float _EncoderResolution;
        /// <summary>
        /// EncoderChannel is part of the XML form, but mcMMC100's copy methods neither set nor read
        /// it, so it keeps whatever value the file held.
        /// </summary>
        private int _EncoderPolarity;
        private int _EncoderChannel;

        // motor parameters
         private int _MotorPolarity;

        // Joystick parameters
        private float _JogAcceleration;

        // Travel Range limits
        private float _SoftLimitNegative;
        private float _SoftLimitPositive;

        // deadband parameters
        public int _DeadbandCount;
        private float _DeadbandTimeout;

        // program Parameters
        private int _AddressMode;
        private int _RunProgramAtStartup;



        // PROPERTIES
        // ----------

        public float Acceleration
        {
            get
            {
                return this._Acceleration;

            }
            set
            {
                this._Acceleration = value;

            }
        }

        public float MaxAcceleration
        {
            get
            {
                return this._MaxAcceleration;

            }
            set
            {
                this._MaxAcceleration = value;

            }
        }


        public float Deceleration
        {
            get
            {
                return this._Deceleration;

            }
            set
            {
                this._Deceleration = value;

            }
        }

        /// <summary>
        /// mcMMC100's copy methods do not move MaxVelocity to or from a stage.
        /// </summary>
        public float MaxVelocity
        {
            get
            {
                return this._MaxVelocity;

            }
            set
            {
                this._MaxVelocity = value;

            }
        }

        public float TravelVelocity
        {
            get
            {
                return this._TravelVelocity;

            }
            set
            {
                this._TravelVelocity = value;

            }
        }
        // PID parameters

        public float PIDkp
        {
            get
            {
                return this._PIDkp;

            }
            set
            {
                this._PIDkp = value;

            }
        }


        public float PIDki
        {
            get
            {
                return this._PIDki;

            }
            set
            {
                this._PIDki = value;

            }
        }


        public float PIDkd
        {
            get
            {
                return this._PIDkd;

            }
            set
            {
                this._PIDkd = value;

            }
        }

        public int ControlLoopMode
        {
            get
            {
                return this._ControlLoopMode;

            }
            set
            {
                this._ControlLoopMode = value;

            }
        }

        public float Resolution
        {
            get
            {
                return this._Resolution;

            }
            set
            {
                this._Resolution = value;

            }
        }

        // encoder parameters

        public float EncoderResolution
        {
            get
            {
                return this._EncoderResolution;

            }
            set
            {
                this._EncoderResolution = value;

            }
        }

        public int EncoderPolarity
        {
            get
            {
                return this._EncoderPolarity;

            }
            set
            {
                this._EncoderPolarity = value;

            }
        }

        public int EncoderChannel
        {
            get
            {
                return this._EncoderChannel;

            }
            set
            {
                this._EncoderChannel = value;

            }
        }

        // motor parameters

        public int MotorPolarity
        {
            get
            {
                return this._MotorPolarity;

            }
            set
            {
                this._MotorPolarity = value;

            }
        }

        // Joystick parameters

        public float JogAcceleration
        {
            get
            {
                return this._JogAcceleration;

            }
            set
            {
                this._JogAcceleration = value;

            }
        }


        // Travel Range limits
        public float SoftLimitNegative
        {
            get
            {
                return this._SoftLimitNegative;

            }
            set
            {
                this._SoftLimitNegative = value;

            }
        }

        /// <summary>
        /// Nothing checks that SoftLimitNegative is below SoftLimitPositive; both are stored as
        /// given.
        /// </summary>
        public float SoftLimitPositive
        {
            get
            {
                return this._SoftLimitPositive;

            }
            set
            {
                this._SoftLimitPositive = value;

            }
        }

        // deadband parameters

        public int DeadbandCount
        {
            get
            {
                return this._DeadbandCount;

            }
            // The property and the public field _DeadbandCount share one store, so writing either
            // changes both.
            set
            {
                this._DeadbandCount = value;

            }
        }

        public float DeadbandTimeout
        {
            get
            {
                return this._DeadbandTimeout;

            }
            set
            {
                this._DeadbandTimeout = value;

            }
        }

        // program Parameters
        public int AddressMode
        {
            get
            {
                return this._AddressMode;

            }
            set
            {
                this._AddressMode = value;

            }
        }


        public int RunProgramAtStartup
        {
            get
            {
                return this._RunProgramAtStartup;

            }
            set
            {
                this._RunProgramAtStartup = value;

            }
        }

       

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; every field stays at zero until
        /// the reader or a caller sets it.
        /// </summary>
        public mcser_MMC101()
        {

        }


    }

}
