/*
 * Registers PvPShipsLibrary as the library of PvP ship tiers. The base SimpleLibrary fills it from
 * pvp_ships.json, using the log and disk storage passed in.
 */
using Core;
using Platform.Storage;

namespace Game
{
    public class PvPShipsLibraryReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISimpleLibrary<PvPShipsTemplate>, PvPShipsLibrary>();
        }
    }

    /// <summary>
    /// PvP ship tiers, loaded by the base library from pvp_ships.json.
    /// </summary>
    public class PvPShipsLibrary : SimpleLibrary<PvPShipsTemplate>
    {
        private const string TemplatesFilePath = "pvp_ships.json";

        public PvPShipsLibrary(ILog log, ISimpleDiskStorage simpleStorage)
            : base(log, simpleStorage, TemplatesFilePath)
        {
        }
    }
}
