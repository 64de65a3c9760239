/*
 * Models a memory image of 24-bit words held as six-digit hex strings, with program memory in
 * Record and a small configuration area in Config, and reads and writes it as Intel HEX text. Both
 * areas are lists of rows of four words, each row covering 8 address units, so the word at address
 * a sits in row a/8, slot (a%8)/2; "xxxxxx" marks a blank word. loadFromFile fills Record and
 * Config with the file's own, possibly unaligned, data rows. MergeProgramMemory and
 * MergeConfigMemory then copy those rows into the aligned grid that generateBlankFile builds.
 * CurrentAddress selects the word that TransmitData or TransmitConfigData returns and the page
 * that pageBlank tests.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using System.IO;

namespace SELNOVIA.Firmware
{
    public class ucsHexFile
    {
        #region declarations
        /// <summary>
        /// generateBlankFile builds 86 * 128 = 11008 program rows, covering word addresses 0
        /// through 0x157FF.
        /// </summary>
        private const int PAGE_COUNT = 86;
        /// <summary>
        /// Word address shared by pageBlank, TransmitData and the address properties;
        /// TransmitConfigData uses only its low 16 bits.
        /// </summary>
        private int _CurrentAddress;

        /// <summary>
        /// Program rows below 0xF80000; the indexing methods need the aligned grid from
        /// generateBlankFile, not the raw rows from loadFromFile.
        /// </summary>
        private ObservableCollection<ucsHexField> _Record;
        /// <summary>
        /// Rows at or above 0xF80000; generateBlankFile creates six of them.
        /// </summary>
        private ObservableCollection<ucsHexField> _Config;

        private string _UpperAddress;

        private string _FileName;
        private string _File;
        private string _Ext;
        private string _Version;

        private StreamReader _Stream;

        /// <summary>
        /// Per-file parse counters, reset at the start of loadFromFile. They count wrong line
        /// length, a missing leading colon, an unknown record type, a byte count that is not a
        /// multiple of 4, and an 04 record whose byte count is not 2.
        /// </summary>
        int _ErrorArrayLength;
        int _ErrorArrayFormat;
        int _ErrorRecordType;
        int _ErrorDataLenght;
        int _ErrorUpperMem;
        #endregion
        #region access
        public int CurrentAddress
        {
            get { return _CurrentAddress; }
            set { _CurrentAddress = value; }
        }

        public ObservableCollection<ucsHexField> Record
        {
            get { return _Record; }
            set { _Record = value; }
        }

        public ObservableCollection<ucsHexField> Config
        {
            get { return _Config; }
            set { _Config = value; }
        }

        public string UpperAddress
        {
            get { return _UpperAddress; }
            set { _UpperAddress = value; }
        }

        public string FileName
        {
            get { return _FileName; }
            set { _FileName = value; }
        }

        public string File
        {
            get { return _File; }
            set { _File = value; }
        }

        public string Ext
        {
            get { return _Ext; }
            set { _Ext = value; }
        }

        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        private StreamReader Stream
        {
            get { return _Stream; }
            set { _Stream = value; }
        }

        public int ErrorArrayLength
        {
            get { return _ErrorArrayLength; }
            set { _ErrorArrayLength = value; }
        }

        public int ErrorArrayFormat
        {
            get { return _ErrorArrayFormat; }
            set { _ErrorArrayFormat = value; }
        }

        public int ErrorRecordType
        {
            get { return _ErrorRecordType; }
            set { _ErrorRecordType = value; }
        }

        public int ErrorDataLenght
        {
            get { return _ErrorDataLenght; }
            set { _ErrorDataLenght = value; }
        }

        public int ErrorUpperMem
        {
            get { return _ErrorUpperMem; }
            set { _ErrorUpperMem = value; }
        }

        /// <summary>
        /// Gets Address in Big Endian Format and truncates to "AABBCC" formatted string.
        /// </summary>
        public string BigEndianCurrentAddress
        {
            get
            {
                // Reverses the order of the first three byte pairs of IntToHex24's string, for
                // example "012345" becomes "452301".
                return Utils.IntToHex24(_CurrentAddress).Substring(4, 2) +  Utils.IntToHex24(_CurrentAddress).Substring(2,2) + Utils.IntToHex24(_CurrentAddress).Substring(0, 2);
            }
            
        }

        public string TransmitAddress
        {
            get
            {
                // Uses the same byte-pair reversal as BigEndianCurrentAddress.
                return Utils.IntToHex24(_CurrentAddress).Substring(4, 2) + Utils.IntToHex24(_CurrentAddress).Substring(2, 2) + Utils.IntToHex24(_CurrentAddress).Substring(0, 2);
            }

        }

        public string LittleEndianCurrentAddress
        {
            get
            {
                return Utils.IntToHex24(_CurrentAddress);
            }
        }
        #endregion
        #region methods
        public ucsHexFile()
        {
            Record = new ObservableCollection<ucsHexField>();
            Config = new ObservableCollection<ucsHexField>();
            
        }

        public void Clear()
        {
            Record.Clear();
            Config.Clear();
            _CurrentAddress = 0;
        }

        /// <summary>
        /// Checks if the 128 records[8 addresses each] starting at the current address are cleared 
        /// </summary>
        /// <returns></returns>
        public bool pageBlank()
        {
            // Scans 128 consecutive rows from the row holding CurrentAddress; for example,
            // CurrentAddress 0x400 checks rows 0x80 through 0xFF. The grid must reach that far, or
            // indexing Record throws. One non-blank word makes the result false, and the loop
            // still finishes every row.
            int fromAddress = _CurrentAddress;
            int hi = 0;
            bool flag = true;

            for (int i = 0; i < 128; i++)
            {
                hi = fromAddress / 8;

                foreach (string s in Record[hi].Data)
                {
                    if (s != "xxxxxx")
                    {
                        flag = false;
                    }
                }
                fromAddress += 8;
            }

            return flag;
        }

        public string TransmitData()
        {
            StringBuilder sb = new StringBuilder(6);
            string tmp;

            // Address 0x0A picks row 1, slot 1 (10 / 8 = 1, (10 % 8) / 2 = 1). A stored word is
            // returned with its byte pairs reversed, and a blank word is returned as FFFFFF.
            tmp = Record[_CurrentAddress / 8].Data[(_CurrentAddress % 8)/2];

            if (tmp == "xxxxxx")
            {
                sb.Append("FFFFFF");
            }
            else
            {
                sb.Append(tmp.Substring(4, 2));
                sb.Append(tmp.Substring(2, 2));
                sb.Append(tmp.Substring(0, 2));
            }

            return sb.ToString();
        }

        public string TransmitConfigData()
        {
            StringBuilder sb = new StringBuilder(6);
            string tmp;

            // Only the low 16 bits index Config, so 0xF80004 maps to row 0, slot 2; this matches
            // Config rows starting at 0xF80000.
            int addhi = _CurrentAddress & 0xFFFF;
            tmp = Config[addhi / 8].Data[(addhi % 8) / 2];

            if (tmp == "xxxxxx")
            {
                sb.Append("FFFFFF");
            }
            else
            {
                sb.Append(tmp.Substring(4, 2));
                sb.Append(tmp.Substring(2, 2));
                sb.Append(tmp.Substring(0, 2));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Generates a hex file from the program memory and stores it to a specified file.
        /// </summary>
        public void storeToFile(string filename)
        {

            // CreateText replaces any existing file. Every row in Record must hold at least four
            // words, because the loop below indexes Data[0] to Data[3].
            using (StreamWriter sw = System.IO.File.CreateText(filename))
            {
                StringBuilder lastUpper = new StringBuilder(4);
                StringBuilder sb_line;

                // "----" can never match a four-digit upper half, so the first row always gets an
                // 04 record.
                lastUpper.Append("----");
                StringBuilder curUpper;
                int iValue;
                foreach (ucsHexField hf in Record)
                {
                    sb_line = new StringBuilder(2 + 4 + 2 + 6 * 4 + 4);
                    curUpper = new StringBuilder(8);

                    // Doubling turns the word address into the byte address that the HEX format
                    // uses. Its upper 16 bits decide when a new 04 record is written; for example,
                    // word 0xF80000 becomes byte 0x1F00000, formatted as "01F00000" and cut to
                    // "01F0".
                    iValue = Utils.HexToInt(hf.Address);
                    iValue *= 2;
                    curUpper.Append(Utils.IntToHex(iValue, 8));
                    curUpper.Remove(4, 4);

                    if (curUpper.ToString() != lastUpper.ToString())
                    {
                        sb_line.Append(":02000004" + curUpper.ToString());
                        // ":02000004" plus four digits leaves 12 hex digits after the colon, and
                        // all of them go into the checksum.
                        sb_line.Append(Utils.HexFileCRC(sb_line.ToString().Substring(1, 12)));

                        sw.WriteLine(sb_line.ToString());

                        lastUpper.Clear();
                        lastUpper.Append(curUpper.ToString());
                    }

                    sb_line.Clear();
                    // Each row becomes one 16-byte data record whose address field is
                    // hf.DoubleAddressLow and whose record type is 00.
                    sb_line.Append(":10");
                    sb_line.Append(hf.DoubleAddressLow);
                    sb_line.Append("00");

                    for (int i = 0; i < 4; i++)
                    {
                        string data = (hf.Data[i] == "xxxxxx") ? "FFFFFF" : hf.Data[i];
                        // Every word is written low byte first, followed by a 00 pad byte; for
                        // example, "123456" is written as "56341200".
                        sb_line.Append(data.Substring(4, 2) + data.Substring(2, 2) + data.Substring(0, 2) + "00");
                    }

                    // ":10", four address digits, "00" and 32 data digits give 40 digits after the
                    // colon for the checksum.
                    sb_line.Append(Utils.HexFileCRC(sb_line.ToString().Substring(1, 40)));

                    sw.WriteLine(sb_line.ToString());
                }

                // End-of-file record.
                sw.WriteLine(":00000001FF");
            }
        }

        /// <summary>
        /// Inserts specifield ucsHexField into the already created memory space.
        /// </summary>
        public void MergeProgramMemory(ucsHexField hf)
        {
            // Each word advances the address by 2, so source rows need not be aligned. For
            // example, a row at 0x0C with four words fills row 1 slots 2 and 3, then row 2 slots 0
            // and 1. The blank grid must already cover those addresses.
            int iBaseAddress = Utils.HexToInt(hf.Address);
            int iDataPos, iDataPos2;

            foreach (string s in hf.Data)
            {

                iDataPos = iBaseAddress / 8;

                iDataPos2 = iBaseAddress % 8;
                iDataPos2 /= 2;

                Record[iDataPos].Data[iDataPos2] = s;

                iBaseAddress += 2;

            }
        }

        public void MergeConfigMemory(ucsHexField hf)
        {
            int iBaseAddress = Utils.HexToInt(hf.Address);

            // Rebases the address so that 0xF80000 is row 0; addresses must stay below 0xF80030 to
            // fall inside the six Config rows.
            iBaseAddress -= 0xF80000; 

            int iDataPos, iDataPos2;

            foreach (string s in hf.Data)
            {
                iDataPos = iBaseAddress / 8;

                iDataPos2 = iBaseAddress % 8;
                iDataPos2 /= 2;

                Config[iDataPos].Data[iDataPos2] = s;

                iBaseAddress += 2;

            }
        }

        /// <summary>
        /// Format the _Data ObservableCollection into a str and is put into the dispData variable
        /// </summary>
        public void syncDispField()
        {
            // Joins each row's words with single spaces into DispData, for example "xxxxxx 123456
            // xxxxxx xxxxxx", first for Record and then for Config.
            StringBuilder sb = new StringBuilder(60);
            foreach (ucsHexField hf in Record)
            {
                sb.Clear();

                for (int i = 0; i < hf.Data.Count; i++)
                {
                    sb.Append(hf.Data[i]);
                    if (i < hf.Data.Count - 1)
                    {
                        sb.Append(" ");
                    }
                }

                hf.DispData = sb.ToString();
            }
            foreach (ucsHexField hf in Config)
            {
                sb.Clear();

                for (int i = 0; i < hf.Data.Count; i++)
                {
                    sb.Append(hf.Data[i]);
                    if (i < hf.Data.Count - 1)
                    {
                        sb.Append(" ");
                    }
                }

                hf.DispData = sb.ToString();
            }
        }

        /// <summary>
        /// Generates a blank program memory space and a blank configuration memory space starting at 0x00F80000
        /// </summary>
        public void generateBlankFile()
        {
            // Rows start at multiples of 8, so their addresses agree with the row and slot
            // arithmetic used by the merge and transmit methods. Any existing rows are discarded
            // first.
            int iStart = 0x00000000;

            Record.Clear();
            Config.Clear();
            for (int i = 0; i < PAGE_COUNT * 128; i++)
            {
                ucsHexField hf = new ucsHexField(Utils.IntToHex24(iStart));

                for (int j = 0; j < 4; j++)
                {
                    hf.Data.Add("xxxxxx");
                }

                Record.Add(hf);
                iStart += 8;

            }
            // Six config rows cover 0xF80000 through 0xF8002F.
            iStart = 0xF80000;

            for (int i = 0; i < 6; i++)
            {
                ucsHexField hf = new ucsHexField(Utils.IntToHex24(iStart));

                for (int j = 0; j < 4; j++)
                {
                    hf.Data.Add("xxxxxx");
                }

                Config.Add(hf);
                iStart += 8;

            }


            syncDispField();
        }

        /// <summary>
        /// Reads in and loads a specified file into the Record Observable collection. It also reads other properties associated with the file.
        /// </summary>
        /// <param name="filename"></param>
        public void loadFromFile(string filename)
        {
            // iUpperMemory carries the word offset from the latest 04 record across lines and
            // starts at 0, so data rows before any 04 record are placed from address 0.
            int dataCount = 0;
            bool flag;
            string strLine;

            int iUpperMemory = 0;

            // Reset the counters so they describe only this file.
            _ErrorArrayLength = 0;
            _ErrorArrayFormat = 0;
            _ErrorRecordType = 0;
            _ErrorDataLenght = 0;
            _ErrorUpperMem = 0;

            FileName = filename;
            File = Path.GetFileName(filename);
            Ext = Path.GetExtension(filename);
            Version = Path.GetFileNameWithoutExtension(filename);


            // Rows are appended without clearing Record or Config, so loading twice into the same
            // object accumulates rows from both files.
            using (Stream = new StreamReader(filename))
            while ((strLine = Stream.ReadLine()) != null)
            {
                flag = true;
                int address;
                // A line can fail both checks and increment both counters. Reading the record type
                // at position 7 requires at least 11 characters, which the length check
                // guarantees.
                if (strLine.Length < 11)
                {
                    flag = false;
                    _ErrorArrayLength++;
                }
                if (!strLine.StartsWith(":", StringComparison.Ordinal)) 
                {
                    flag = false;
                    _ErrorArrayFormat++;
                }

                string recordType = flag ? strLine.Substring(7, 2) : null;

                if (flag)
                {
                    switch (recordType)
                    {
                        case "00":
                            // Byte count in hex digits 1 to 2, 16-bit address in digits 3 to 6,
                            // record type at 7, data from 9.
                            dataCount = Int32.Parse(strLine.Substring(1, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                            address = Utils.HexToInt(strLine.Substring(3, 4));
                            // Byte address to word address; for example, 0x0010 becomes word 0x08,
                            // which is then offset by iUpperMemory.
                            address = address / 2;

                            // Words at or above 0xF80000 go to Config, the rest to Record.
                            if ((address + iUpperMemory) < 0xF80000)
                            {
                                ucsHexField hf = new ucsHexField(Utils.IntToHex24(address + iUpperMemory));

                                // 11 characters of framing plus two digits per byte; for example,
                                // a count of 0x10 needs exactly 43 characters.
                                if (strLine.Length == 11 + 2 * dataCount)
                                {
                                    // Each word occupies 4 bytes, three data bytes and a pad byte,
                                    // so the count must be a multiple of 4.
                                    if ((dataCount % 4) == 0)
                                    {
                                        address = Int32.Parse(strLine.Substring(3, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
                                        address = address / 2;

                                        StringBuilder sData = new StringBuilder(dataCount * 2);

                                        sData.Append(strLine.Substring(9, (dataCount * 2)));

                                        for (int i = 0; i < (dataCount / 4); i++)
                                        {
                                            // Reverses the first three bytes into one word, for
                                            // example "56341200" gives "123456", then removes all
                                            // 8 digits, including the pad byte.
                                            hf.Data.Add(sData.ToString().Substring(4, 2) + sData.ToString().Substring(2, 2) + sData.ToString().Substring(0, 2));
                                            sData.Remove(0, 8);
                                            address += 2;
                                        }


                                        Record.Add(hf);
                                    }
                                    else
                                    {
                                        _ErrorDataLenght++;
                                    }
                                }
                                else
                                {
                                    _ErrorArrayLength++;
                                }
                            }
                            else
                            {
                                // Same decoding as for program rows, but the row is kept in Config
                                // at its absolute address.
                                ucsHexField hf = new ucsHexField(Utils.IntToHex24(address + iUpperMemory));

                                if (strLine.Length == 11 + 2 * dataCount)
                                {
                                    if ((dataCount % 4) == 0)
                                    {
                                        address = Int32.Parse(strLine.Substring(3, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
                                        address = address / 2;

                                        StringBuilder sData = new StringBuilder(dataCount * 2);

                                        sData.Append(strLine.Substring(9, (dataCount * 2)));

                                        for (int i = 0; i < (dataCount / 4); i++)
                                        {
                                            hf.Data.Add(sData.ToString().Substring(4, 2) + sData.ToString().Substring(2, 2) + sData.ToString().Substring(0, 2));
                                            sData.Remove(0, 8);
                                            address += 2;
                                        }


                                        Config.Add(hf);
                                    }
                                    else
                                    {
                                        _ErrorDataLenght++;
                                    }
                                }
                                else
                                {
                                    _ErrorArrayLength++;
                                }
                            }
  
                            break;
                        case "04":
                            // The 04 record's two data bytes are the upper 16 bits of the byte
                            // address. Shifting by 16 and halving gives a word offset; for
                            // example, 01F0 gives 0x1F00000 / 2 = 0xF80000.
                            dataCount = Int32.Parse(strLine.Substring(1, 2), System.Globalization.NumberStyles.AllowHexSpecifier);

                            if (dataCount == 2)
                            {
                                iUpperMemory = Int32.Parse(strLine.Substring(9, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
                                iUpperMemory = iUpperMemory << 16;
                                iUpperMemory = iUpperMemory / 2;
                            }
                            else
                            {
                                _ErrorUpperMem++;

                            }
                            break;
                        case "01":
                            // The end record refreshes DispData, but reading continues with any
                            // lines after it.
                            syncDispField();
                            break;
                        default:
                            // Any other record type, such as 02 or 05, is counted and skipped.
                            _ErrorRecordType++;
                            break;
                    }


                }
                
            }


            
        }
        #endregion
    }
}
