/*
 * Plain holder of client-side switches and strings, including log flags, hosts and a per-tag bool
 * map in logTags; it has no logic of its own.
 */
using System.Collections.Generic;

namespace Data.Settings
{
	public class LocalSettings
	{
		public bool enabled;
		public string currentUserId;
		public string clientVersion;
		public string clientTimeOffset;
		public string currentLocalization;
		public bool muteLog;
		public bool remoteLogEnabled;
		public string remoteLogHost;
		public bool remoteStateEnabled;
		public string remoteStateHost;
		public bool dontCheckDataForModification;
		public bool dontLoadScenesFromBundles;
		public bool enableLogFilter;
		public bool withoutStackTrace;
		public Dictionary<string, bool> logTags;
	}
}
