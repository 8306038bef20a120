namespace libSmartCard
{
    /// <summary>
    /// One application of the card as listed in EF.DIR: its AID (hex) and its label (tag 50).
    /// </summary>
    public class Applications
    {
        public Applications(string AID, string Name)
        {
            this.AID = AID;
            this.Name = Name;
        }

        public string AID { get; }

        public string Name { get; }
    }
}
