/*
 * Registers the tournament template library, so ISimpleLibrary<TournamentTemplate> resolves to
 * TournamentsLibrary. That class only hands the base library its log, its disk storage and its
 * fixed file name; all loading and lookup happen in the base class.
 */
using Core;
using Platform.Storage;

namespace Game.PvP.Tournaments
{
    public class TournamentsLibraryReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISimpleLibrary<TournamentTemplate>, TournamentsLibrary>();
        }
    }

    /// <summary>
    /// Tournament templates, loaded by the base library from tournaments.json.
    /// </summary>
    public class TournamentsLibrary : SimpleLibrary<TournamentTemplate>
    {
        private const string TemplatesFilePath = "tournaments.json";

        public TournamentsLibrary(ILog log, ISimpleDiskStorage simpleStorage)
            : base(log, simpleStorage, TemplatesFilePath)
        {
        }
    }
}
