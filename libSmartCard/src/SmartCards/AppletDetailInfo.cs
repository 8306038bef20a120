/*
 * Holds write-only descriptions of an applet. AppletInfo pairs an AppletPackageInfo with an
 * AppletConfig. AppletPackageInfo carries version values and vendor names for the applet and for
 * its utility. AppletConfig carries count limits for files, directories, files per directory,
 * passwords and bundles. Every property has only a setter, so callers fill these objects in, and
 * none of the shown code reads the private fields back.
 */
using libSmartCard.Utility;
using System;

namespace libSmartCard.SmartCards
{
    /// <summary>
    /// Neither part is created here; both stay null until a caller assigns Info and Config.
    /// </summary>
    public class AppletInfo
    {
        #region Private Members
        private AppletPackageInfo info;
        private AppletConfig config;
        #endregion

        #region Properties
        public AppletPackageInfo Info
        {
            set { info = value; }
        }

        public AppletConfig Config
        {
            set { config = value; }
        }
        #endregion
    }

    public class AppletPackageInfo
    {
        #region Private Members
        /// <summary>
        /// Versions are held as System.Version objects, while the free-form extra text for each
        /// goes in the string fields beside them.
        /// </summary>
        private Version version;
        private string additionalVersionInfo;
        private string vendor;
        private Version utilityVersion;
        private string additionalUtilityVersionInfo;
        private string vendorUtility;
        #endregion
        #region Properties
        public Version AppletVersion
        {
            set { version = value; }
        }
        public string AdditionalVersionInfo
        {
            set { additionalVersionInfo = value; }
        }
        public string Vendor
        {
            set { vendor = value; }
        }
        public Version UtilityVersion
        {
            set { utilityVersion = value; }
        }
        public string AdditionalUtilityVersionInfo
        {
            set { additionalUtilityVersionInfo = value; }
        }
        public string VendorUtility
        {
            set { vendorUtility = value; }
        }
        #endregion
    }

    public class AppletConfig
    {
        #region Private Members
        private int maxFiles;
        private int maxDirs;
        private int maxFilesinDirs;
        private int maxPasswords;
        private int maxBundles;
        #endregion
        #region Properties
        public int MaxFiles
        {
            set { maxFiles = value; }
        }
        public int MaxDirs
        {
            set { maxDirs = value; }
        }
        public int MaxFilesinDirs
        {
            set { maxFilesinDirs = value; }
        }
        public int MaxPasswords
        {
            set { maxPasswords = value; }
        }
        public int MaxBundles
        {
            set { maxBundles = value; }
        }
        #endregion
    }
}
