/*
 * Holds the domain parameters of an elliptic curve over a prime field as raw byte arrays, together
 * with a name and an OID. Two static properties each build a fresh object for a named curve,
 * passing the OID second as the constructor expects. EqualCurve compares six given parameter
 * arrays against the stored ones. There are no setters, but the getters return the stored arrays
 * themselves, so a caller can still change their contents.
 */
using libPCSC;

namespace libSmartCard.Utility
{
    public class ECParams
    {
        string name;
        byte[] primeModulus;
        byte[] firstCoefficient;
        byte[] secondCoefficient;
        byte[] basePointG;
        byte[] orderN;
        byte[] cofactorH;
        /// <summary>
        /// The OID is stored but not used by EqualCurve, so curves that differ only in OID or name
        /// compare equal.
        /// </summary>
        byte[] oid;

        public string Name { get => name; }
        public byte[] PrimeModulus { get => primeModulus; }
        public byte[] FirstCoefficient { get => firstCoefficient; }
        public byte[] SecondCoefficient { get => secondCoefficient; }
        public byte[] BasePointG { get => basePointG; }
        public byte[] OrderN { get => orderN; }
        public byte[] CofactorH { get => cofactorH; }
        public byte[] OID { get => oid; }

        /// <summary>
        /// Built anew on each access. The arguments follow the constructor order: OID, prime, first
        /// and second coefficient, base point, order and cofactor. The field-sized values are 32
        /// bytes each, and the base point is 65 bytes.
        /// </summary>
        public static ECParams secp256r1
        {
            get 
            {
            return new ECParams("secp256r1",
                HelperClass.HexStringToByte("2A8648CE3D030107"),
                HelperClass.HexStringToByte("FFFFFFFF00000001000000000000000000000000FFFFFFFFFFFFFFFFFFFFFFFF"),
                HelperClass.HexStringToByte("FFFFFFFF00000001000000000000000000000000FFFFFFFFFFFFFFFFFFFFFFFC"),
                HelperClass.HexStringToByte("5AC635D8AA3A93E7B3EBBD55769886BC651D06B0CC53B0F63BCE3C3E27D2604B"),
                HelperClass.HexStringToByte("046B17D1F2E12C4247F8BCE6E563A440F277037D812DEB33A0F4A13945D898C2964FE342E2FE1A7F9B8EE7EB4A7C0F9E162BCE33576B315ECECBB6406837BF51F5"),
                HelperClass.HexStringToByte("FFFFFFFF00000000FFFFFFFFFFFFFFFFBCE6FAADA7179E84F3B9CAC2FC632551"),
                HelperClass.HexStringToByte("01")
                );
            }
        }

        /// <summary>
        /// Also rebuilt on each access, so two instances never compare equal by reference; use
        /// EqualCurve to compare contents.
        /// </summary>
        public static ECParams brainpoolP256r1
        {
            get
            {
                return new ECParams("brainpoolP256r1",
                    HelperClass.HexStringToByte("2B2403030208010107"),
                    HelperClass.HexStringToByte("A9FB57DBA1EEA9BC3E660A909D838D726E3BF623D52620282013481D1F6E5377"), // Prime (p)
                    HelperClass.HexStringToByte("7D5A0975FC2C3057EEF67530417AFFE7FB8055C126DC5C6CE94A4B44F330B5D9"), // First Coefficient 
                    HelperClass.HexStringToByte("26DC5C6CE94A4B44F330B5D9BBD77CBF958416295CF7E1CE6BCCDC18FF8C07B6"), // Second Coefficient 
                    HelperClass.HexStringToByte("048BD2AEB9CB7E57CB2C4B482FFC81B7AFB9DE27E1E3BD23C23A4453BD9ACE3262547EF835C3DAC4FD97F8461A14611DC9C27745132DED8E545C1D54C72F046997"), // Base Point G
                    HelperClass.HexStringToByte("A9FB57DBA1EEA9BC3E660A909D838D718C397AA3B561A6F7901E0E82974856A7"), // Order 
                    HelperClass.HexStringToByte("01") // cof
                    );
            }
        }

        /// <summary>
        /// Checks the prime, both coefficients, the base point, the order and the cofactor in that
        /// order and stops at the first mismatch. The parameters shadow the property names, so each
        /// stored field is compared with the argument of the same name.
        /// </summary>
        public bool EqualCurve (byte[] PrimeModulus, byte[] FirstCoefficient, byte[] SecondCoefficient, byte[] BasePointG, byte [] OrderN, byte[] CofactorH)
        {
            if (HelperClass.EqualArray(primeModulus, PrimeModulus) == false)
                return false;

            if (HelperClass.EqualArray(firstCoefficient, FirstCoefficient) == false)
                return false;

            if (HelperClass.EqualArray(secondCoefficient, SecondCoefficient) == false)
                return false;

            if (HelperClass.EqualArray(basePointG, BasePointG) == false)
                return false;

            if (HelperClass.EqualArray(orderN, OrderN) == false)
                return false;

            if (HelperClass.EqualArray(cofactorH, CofactorH) == false)
                return false;

            return true;
        }

        /// <summary>
        /// Stores the given arrays as they are, without checking lengths or nulls.
        /// </summary>
        public ECParams(string Name, byte[] OID, byte[] PrimeModulus, byte[] FirstCoefficient, byte[] SecondCoefficient, byte[] BasePointG, byte[] OrderN, byte[] CofactorH)
        {
            name = Name;
            primeModulus = PrimeModulus;
            firstCoefficient = FirstCoefficient;
            secondCoefficient = SecondCoefficient;
            basePointG = BasePointG;
            orderN = OrderN;
            cofactorH = CofactorH;
            oid = OID;
        }
    }
}
