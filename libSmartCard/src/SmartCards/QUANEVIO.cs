namespace libSmartCard.SmartCards
{
    /// <summary>
    /// QUANEVIO card generations, as key descriptions (KeyInfo) see them.
    /// </summary>
    public static class QUANEVIO
    {
        public enum QUANEVIO_Version
        {
            Version_3 = 3
        }

        /// <summary>
        /// The card profile in use: its name (Info.Name) and its operating system generation (Cos).
        /// Nothing in the program sets them yet, so the profile stays unnamed.
        /// </summary>
        public static class QUANEVIO2
        {
            public static Applications Info = new Applications("", "");

            public static QUANEVIO_Version Cos;
        }
    }
}
