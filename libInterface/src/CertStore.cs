/*
 * Adds an X.509 certificate to a Windows certificate store. The two wrappers choose the personal
 * "My" store of the current user or of the local machine and then call AddCertToStore.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace libInterface;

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

	public static bool AddCertToStore(X509Certificate2 myX509Cert, string GUID, int KeySpec, StoreLocation location, StoreName name)
	{
		// A null certificate returns false before any store is opened.
		if (myX509Cert == null)
			return false;

		X509Store store = new X509Store(name, location);
		if (store == null)
			return false;

		// Open and Add can throw, for example when the process has no write access to the chosen
		// location.
		store.Open(OpenFlags.ReadWrite);
		store.Add(myX509Cert);
		store.Close();

		return true;
	}
}
