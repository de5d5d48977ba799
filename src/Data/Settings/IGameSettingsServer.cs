/*
 * Read-only access to the server-provided game settings.
 */
namespace Data.Settings
{
    public interface IGameSettingsServer
    {
        GameSettingsServer settings { get; }
    }
}
