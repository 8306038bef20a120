/*
 * Pairs a KeyInfo with its X509Certificate2 in the CertCache value type. Rank is read from the
 * stored KeyInfo on each access, so it follows later changes to that KeyInfo's Rank.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace libSmartCard.Utility
{
    public class CertHelper
    {
        public struct CertCache
        {
            public KeyInfo K;
            public X509Certificate2 Cert;

            public CertCache(KeyInfo k, X509Certificate2 cert)
            {
                K = k;
                Cert = cert;
            }

            public int Rank
            { get { return K.Rank; } }
        }
    }
}
