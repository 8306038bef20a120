using libPCSC;

namespace libSmartCard.Utility
{
    /// <summary>
    /// Hex helpers of the key descriptions.
    /// </summary>
    public static class Tools
    {
        public static byte Hex_to_Byte(string hex) => HelperClass.HexStringToByte(hex)[0];

        public static byte[] Hex_to_ByteArray(string hex) => HelperClass.HexStringToByte(hex);
    }
}
