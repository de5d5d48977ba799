/*
 * Builds storage_set with mode, key and value; mode defaults to "string", and all three stay null
 * after the empty constructor.
 */
namespace Data.Server.Game
{
    public class SMStorageSet : SMBase {
        public new const string CommandName = "storage_set";

        public string mode;
        public string key;
        public string value;

        public SMStorageSet(): base(CommandName) {}

        public SMStorageSet(string key, string value, string mode="string"): base(CommandName)
        {
            this.mode = mode;
            this.key = key;
            this.value = value;
        }
    }
}
