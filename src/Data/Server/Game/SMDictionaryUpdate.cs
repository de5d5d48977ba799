/*
 * Builds dictionary_update with target, key and value fields; the empty constructor leaves all
 * three null.
 */
namespace Data.Server.Game
{
    public class SMDictionaryUpdate : SMBase {
        public new const string CommandName = "dictionary_update";

        public string target = null;
        public string key = null;
        public string value = null;

        public SMDictionaryUpdate(): base(CommandName) {}

        /// <summary>
        /// target defaults to "mission" when only key and value are given.
        /// </summary>
        public SMDictionaryUpdate(string key, string value, string target="mission"): base(CommandName)
        {
            this.target = target;
            this.key = key;
            this.value = value;
        }
    }
}
