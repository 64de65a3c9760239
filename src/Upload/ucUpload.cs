/*
 * One upload entry holding the current and updated version, date, time, user and mode, all as
 * plain strings. The public properties and the implicit parameterless constructor let
 * XmlSerializer write and read it as an element of an upload history list.
 */
using System;
using System.Xml.Serialization;


namespace SELNOVIA.Upload
{
    [Serializable]
    [XmlRootAttribute(Namespace = "http://www.selnoviausa.com")]
    public class ucUpload
    {
        string _CurrentVersion;

        string _UpdatedVersion;

        /// <summary>
        /// Date and Time are separate free-form strings; nothing here checks or parses their
        /// format.
        /// </summary>
        string _Date;

        string _Time;

        string _User;

        string _Mode;

        public string CurrentVersion
        {
            get
            {
                return _CurrentVersion;
            }
            set
            {
                _CurrentVersion = value;
            }
        }

        public string UpdatedVersion
        {
            get
            {
                return _UpdatedVersion;
            }
            set
            {
                _UpdatedVersion = value;
            }
        }

        public string Date
        {
            get
            {
                return _Date;
            }
            set
            {
                _Date = value;
            }
        }


        public string Time
        {
            get
            {
                return _Time;
            }
            set
            {
                _Time = value;
            }
        }

        public string User
        {
            get
            {
                return _User;
            }
            set
            {
                _User = value;
            }
        }

        public string Mode
        {
            get
            {
                return _Mode;
            }
            set
            {
                _Mode = value;
            }
        }
    }

   
}
