/*
 * Holds named server configurations plus router and test-server addresses. Each Configuration
 * groups lobby, file, resource and stats addresses, with property aliases over two of its fields.
 */
using System.Collections.Generic;

namespace Data.Settings
{
    public class PiratesServerSettings
    {
        public class Configuration
        {
            public string lobbyServer;
            public string fileServer;
            public string resourceRevisions;
            public string resourceChecksums;
            public string statProjectName;
            /// <summary>
            /// Optional addresses of the stat events and the error logs; absent, the built-in ones stay.
            /// </summary>
            public string statUrl;
            public string flogsUrl;
            public string serverId;
            public string mainServerUrl;
            public string[] additionalServersUrl;
            /// <summary>
            /// Both URL properties read and write lobbyServer and fileServer directly, so setting
            /// either name changes the same value.
            /// </summary>
            public string lobbyServerURL { get { return lobbyServer; } set { lobbyServer = value; } }
            public string dataServerURL { get { return fileServer; } set { fileServer = value; } }
            /// <summary>
            /// A locally set main server URL overrides the one the lobby's config names.
            /// </summary>
            public bool existOverride { get { return !string.IsNullOrEmpty(mainServerUrl); } }

            public Configuration clone()
            {
                // MemberwiseClone is shallow, so the additionalServersUrl array stays shared
                // between the original and the copy.
                return (Configuration)MemberwiseClone();
            }

            public override string ToString()
            {
                // Leaves out the stats and server URLs.
                return string.Format("lobbyServer: {0}, filerServer: {1} resourceRevisions: {2}, resourceChecksums: {3}",
                    lobbyServer, fileServer, resourceRevisions, resourceChecksums);
            }
        }
        
        public string current;
        public Dictionary<string, string> resourcesBaseFolders;
        public Dictionary<string, Configuration> configurations;
        public string routerUrl;
        public string abTestServerURL;
        /// <summary>
        /// Returns the configurations dictionary itself, not a copy, so changes made through either
        /// name are shared.
        /// </summary>
        public Dictionary<string, Configuration> servers { get { return configurations; } }
    }
}
