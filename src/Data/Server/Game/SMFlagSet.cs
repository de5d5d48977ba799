/*
 * Builds flag_set with a string key and a value typed as object, so any boxed value is passed
 * through.
 */
namespace Data.Server.Game
{
    public class SMFlagSet : SMBase
    {
        public new const string CommandName = "flag_set";
			
        public string key;
        public object value;

        public SMFlagSet(string key, object value): base(CommandName)
        {
            this.key = key;
            this.value = value;
        }
    }
}
