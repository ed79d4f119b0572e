// Stand-in for the device maker's IDTechSDK assembly, which no registry serves: only the members
// that PKIWeb calls, written from their callers.
using System;
using System.Text;

namespace IDTechSDK
{
    public enum RETURN_CODE
    {
        SUCCESS,
        FAIL,
        ERR_EXCEPTION
    }

    public class Common
    {
        /// <summary>
        /// Uppercase hex, two digits a byte, no separators, e.g. { 0x0A, 0xFF } gives "0AFF".
        /// </summary>
        public static string getHexStringFromBytes(byte[] data)
        {
            StringBuilder hex = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                hex.Append(b.ToString("X2"));
            }
            return hex.ToString();
        }
    }
}
