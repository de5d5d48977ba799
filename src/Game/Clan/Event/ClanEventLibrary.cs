/*
 * Loads clan event templates through DirectoryLibrary, using the "clans.json" catalogue and its
 * events.dir as the template directory.
 */
using Platform;
using Platform.Storage;

namespace Game.Clan.Event
{
    public class ClanEventCatalogue
    {
        public string dir;
    }

    public class ClanCatalogue
    {
        public ClanEventCatalogue events;
    }

    public class ClanEventLibrary : DirectoryLibrary<ClanEventTemplate, ClanCatalogue>
    {
        private const string TemplatesFilePath = "clans.json";

        public ClanEventLibrary (ILog log, ISimpleDiskStorage simpleStorage, IWritableStorage writableStorage)
            : base(log, simpleStorage, writableStorage, TemplatesFilePath)
        {
        }

        protected override string rootName
        {
            get
            {
                return "events";
            }
        }

        /// <summary>
        /// The as-cast yields null for any object that is not a ClanCatalogue, and the member
        /// access then throws.
        /// </summary>
        override protected string getDir (object obj)
        {
            return (obj as ClanCatalogue).events.dir;
        }
    }
}
