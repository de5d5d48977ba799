/*
 * Builds heroes_merge: receiver becomes target and the heroes string becomes src, passed as one
 * unparsed string.
 */
namespace Data.Server.Game
{
    public class SMHeroesMerge : SMBase
    {
        public new const string CommandName = "heroes_merge";

        public string target;
        public string src;

        public SMHeroesMerge(string receiver, string heroes): base(CommandName)
        {
            target = receiver;
            src = heroes;
        }
    }
}
