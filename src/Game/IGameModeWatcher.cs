/*
 * Watcher of game mode state: subscribers are registered, added or removed, watchers are updated
 * or reset, and it answers idle, no-interaction, camera-animation and region-readiness queries.
 */
namespace Game
{
    public interface IGameModeWatcher
    {
        void register(GameModeWatcherInstance subscriber);

        void add(GameModeWatcherInstance subscriber);

        void remove(GameModeWatcherInstance subscriber);

        string environmentRegion { get; }

        void updateWatchers();

        void reset();

        bool idleMoment();

        bool noInteraction();

        bool cameraAnimated();

        bool regionScreenReady();

    }
}
