/*
 * Plain holders for firmware hex data. ucsHex pairs an address string with a data string.
 * ucsHexField keeps an address, display text and a list of result strings, and derives two further
 * addresses from its address.
 */
using System.Collections.Generic;

namespace SELNOVIA.Firmware
{
    public class ucsHex
    {

        private string _Address;   // 16-bit address for matrix number
        private string _Data;      // data asssociated with address

        public string Address
        {
            get
            {
                return this._Address;

            }
            set
            {
                this._Address = value;

            }
        }

        public string Data
        {
            get
            {
                return this._Data;

            }
            set
            {
                this._Data = value;

            }
        }


        /// <summary>
        /// Leaves both strings null.
        /// </summary>
        public ucsHex()
        {
        }

        public ucsHex(string addr, string data)
        {
            this.Address = addr;
            this.Data = data;
        }


    }

    public class ucsHexField
    {

        private string _Address;        // 16-bit hex string address for matrix
        private string _DispData;       // display data for normal mode
        private List<string> _Data;     // the results for this command


        public string Address
        {
            get
            {
                return this._Address;

            }
            set
            {
                this._Address = value;
            }
        }

        public string DoubleAddressLow
        {
            get
            {
                // Takes the four characters after the first two of Address, converts them with
                // Utils.HexToInt16, doubles the number and formats it again with Utils.IntToHex16.
                // A parsed 5 gives 10 here and 26 in DoubleAddressHigh, and Address must be at
                // least six characters long or Substring throws.
                return Utils.IntToHex16(Utils.HexToInt16(this._Address.Substring(2, 4)) * 2);
            }
        }

        public string DoubleAddressHigh
        {
            get
            {
                return Utils.IntToHex16(Utils.HexToInt16(this._Address.Substring(2, 4)) * 2 + 16);
            }
        }


        public string DispData
        {
            get
            {
                return this._DispData;
            }
            set
            {
                this._DispData = value;
            }
        }

        public List<string> Data
        {
            get
            {
                return this._Data;

            }
            set
            {
                this._Data = value;

            }
        }





        /// <summary>
        /// Leaves Address, DispData and Data null, while the other constructor sets empty text and
        /// an empty list.
        /// </summary>
        public ucsHexField()
        {
        }

        public ucsHexField(string addr)
        {
            this.Address = addr;
            this.DispData = "";
            this.Data = new List<string>();


        }
    }
}
