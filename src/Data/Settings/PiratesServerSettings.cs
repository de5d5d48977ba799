using System.Collections.Generic;

namespace Data.Settings
{
    public class PiratesServerSettings
    {
        /// <summary>
        /// One named server setup; ToString leaves out statProjectName.
        /// </summary>
        public class Configuration
        {
            public string lobbyServer;
            public string fileServer;
            public string resourceRevisions;
            public string resourceChecksums;
            public string statProjectName;

            public override string ToString()
            {
                return string.Format("lobbyServer: {0}, filerServer: {1} resourceRevisions: {2}, resourceChecksums: {3}",
                    lobbyServer, fileServer, resourceRevisions, resourceChecksums);
            }
        }
        
        /// <summary>
        /// current names the entry in configurations to use.
        /// </summary>
        public string current;
        public Dictionary<string, string> resourcesBaseFolders;
        public Dictionary<string, Configuration> configurations;
        public string routerUrl;
    }
}
