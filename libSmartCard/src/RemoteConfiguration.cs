/*
 * Holds the settings for reaching a remote service, joins them into one address, and offers two
 * preset configurations through static properties.
 */
namespace libSmartCard
{
    public struct RemoteConfiguration
    {
        public int iPort;
        public string urlPrefix;
        public string URL;
        public string User;
        public string Password;
        public string ServiceName;
        public bool CheckPassword;

        public string URI
        {
            get
            {
                return urlPrefix + URL + ":" + iPort.ToString() + "/" + ServiceName;
            }
        }

        /// <summary>
        /// Each read builds a new struct; fields not set here keep their defaults, so User is null
        /// and CheckPassword is false.
        /// </summary>
        public static RemoteConfiguration DebugConfig
        {
            get
            {
                return new RemoteConfiguration
                {
                    urlPrefix = "tcp://",
                    URL = "localhost",
                    iPort = 8080,
                    ServiceName = "pcscRemote",
                    Password = "<debug-password>"
                };
            }
        }

        public static RemoteConfiguration RTConfig
        {
            get
            {
                return new RemoteConfiguration
                {
                    urlPrefix = "https://",
                    URL = "remote-terminal.example",
                    iPort = 443,
                    ServiceName = "/access/consumer.pl",
                    Password = ""
                };
            }
        }
    }
}
