namespace libSmartCard.UI
{
    /// <summary>
    /// Language of the texts; column 1 of every text table is German, column 2 English. The other
    /// names are spellings callers use for the same two values.
    /// </summary>
    public enum Languages
    {
        German = 0,
        german = German,
        Deutsch = German,
        DE = German,
        kDeTextLanguage = German,
        English = 1,
        en = English
    }

    /// <summary>
    /// Text table base: derived tables fill sData with rows {key, German, English} after this
    /// constructor has run, so every lookup reads sData when it is made.
    /// </summary>
    public class mL
    {
        protected string[,] sData;

        public mL(Languages l)
        {
            Language = l;
        }

        public Languages Language { get; set; }

        /// <summary>
        /// The text of key in the current language; the key itself when the table lacks it.
        /// </summary>
        public string get(string key)
        {
            return getOrNot(key);
        }

        /// <summary>
        /// Like get: the text, or the key when the table lacks it.
        /// </summary>
        public string getOrNot(string key)
        {
            for (int i = 0; sData != null && i < sData.GetLength(0); i++)
                if (sData[i, 0] == key)
                    return sData[i, 1 + (int)Language];
            return key;
        }
    }
}
