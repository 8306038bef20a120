/*
 * Adds an X509 certificate to the personal (My) store of either the current user or the local
 * machine. Both shortcut methods delegate to AddCertToStore, which opens the chosen store
 * read-write, adds the certificate and closes the store.
 */
#nullable disable
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


namespace libBaseCSP4
{
    public class CertStore
    {
        public static bool AddCertToPrivateStore(X509Certificate2 Cert, string GUID, int KeySpec)
        {
            return AddCertToStore(Cert, GUID, KeySpec, StoreLocation.CurrentUser, StoreName.My);
        }
        public static bool AddCertToMachineStore(X509Certificate2 Cert, string GUID, int KeySpec)
        {
            return AddCertToStore(Cert, GUID, KeySpec, StoreLocation.LocalMachine, StoreName.My);
        }


        public static bool AddCertToStore(
            X509Certificate2 myX509Cert, 
            string GUID, 
            int KeySpec, 
            StoreLocation location, 
            StoreName name)
        {
            // A null certificate returns false before any store is opened. Exceptions from Open or
            // Add are not caught here and reach the caller.
            if (myX509Cert == null) return false;
            X509Store certStore = new X509Store(name, location);
            if (certStore == null) return false;
            certStore.Open(OpenFlags.ReadWrite);
            certStore.Add(myX509Cert);
            certStore.Close();
            return true;
        }
    }
}
