/*
 * A library of BattleTactic templates backed by battle_tactics.json; the file path and the disk
 * storage are passed to the SimpleLibrary base.
 */
using Data.Battle;
using Platform.Storage;

namespace Game.Battle
{
    public class TacticLibrary : SimpleLibrary<BattleTactic>
    {
        private const string TemplatesFilePath = "battle_tactics.json";

        public TacticLibrary(ILog log, ISimpleDiskStorage simpleStorage) :
            base(log, simpleStorage, TemplatesFilePath) { }
    }
}
