namespace Data.Settings
{
    /// <summary>
    /// Local and remote game settings for the player.
    /// </summary>
    public interface IGameSettings
    {
        bool created { get; }

        GameSettingsLocal settings { get; set; }
        GameSettingsRemote remote { get; set; }

        void save();
        void initRemote(bool profileVisible, bool profileSearchLock);
        /// <summary>
        /// Takes the settings the lobby sends onto the remote settings.
        /// </summary>
        void load(System.Collections.Generic.Dictionary<string, object> settings);
    }
}
