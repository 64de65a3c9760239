/*
 * Static helpers that convert between integers, hex text, byte arrays and ASCII strings. They also
 * frame a command string with a leading 'g' and trailing carriage return, and compute a
 * two's-complement checksum over hex-encoded bytes. Others fill observable collections with hex or
 * decimal labels, map two-digit ASCII codes to single characters, and draw random doubles in a
 * range. The methods share no state; HexFileCRC builds on HexToInt, HexToByte8 and Byte8ToHex, and
 * the rest stand alone. Hex casing differs: the byte-array formatters return uppercase, while
 * Byte8ToHex, and therefore HexFileCRC, return lowercase.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;

namespace SELNOVIA
{
    public static class Utils
    {
        /// <summary>
        /// convert input hex string to int
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static Int32 HexToInt(string input)
        {
            // NumberStyles.HexNumber expects bare hex digits, with surrounding whitespace allowed.
            // Eight digits with the top bit set parse as negative, e.g. "FFFFFFFF" gives -1. More
            // than eight significant digits throw OverflowException.
            return (int.Parse(input, System.Globalization.NumberStyles.HexNumber));

        }

        /// <summary>
        /// convert input hex string to int16
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static Int32 HexToInt16(string input)
        {
            // Parses as a 16-bit value and widens it to Int32, so "8000" through "FFFF" come back
            // negative: "FFFF" gives -1, not 65535. Five or more significant digits throw
            // OverflowException.
            return (short.Parse(input, System.Globalization.NumberStyles.HexNumber));

        }
        /// <summary>
        /// IntToHex with variable hex length out
        /// </summary>
        /// <param name="input">int input</param>
        /// <param name="length">length of output</param>
        /// <returns></returns>
        public static string IntToHex(Int32 input, int length)
        {
            // Padding with eleven zeros and keeping the last length characters left-pads short
            // values and cuts high digits from long ones: 255 with length 4 gives "00FF", and
            // 0x12345 with length 4 gives "2345". Negative inputs format as eight two's-complement
            // digits, so -1 with length 4 gives "FFFF". Lengths up to 12 always fit the padded
            // string.
            string padded = "00000000000" + input.ToString("X");
            return (padded.Substring(padded.Length - length, length));
        }
        /// <summary>
        /// IntToHex to always return 4 character hex
        /// </summary>
        /// <param name="input">int input</param>
        /// <returns></returns>
        public static string IntToHex16(Int32 input)
        {
            // Same truncating pad as IntToHex, fixed at four digits: 10 gives "000A", and 70000
            // (0x11170) gives "1170".
            string padded = "0000" + input.ToString("X");
            return (padded.Substring(padded.Length - 4, 4));
        }

        public static string IntToHex24(Int32 input)
        {
            // Six-digit variant: 4096 gives "001000", while 0x1234567 keeps only "234567".
            string padded = "000000" + input.ToString("X");
            return (padded.Substring(padded.Length - 6, 6));
        }

        /// <summary>
        /// convert byte array to hex string
        /// </summary>
        /// <param name="comByte">byte array</param>
        /// <returns>return hex as string</returns>
        public static string ByteToHex(byte[] comByte)
        {
            // Each byte takes three characters, two hex digits and a space, so the capacity is
            // exact and the result ends with a trailing space: {0x0A, 0xFF} gives "0A FF ".
            // Convert.ToString with base 16 emits lowercase, hence the final ToUpper.
            StringBuilder builder = new StringBuilder(comByte.Length * 3);
            foreach (byte data in comByte)
                builder.Append(Convert.ToString(data, 16).PadLeft(2, '0').PadRight(3, ' '));
            return builder.ToString().ToUpper();

        }

        /// <summary>
        /// Convert hex string to ByteArray
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static byte[] HexToByte(string msg)
        {
            byte[] bMsg;
            // Removing spaces lets spaced text such as ByteToHex output parse. The remaining text
            // must hold an even number of hex digits, because an odd count makes the last
            // Substring throw. Any non-hex pair throws FormatException.
            msg = msg.Replace(" ", "");
            bMsg = new byte[msg.Length / 2];
            for (int i = 0; i < msg.Length; i += 2)
            {
                bMsg[i / 2] = Convert.ToByte(msg.Substring(i, 2), 16);
            }
            return bMsg;
        }

        /// <summary>
        /// convert string into byte array and returns it
        /// </summary>
        /// <param name="str">any string</param>
        /// <returns>byteArray</returns>
        public static byte[] StrToByteArray(string str)
        {
            // ASCIIEncoding writes one byte per character; characters above 0x7F become '?'
            // through its default replacement fallback.
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            return encoding.GetBytes(str);
        }

        /// <summary>
        /// byteArrayToHexString
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ByteArrayToHexString(byte[] data)
        {
            // Same three-characters-per-byte layout as ByteToHex, trailing space included.
            StringBuilder builder = new StringBuilder(data.Length * 3);
            foreach (byte bData in data)
                builder.Append(Convert.ToString(bData, 16).PadLeft(2, '0').PadRight(3, ' '));
            return builder.ToString().ToUpper();
        }

        /// <summary>
        /// convert byteArry to ASCII string
        /// </summary>
        /// <param name="data">byte array</param>
        /// <returns></returns>
        public static string ByteArrayToString(byte[] data)
        {
            // Bytes above 0x7F decode to '?', so a round trip through StrToByteArray keeps only
            // 7-bit text intact.
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            return encoding.GetString(data);
        }

        /// <summary>
        /// convert hex string to byte array
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static byte[] HexStringToByteArray(string s)
        {
            // Parses the same way as HexToByte: spaces are stripped, pairs are read left to right,
            // and an even digit count is required.
            s = s.Replace(" ", "");
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
            {
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            }

            return buffer;
        }

        /// <summary>
        /// prepares MMC commands for std protocol
        /// </summary>
        /// <param name="s">hex string</param>
        /// <returns></returns>
        public static byte[] FormattedByteArray(string s)
        {
            // Output is s.Length + 2 bytes: 'g', then each character of s copied as its char code
            // without any hex parsing, then '\r'. For example, "AB" yields the bytes of "gAB\r". A
            // character above U+00FF makes Convert.ToByte throw OverflowException.
            byte[] buffer = new byte[s.Length + 2];
            buffer[0] = Convert.ToByte('g');
            for (int i = 0; i < s.Length; i++ )
                buffer[i + 1] = Convert.ToByte(s[i]);
            buffer[s.Length + 1] = Convert.ToByte('\r');
            return buffer;
        }

        //convert a string of hex to byte
        public static byte HexToByte8(string msg)
        {
            // Reads only the first two characters, so "3Fxx" gives 0x3F; fewer than two characters
            // make Substring throw.
            return Convert.ToByte(msg.Substring(0, 2), 16);
        }

        public static string Byte8ToHex(byte bIn)
        {
            // A single digit gets a leading zero, so the result is always two characters, but it
            // stays lowercase: 10 gives "0a" and 255 gives "ff".
            StringBuilder builder = new StringBuilder(2);
            builder.Append(Convert.ToString(bIn, 16));
            if (builder.Length < 2)
            {
                builder.Insert(0, "0");
            }
            return builder.ToString();

        }

        public static string HexFileCRC(string s)
        {
            // The first byte of s gives a count, and the sum runs over that count plus four bytes
            // from the start of s, the count byte included. s must therefore begin at the count
            // with no prefix or spaces and hold at least 2 * (count + 4) hex digits.
            int iDataCount = (HexToInt(s.Substring(0,2)))+ 4;
            byte btmp = 0;
            for (int i = 0; i < iDataCount; i++)
            {
                // Byte addition wraps modulo 256, so btmp keeps the low byte of the sum. Example
                // "0300300002337A": count 3 gives seven bytes, and 03+00+30+00+02+33+7A = 0xE2.
                btmp += HexToByte8(s.Substring(i*2, 2));
            }
            // Two's-complement negation gives the byte that brings the total of all summed bytes
            // plus itself to zero modulo 256. For the example, ~0xE2 + 1 truncates to 0x1E and is
            // returned as "1e"; a zero sum returns "00".
            btmp = (byte)(~btmp + 1);
            return (Byte8ToHex(btmp));
        }

        public static void populateHexArray(ObservableCollection<string> hv, int count)
        {
            // Appends without clearing hv, adding count labels from "00" upward; a zero or
            // negative count adds nothing.
            for (int i = 0; i < count; i++)
            {
                string stmp = i.ToString("X");
                if (stmp.Length < 2)
                {
                    stmp = "0" + stmp;
                }
                // Labels are cut to their first two characters, so from 256 on they repeat earlier
                // text: 256 ("100") becomes "10".
                hv.Add(stmp.Substring(0,2));
            }
        }

        public static void populateDecArray(ObservableCollection<string> hv, int count)
        {
            // Starts at 1 and stops before count, so count 4 adds "1", "2" and "3", and a count of
            // 1 or less adds nothing.
            for (int i = 1; i < count; i++)
            {
                hv.Add(i.ToString());
            }
        }

        public static void populateDecArray(ObservableCollection<string> hv, int count, string name)
        {
            // Same range as the other overload, with name prefixed to each label: name "P" with
            // count 3 adds "P1" and "P2".
            for (int i = 1; i < count; i++)
            {
                hv.Add(name + i.ToString());
            }
        }

        //convert two Hex Ascii to a single letter Ascii code
        public static string convTwoHexToOneAcii(string input)
        {
            // The initial "0" never reaches the caller, since both branches assign ltr.
            string ltr = "0";
            // Only an input of exactly two characters is looked up; a null input throws on Length.
            if (input.Length == 2)
            {
                // Matching is case-sensitive against uppercase hex, so "4a" falls to the default
                // even though "4A" maps to "J". Only space, digits and uppercase letters are
                // recognized.
                switch (input.Substring(0,2))
                {
                    case "20":
                        ltr = " ";
                        break;
                    case "30":
                        ltr = "0";
                        break;
                    case "31":
                        ltr = "1";
                        break;
                    case "32":
                        ltr = "2";
                        break;
                    case "33":
                        ltr = "3";
                        break;
                    case "34":
                        ltr = "4";
                        break;
                    case "35":
                        ltr = "5";
                        break;
                    case "36":
                        ltr = "6";
                        break;
                    case "37":
                        ltr = "7";
                        break;
                    case "38":
                        ltr = "8";
                        break;
                    case "39":
                        ltr = "9";
                        break;
                    case "41":
                        ltr = "A";
                        break;
                    case "42":
                        ltr = "B";
                        break;
                    case "43":
                        ltr = "C";
                        break;
                    case "44":
                        ltr = "D";
                        break;
                    case "45":
                        ltr = "E";
                        break;
                    case "46":
                        ltr = "F";
                        break;
                    case "47":
                        ltr = "G";
                        break;
                    case "48":
                        ltr = "H";
                        break;
                    case "49":
                        ltr = "I";
                        break;
                    case "4A":
                        ltr = "J";
                        break;
                    case "4B":
                        ltr = "K";
                        break;
                    case "4C":
                        ltr = "L";
                        break;
                    case "4D":
                        ltr = "M";
                        break;
                    case "4E":
                        ltr = "N";
                        break;
                    case "4F":
                        ltr = "O";
                        break;
                    case "50":
                        ltr = "P";
                        break;
                    case "51":
                        ltr = "Q";
                        break;
                    case "52":
                        ltr = "R";
                        break;
                    case "53":
                        ltr = "S";
                        break;
                    case "54":
                        ltr = "T";
                        break;
                    case "55":
                        ltr = "U";
                        break;
                    case "56":
                        ltr = "V";
                        break;
                    case "57":
                        ltr = "W";
                        break;
                    case "58":
                        ltr = "X";
                        break;
                    case "59":
                        ltr = "Y";
                        break;
                    case "5A":
                        ltr = "Z";
                        break;
                    default:
                        // "40" is not mapped, so "@" never comes from a successful lookup and
                        // marks every rejected code and bad length.
                        ltr = "@";
                        break;
                }
            }
            else
            {
                ltr = "@"; //-- error, input is not two bytes
            }
                return ltr;
        }

        //convert two Hex Ascii to a single letter Ascii code
        public static string convTwoHexToOneAcii2(string input)
        {
            // Uses a wider table than convTwoHexToOneAcii: it adds "2D" for "-", "3A" for ":" and
            // "61" through "7A" for lowercase letters. The same length check, uppercase-only case
            // labels and "@" fallback apply.
            string ltr = "0";
            if (input.Length == 2)
            {
                switch (input.Substring(0,2))
                {
                    case "20":
                        ltr = " ";
                        break;
                    case "2D":
                        ltr = "-";
                        break;
                    case "30":
                        ltr = "0";
                        break;
                    case "31":
                        ltr = "1";
                        break;
                    case "32":
                        ltr = "2";
                        break;
                    case "33":
                        ltr = "3";
                        break;
                    case "34":
                        ltr = "4";
                        break;
                    case "35":
                        ltr = "5";
                        break;
                    case "36":
                        ltr = "6";
                        break;
                    case "37":
                        ltr = "7";
                        break;
                    case "38":
                        ltr = "8";
                        break;
                    case "39":
                        ltr = "9";
                        break;
                    case "3A":
                        ltr = ":";
                        break;
                    case "41":
                        ltr = "A";
                        break;
                    case "42":
                        ltr = "B";
                        break;
                    case "43":
                        ltr = "C";
                        break;
                    case "44":
                        ltr = "D";
                        break;
                    case "45":
                        ltr = "E";
                        break;
                    case "46":
                        ltr = "F";
                        break;
                    case "47":
                        ltr = "G";
                        break;
                    case "48":
                        ltr = "H";
                        break;
                    case "49":
                        ltr = "I";
                        break;
                    case "4A":
                        ltr = "J";
                        break;
                    case "4B":
                        ltr = "K";
                        break;
                    case "4C":
                        ltr = "L";
                        break;
                    case "4D":
                        ltr = "M";
                        break;
                    case "4E":
                        ltr = "N";
                        break;
                    case "4F":
                        ltr = "O";
                        break;
                    case "50":
                        ltr = "P";
                        break;
                    case "51":
                        ltr = "Q";
                        break;
                    case "52":
                        ltr = "R";
                        break;
                    case "53":
                        ltr = "S";
                        break;
                    case "54":
                        ltr = "T";
                        break;
                    case "55":
                        ltr = "U";
                        break;
                    case "56":
                        ltr = "V";
                        break;
                    case "57":
                        ltr = "W";
                        break;
                    case "58":
                        ltr = "X";
                        break;
                    case "59":
                        ltr = "Y";
                        break;
                    case "5A":
                        ltr = "Z";
                        break;
                    case "61":
                        ltr = "a";
                        break;
                    case "62":
                        ltr = "b";
                        break;
                    case "63":
                        ltr = "c";
                        break;
                    case "64":
                        ltr = "d";
                        break;
                    case "65":
                        ltr = "e";
                        break;
                    case "66":
                        ltr = "f";
                        break;
                    case "67":
                        ltr = "g";
                        break;
                    case "68":
                        ltr = "h";
                        break;
                    case "69":
                        ltr = "i";
                        break;
                    case "6A":
                        ltr = "j";
                        break;
                    case "6B":
                        ltr = "k";
                        break;
                    case "6C":
                        ltr = "l";
                        break;
                    case "6D":
                        ltr = "m";
                        break;
                    case "6E":
                        ltr = "n";
                        break;
                    case "6F":
                        ltr = "o";
                        break;
                    case "70":
                        ltr = "p";
                        break;
                    case "71":
                        ltr = "q";
                        break;
                    case "72":
                        ltr = "r";
                        break;
                    case "73":
                        ltr = "s";
                        break;
                    case "74":
                        ltr = "t";
                        break;
                    case "75":
                        ltr = "u";
                        break;
                    case "76":
                        ltr = "v";
                        break;
                    case "77":
                        ltr = "w";
                        break;
                    case "78":
                        ltr = "x";
                        break;
                    case "79":
                        ltr = "y";
                        break;
                    case "7A":
                        ltr = "z";
                        break;
                    default:
                        ltr = "@";
                        break;
                }
            }
            else
            {
                ltr = "@"; //-- error, input is not two bytes
            }
                return ltr;
        }

        public static double NextDouble(double min, double max)
        {
            Random random = new Random();
            // Scales the [0, 1) sample into [min, max): with min 2, max 5 and a sample of 0.5, the
            // result is 0.5 * 3 + 2 = 3.5. When max is below min the span is negative, so results
            // fall between max and min, and equal bounds always return min.
            return random.NextDouble() * (max - min) + min;
        }
    }

}
