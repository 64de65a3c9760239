/*
 * Holds one command's code, name, description and example as plain string properties. The public
 * parameterless constructor and settable properties let it be built by XML serialization or by an
 * object initializer, as the command-file loader does.
 */
using System;
using System.Xml.Serialization;


namespace SELNOVIA.Controller.MMC100
{
    [Serializable]
    [XmlRootAttribute(Namespace="http://www.selnoviausa.com")]
    public class mcCommand
    {

        string _Cmd;

        string _Name;

        string _Description;

        string _Example;

        public mcCommand() { }

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }



        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }



        public string Cmd
        {
            get
            {
                return _Cmd;
            }
            set
            {
                _Cmd = value;
            }
        }

        public string Example
        {
            get
            {
                return _Example;
            }
            set
            {
                _Example = value;
            }
        }

        /// <summary>
        /// Built on each read from the two fields, so it has no setter. For example, Cmd "MV" and
        /// Name "Move" give "MV - Move"; a null field adds nothing, because string concatenation
        /// treats null as empty.
        /// </summary>
        public string CmdNName
        {
            get
            {
                return _Cmd + " - " + _Name;
            }

            
        }
    }
}
