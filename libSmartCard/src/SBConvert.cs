using System;
using System.Linq;
using System.Text;
using libPCSC;

namespace libSmartCard
{
    /// <summary>
    /// Conversions used by the card code; the hex ones are those of libPCSC.HelperClass.
    /// </summary>
    public static class SBConvert
    {
        /// <summary>
        /// "3F00" -> 3F 00; null when the text is null or no hex.
        /// </summary>
        public static byte[] HexStringToByte(string hex)
        {
            if (hex == null)
                return null;
            try
            {
                return HelperClass.HexStringToByte(hex);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public static string HexValuesToHexString(byte[] b) => HelperClass.HexValuesToHexString(b);

        public static string HexValuesToString(byte[] b) => HelperClass.HexValuesToString(b);

        public static byte[] StringToHexValues(string s) => Encoding.UTF8.GetBytes(s);

        public static int HexStringToInt(string hex) => BytesToInt(HexStringToByte(hex));

        /// <summary>
        /// Big-endian bytes to int; null or empty gives 0.
        /// </summary>
        public static int BytesToInt(byte[] b)
        {
            int v = 0;
            if (b != null)
                foreach (byte x in b)
                    v = (v << 8) | x;
            return v;
        }

        public static byte[] Combine(params byte[][] parts) => parts.Where(p => p != null).SelectMany(p => p).ToArray();
    }
}
