using System;
using System.Security.Principal;
using libPCSC;

namespace libInterface
{
    public static class Helper
    {
        public static bool IsRunningOnMono()
        {
            return HelperClass.IsRunningOnMono();
        }

        /// <summary>
        /// Administrator on Windows; Mono on Linux counts the root group as that role.
        /// </summary>
        public static bool IsProcessElevated
        {
            get { return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator); }
        }

        public static bool Is64BitSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// The mini-driver name of a container's key spec.
        /// </summary>
        public static string GetKeySpecString(int keySpec)
        {
            switch (keySpec)
            {
                case 1: return "AT_KEYEXCHANGE";
                case 2: return "AT_SIGNATURE";
                case 3: return "AT_ECDSA_P256";
                case 4: return "AT_ECDSA_P384";
                case 5: return "AT_ECDSA_P521";
                case 6: return "AT_ECDHE_P256";
                case 7: return "AT_ECDHE_P384";
                case 8: return "AT_ECDHE_P521";
                default: return keySpec.ToString();
            }
        }
    }
}
