using System.Collections.Generic;
using libSmartCard;

namespace libPKCS15.classes
{
    /// <summary>
    /// Holds the FCPs of the files DF15Init found in DF15, so that ucPKCS15 can list the
    /// application's files without selecting them again. DF15Init runs on every selection of the
    /// top node, so a file seen again replaces its earlier entry.
    /// </summary>
    public class browserCache
    {
        public List<FCP> Files = new List<FCP>();

        public browserCache()
        {
        }

        public void addDirectory(FCP fcp)
        {
            if (fcp == null)
                return;
            int i = Files.FindIndex(f => f.FileIDAsString == fcp.FileIDAsString);
            if (i >= 0)
                Files[i] = fcp;
            else
                Files.Add(fcp);
        }
    }
}
