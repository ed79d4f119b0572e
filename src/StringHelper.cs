/*
 * Converts between hex text, byte arrays, decimal lists and character strings. GetBytes and
 * ParseHexWithComma share a pipeline: keep only characters IsHexDigit accepts, drop a trailing odd
 * digit, then walk the digits two at a time. GetBytes turns each pair into a byte through
 * HexToByte, while ParseHexWithComma joins the pairs with ", ". Several methods append to a ref
 * argument rather than replace it, so callers must pass the starting value they want.
 * getUTCDateString packs the current UTC time into a compact hex string.
 */
using System;
using System.Linq;
using System.Text;

namespace PKIWeb
{
    public class StringHelper
    {
        public StringHelper()
        {

        }

        public string Formatx2(string value)
        {
            // Parses as base 16 and reprints in uppercase with at least two digits; "a" gives 10
            // and then "0A", and "1ff" gives "1FF" with nothing cut off.
            return Convert.ToInt32(value, 16).ToString("X2");

        }

        public string CleanStringArray(string hexstring)
        {
            string[] arrstrings = hexstring.Split(',');
            string str = "";
            StringBuilder stb = new StringBuilder();
            foreach (string s in arrstrings)
            {
                if (!string.IsNullOrEmpty(s.Trim()))
                {
                    // Entries are read as decimal, so "10, 255," gives "0A, FF"; blank entries
                    // left by extra commas are skipped.
                    int k = Convert.ToInt32(s.Trim(), 10);
                    stb.Append(k.ToString("X2") + ", ");
                }

            }
            str = stb.ToString();
            // If every entry was blank, str is empty and Substring(0, -2) throws
            // ArgumentOutOfRangeException.
            str = str.Substring(0, str.Length - 2);   //strip out last comma and space




            return str;



        }

        public byte[] GetBytes(string hexString)
        {

            string tempString = "";
            char c;
            byte[] resultBytes;
            string tempBytes;
            int x;

            for (int i = 0; i < hexString.Length; i = i + 1)
            {
                c = hexString[i];
                // Anything that is not a hex digit is dropped, so "1A 2B,3" becomes "1A2B3" and
                // then "1A2B", giving the bytes 0x1A and 0x2B.
                if (IsHexDigit(c)) 
                {
                    tempString = tempString + c.ToString();
                }

            }

            if ((tempString.Length % 2) != 0)  //clean out odd digit
            {
                tempString = tempString.Substring(0, tempString.Length - 1);

            }



            resultBytes = new byte[tempString.Length / 2];
            x = 0;
            for (int i = 0; i < resultBytes.Length; i = i + 1)
            {

                char[] tempch = new char[2];
                tempch[0] = tempString[x];
                 tempch[1] = tempString[x+1];
                tempBytes = new string(tempch);
                resultBytes[i] = HexToByte(tempBytes);
                x = x + 2;

            }

            return resultBytes;
        }

        public string ConvertStringToHexString(string _regString)
        {
            string hexOutput = "";

            foreach (char _eachChar in _regString)
            {
                int value = Convert.ToInt32(_eachChar);
                // "X" has no width, so a char below 0x10 yields one digit: a tab gives "9" while
                // 'A' gives "41".
                hexOutput += value.ToString("X");
            }
            return hexOutput;

        }

        public byte ConvertHexToByte(string hex)
        {
            return HexToByte(hex);

        }

        public bool getHexStringFromBytes(byte[] arrayByte, ref string HexString)
        {
            try
            {

                for (int i = 0; i < arrayByte.Count(); i++)
                {
                    // Appends to whatever HexString already holds. A null array makes Count()
                    // throw, and that case returns false.
                    HexString = HexString + arrayByte[i].ToString("X2");
                }




                return true;
            }
            catch (Exception)
            {

                return false;
            }

        }


        public string ArrayToString(string[] arrayString)
        {
            string strData = "";
            for (int i = 0; i < arrayString.Count(); i++)
            {

                // A null element throws NullReferenceException here, and nothing in this method
                // catches it.
                strData = strData + arrayString[i].ToString();

            }

            return strData;
        }

        /// <summary>
        /// Appends each byte's two-digit hex to the slot of arrayHex at the same index; an empty
        /// array gives true.
        /// </summary>
        public bool ArrayByteToArrayHex(byte[] arrayByte, ref string[] arrayHex)
        {
            try
            {


                int intRealValue = arrayByte.Count();

                for (int i = 0; i < intRealValue; i++)
                {
                    // arrayHex needs at least as many slots as there are bytes. A shorter array
                    // throws, which returns false, but the earlier slots have already been
                    // appended to.
                    arrayHex[i] = arrayHex[i] + arrayByte[i].ToString("X2");
                }


            }
            catch (Exception)
            {

                return false;
            }

            return true;
        }



        public string ParseHexWithComma(string hexString)
        {
            string strData = "";  //return data
            string tempString = "";
            char c;

            for (int i = 0; i < hexString.Length; i = i + 1)
            {
                c = hexString[i];
                if (IsHexDigit(c))
                {
                    tempString = tempString + c.ToString();
                }

            }

            if ((tempString.Length % 2) != 0)  //clean out odd digit
            {
                tempString = tempString.Substring(0, tempString.Length - 1);

            }

            string[] resultBytes = new string[tempString.Length / 2];
            int x = 0;
            for (int i = 0; i < resultBytes.Length; i = i + 1)
            {

                char[] tempch = new char[2];
                tempch[0] = tempString[x];
                tempch[1] = tempString[x + 1];
                string tempBytes = new string(tempch);

                strData = strData + tempBytes + ", ";
                x = x + 2;

            }

            // When no digit pair was found, strData is empty and this Substring throws.
            strData = strData.Substring(0, strData.Length - 2);   //strip out last comma and space

            return strData;


        }


        public bool StringToArray(string hexString, ref string[] arrayString)
        {
            string tempString = "";
            bool ret = false;
            if (hexString.Length == 1)  //format that 1 -> 01
            {
                // The array is resized to two slots and only slot 0 is written. Slot 1 keeps its
                // earlier value, or null if the array was null.
                Array.Resize(ref arrayString, 2);
                arrayString[0] = "0" + hexString;
                ret = true;
            }
            else
            {


                // Unlike GetBytes, nothing is filtered here, so non-hex characters are paired as
                // they are.
                tempString = hexString;
                if ((tempString.Length % 2) != 0)  //clean out odd digit
                {
                    tempString = tempString.Substring(0, tempString.Length - 1);

                }



                int resultCalc = tempString.Length / 2;
                Array.Resize(ref arrayString, resultCalc);
                // Reads from the untrimmed string, but the loop covers only resultCalc pairs, so a
                // trailing odd character is never read.
                char[] chars = hexString.ToCharArray();

                string strChar;
                string strChar2;

                int x = 0;
                for (int i = 0; i < resultCalc; i = i + 1)
                {
                    strChar = chars[x].ToString();
                    strChar2 = chars[x + 1].ToString();
                    if (string.IsNullOrEmpty(strChar))
                        break;
                    if (string.IsNullOrEmpty(strChar2))
                        break;
                    char[] tempch = new char[2];
                    tempch[0] = chars[x];
                    tempch[1] = chars[x + 1];
                    string oneChar = new string(tempch);
                    arrayString[i] = oneChar;
                    x = x + 2;

                }
                ret = true;

            }


            return ret;
        }



        private static bool IsHexDigit(char c)
        {
            int numChar;
            int numA = Convert.ToInt32('A');
            int num1 = Convert.ToInt32('0');
            c = char.ToUpper(c);
            numChar = Convert.ToInt32(c);
            // Accepts 'A' to 'F' after upper-casing, so lowercase digits also pass.
            if (numChar >= numA && numChar < (numA + 6))
                return true;
            if (numChar >= num1 && numChar < (num1 + 10))
                return true;
            return false;
        }

        private static byte HexToByte(string hex)   //use to convert two character string to byte; e.g. "12", "3A", etc. NOT "1" and "3A"
        {

            if (hex.Length > 2 || hex.Length <= 0)
                throw new ArgumentException("hex must be 1 or 2 chars in length");
            // A single digit such as "3" passes the length check and parses to 3.
            byte newByte = byte.Parse(hex, System.Globalization.NumberStyles.HexNumber);
            return newByte;
        }

        public static string ASCIItoHex(string Value)
        {
            StringBuilder Output = new StringBuilder();
            string Temp;
            foreach (char Character in Value)
            {
                // The cast keeps only the low 8 bits of each char, and "X" is unpadded, so a
                // newline gives "A".
                Temp = string.Format("{0:X}", (byte)Character);
                Output.Append(Temp);
            }
            return Output.ToString();
        }

        /// <summary>
        /// Uses UTC time, as the name says. Each field is unpadded hex, so the result has no fixed
        /// length; in 2024 the year gives "18" followed by "14" for the century.
        /// </summary>
        public static string getUTCDateString()
        {
            DateTime dt = DateTime.UtcNow;
            string temp1;
            string temp;
            short iTemp;
            string wHour,wMin,wYear,wMonth,wDay;


            temp1 = dt.Year.ToString();
            iTemp = Int16.Parse(dt.Hour.ToString());
            wHour = iTemp.ToString("X");
  
            iTemp = Int16.Parse(dt.Minute.ToString());
            wMin = iTemp.ToString("X");

            // These substrings assume a four-digit year: the first two digits are the century and
            // the last two are the year within it.
            iTemp = Int16.Parse(temp1.Substring(0, temp1.Length - 2));
            temp = iTemp.ToString("X");
            iTemp = Int16.Parse(temp1.Substring(2, temp1.Length - 2));
            wYear = iTemp.ToString("X");

            iTemp = Int16.Parse(dt.Month.ToString());
            wMonth = iTemp.ToString("X");

            iTemp = Int16.Parse(dt.Day.ToString());
            wDay = iTemp.ToString("X");    

            // Fields go in the order hour, minute, year, century, month, day. At 09:05 on 7 March
            // 2024 the result is "9", "5", "18", "14", "3", "7", which joins to "95181437".
            return wHour + wMin + wYear + temp + wMonth + wDay ;

        }

    }
}
