/*
 * Builds user_change_profile and turns two flags into lock or unlock strings.
 */
using System.Collections.Generic;

namespace Data.Server.Game
{
    public class SMChangeProfileSettings : SMBase {
        public new const string CommandName = "user_change_profile";
	    
        public enum Value
        {
            /// <summary>
            /// The @ lets the keyword serve as a member name; ToString yields "lock".
            /// </summary>
            @lock,
            unlock
        }
	    
        public readonly Dictionary<string, object> args;

        public SMChangeProfileSettings(bool profileVisible, bool searchLocked): base(CommandName)
        {
            args = new Dictionary<string, object>();
            // This mapping is inverted: visible true sends locked "unlock", while searchLocked
            // true sends "lock".
            args.Add("locked", profileVisible ? Value.unlock.ToString() : Value.@lock.ToString());
            args.Add("search_locked", searchLocked ? Value.@lock.ToString() : Value.unlock.ToString());
        }
    }
}
