using System;

namespace libSmartCard
{
    public static class AppIDs
    {
        /// <summary>
        /// The same three identifiers appear again in Additionals with display names, so adding one
        /// here without adding it there leaves it without a readable name.
        /// </summary>
        public static string[] Additional = { PKCS11Data, MSCP, External };

        public static Applications[] Additionals ={
            new Applications(PKCS11Data, "PKCS11 Data"),
            new Applications(MSCP, "MSCP"),
            new Applications(External, "External Key"),
        };

        /// <summary>
        /// Searched first by getAppNamebyAID, so an identifier listed both here and in Additionals
        /// returns the name given here.
        /// </summary>
        public static Applications[] Standards=
        {
            new Applications(Zutritt, "Zutritt"),
            new Applications(OTP, "OneTimePass"),
            new Applications(SigG, "SigG"),
            new Applications(NetKey, "NetKey"),
            new Applications(TCKey, "TCKey"),
            new Applications(ExtKey, "ExternalKey")
        };

        /// <summary>
        /// Zutrittsapplikation Electronic Gate (Deutsche Telekom)
        /// </summary>
        public const string PKCS11Data = "D2760000030E01";

        /// <summary>
        /// Microsoft smart card mini-driver
        /// </summary>
        public const string MSCP = "4D534350";// MSCP

        /// <summary>
        /// Microsoft smart card mini-driver (aktuelle Version)
        /// </summary>
        public const string MSCP11 = "4D5343502056312E31"; // MSCP V1.1

        /// <summary>
        /// External key; evtl. Stick mit externer Logik
        /// </summary>
        public const string External = "D2760001050002";

        /// <summary>
        /// HOTP HMAC Based One Time Password
        /// </summary>
        public const string OTP = "4F564944";

        /// <summary>
        /// Zutrittsapplikation 1
        /// </summary>
        public const string Zutritt = "D2760000030302";

        /// <summary>
        /// ATTESTATION GAZ
        /// </summary>
        public const string Glaz = "D2760000030202";

        /// <summary>
        /// HBA; SigG; ZDA
        /// </summary>
        public const string SigG = "D27600006601";

        /// <summary>
        /// Netkey
        /// </summary>
        public const string NetKey = "D2760000030102";

        /// <summary>
        /// TC Token 1.1
        /// </summary>
        public const string TCKey = "D2760000030C01";

        /// <summary>
        /// External Key
        /// </summary>
        public const string ExtKey = "D2760000030D01";

        /// <summary>
        /// HBA EGK 1
        /// </summary>
        public const string HBA = "D27600014601";

        /// <summary>
        /// Application, auf die das neue Netline Cards Driver Kit zugreift, um Drucker auszuwählen.
        /// </summary>
        public const string NewPrinter = "53534F4F4641";

        /// <summary>
        /// Applikation der Versichertenkarte für Deutschland
        /// </summary>
        public const string VSNfD = "D2760000031201";

        /// <summary>
        /// Nothing in these lists refers to this value, so getAppNamebyAID returns an empty string
        /// for it.
        /// </summary>
        public const string PKCS15 = "A000000063504B43532D3135";

        /// <summary>
        /// HBA; HPC; SMC; EGK
        /// </summary>
        public const string HPA = "D27600014602";

        /// <summary>
        /// CIA qualifizierte elektronische Signatur (qeS) nach SigG; CIA D2760000660101
        /// </summary>
        public const string CIAQES = "E828BD080FD27600006601";

        /// <summary>
        /// CIA Erstellung elektronischer Signaturen nach eIDAS ; CIA D276000016580101
        /// </summary>
        public const string ESIGN = "A000000167455349474E";

        /// <summary>
        /// This is the ESIGN identifier preceded by the same prefix CIAQES puts before its own
        /// identifier.
        /// </summary>
        public const string CIAESIGN = "E828BD080FA000000167455349474E";

        /// <summary>
        /// Application für HBA G2.1
        /// </summary>
        public const string Auto = "D27600014603";

        /// <summary>
        /// Registrierungsdienste (EIKE-Projekt) Version 1.3
        /// </summary>
        public const string Netkey2T = "Netkey 2000";

        /// <summary>
        /// E4 NetKey
        /// </summary>
        public const string E4NetKey = "E4 NetKey";

        /// <summary>
        /// The constants from here on hold readable card names rather than hexadecimal identifiers,
        /// so they never match an entry in Standards or Additionals.
        /// </summary>
        public const string NetKeyDi = "NetKey DI";

        /// <summary>
        /// E4 NetKey V2
        /// </summary>
        public const string E4NetKeyV2 = "E4 NetKey V2";

        /// <summary>
        /// NetKey 3.0
        /// </summary>
        public const string NetKey30 = "NetKey 3.0";

        /// <summary>
        /// ID-Key mit LM 4.2 (QUANEVIO 3.0)
        /// </summary>
        public const string IDKey1 = "IDKey 1.0";

        /// <summary>
        /// Applikation mit LM 4.2 (QUANEVIO 4.0) 
        /// </summary>
        public const string IDLM4 = "QUANEVIO 4 IDLM";

        /// <summary>
        /// T-ZCard 4.0
        /// </summary>
        public const string ZCard = "QUANEVIO Z-Card 4.0";

        /// <summary>
        /// HBA, SMC
        /// </summary>
        public const string SignatureCard2 = "Signature Card 2.0";

        /// <summary>
        /// HBA 3, SMC-B 3
        /// </summary>
        public const string SignatureCard3 = "Signature Card 3.0";

        /// <summary>
        /// HBA G2
        /// </summary>
        public const string G2HBA = "Heilberufsausweis G2";

        /// <summary>
        /// eHBA Arzt
        /// </summary>
        public const string HBA_eArzt = "elektronischer Arztausweis";

        /// <summary>
        /// eHBA eGBR
        /// </summary>
        public const string eGBR_HBA = "Elektronisches Gesundheitsberuferegister eGBR HBA";

        /// <summary>
        /// eHBA Psycho
        /// </summary>
        public const string HBA_ePsycho = "elektronischer Psychotherapeutenausweis";

        /// <summary>
        /// eHBA eGBR
        /// </summary>
        public const string eGBR = "Elektronisches Gesundheitsberuferegister eGBR";

        /// <summary>
        /// SMC-B eGBR
        /// </summary>
        public const string eGBR_SMC = "Elektronisches Gesundheitsberuferegister eGBR SMC-B";

        /// <summary>
        /// eHBA Zahnarzt
        /// </summary>
        public const string HBA_eZahnarzt = "elektronischer Zahnarztausweis";

        /// <summary>
        /// SMC-B Praxis
        /// </summary>
        public const string SMC_ZahnPraxis = "Kassenzahnärztliche Bundesvereinigung Praxisausweis";

        /// <summary>
        /// eHBA nach DKTIG 165
        /// </summary>
        public const string HBA_ZDH = "HBA ZDH";

        /// <summary>
        /// Institutionskarte
        /// </summary>
        public const string SMC_DKTIG = "Institutionskarte";

        /// <summary>
        /// SMC-B Praxis
        /// </summary>
        public const string SMC_Praxis = "Kassenärztliche Bundesvereingung Praxisausweis";

        /// <summary>
        /// SMC-B Test
        /// </summary>
        public const string SMC_Test = "SMC-B Testkarte";

        /// <summary>
        /// SMC-B nach DTKIG 165
        /// </summary>
        public const string SMC_ZDH = "SMC-B ZDH";

        /// <summary>
        /// Only identifiers listed in Standards or Additionals are resolved; many constants in this
        /// class, such as HBA, VSNfD and ESIGN, are in neither list and yield an empty string.
        /// </summary>
        public static string getAppNamebyAID(string AID)
        {
            // Standards is checked before Additionals, so for an identifier present in both the
            // name from Standards is returned.
            foreach (Applications Entry in Standards)
            {
                // The comparison is ordinal and case-sensitive, so a lowercase hexadecimal
                // identifier is not found; a null AID matches nothing and falls through.
                if (Entry.AID == AID)
                    return Entry.Name;
            }

            foreach (Applications Entry in Additionals)
            {
                if (Entry.AID == AID)
                    return Entry.Name;
            }

            // An empty string, never null, means the identifier was not found, so callers should
            // test for an empty result.
            return "";
        }
    }
}
