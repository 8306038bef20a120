namespace libInterface
{
    /// <summary>
    /// A plug-in's entry in the plug-in table: what the plug-in says of itself, and the
    /// activated, expert mode and ranking values the host keeps in its config file.
    /// </summary>
    public class plugInState
    {
        public string Name;
        public string Version;
        public string Description;
        public string Documentation;
        public int Ranking;
        public bool NeedsElevatedRights;
        public bool RunsElevated;
        public bool Activated;
        public bool ProfessionalMode;
    }
}
