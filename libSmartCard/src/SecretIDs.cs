/*
 * Maps the three short application identifiers declared in this class to display names through
 * getAppName.
 */
namespace libSmartCard
{
    public static class SecretIDs
    {
        public static string getAppName(short AppID)
        {
            // The case labels use the fields below, which must stay const for the switch to
            // compile; any other value, including zero, yields an empty string.
            switch (AppID)
            {
                case ExtKey:
                    return "ExternalKey";

                case NetkeyPlus:
                    return "NetkeyPlus";

                case TCKey:
                    return "TCKey";

                default:
                    return "";
            }
        }

        /// <summary>
        /// TCKey
        /// </summary>
        public const short TCKey = 0x0900;

        /// <summary>
        /// ExtKey
        /// </summary>
        public const short ExtKey = 0x0600;

        /// <summary>
        /// NetkeyPlus; HP; Eiheitskarte; EGK(1)
        /// </summary>
        public const short NetkeyPlus = 0x0800;
    }
}
