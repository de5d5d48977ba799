using System;
using System.Collections.Generic;

namespace Server.Auxiliary
{
    /// <summary>
    /// Brings the local copies of the data files up to the server's revision list. onDone gets the
    /// whole list; onError the names of the files that failed.
    /// </summary>
    public interface IResourceVerifier
    {
        Action<List<BulkDownloaderTask>> onDone { get; set; }
        Action<string> onError { get; set; }
        /// <summary>
        /// Whether the local file (a storage path) holds the given checksum.
        /// </summary>
        Func<string, string, bool> goodFile { get; set; }

        /// <summary>
        /// fileList is the revision list's text; the filter's first part, before '|', is the server
        /// folder of the files to keep, e.g. "/s/dict" of "/s/dict|/dict.{0}.json". The work starts
        /// on the next home-thread update, so the callbacks may be set after this call.
        /// </summary>
        void initByJsonString(string fileList, string[] sources, string[] sourceFilePaths, string filter,
            Dictionary<string, string> sourceDefaults, string defaultFile, string[] httpHeaders);
    }
}
