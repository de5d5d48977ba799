/*
 * Local device settings saved by GameSettings; the field initializers give the defaults, such as
 * music on and Medium graphics quality.
 */
using System;

namespace Data.Settings
{
    public class GameSettingsLocal : ICloneable
    {
        public bool music_enabled = true;
        public bool sound_fx_enabled = true;
        public bool pushNotifications = true;
        public bool pushInitialize;
        public bool nightPushEnabled;
        public GameGraphics.Quality graphics_quality = GameGraphics.Quality.Medium;
        public bool blood_active = true;
        public bool googlePlayAskAuth = true;

        /// <summary>
        /// Copies all eight fields one by one, so a new field must be added here too, or clones
        /// reset it to its default.
        /// </summary>
        public object Clone()
        {
            return new GameSettingsLocal
            {
                music_enabled = music_enabled,
                sound_fx_enabled = sound_fx_enabled,
                pushInitialize = pushInitialize,
                pushNotifications = pushNotifications,
                nightPushEnabled = nightPushEnabled,
                graphics_quality = graphics_quality,
                blood_active = blood_active,
                googlePlayAskAuth = googlePlayAskAuth
            };
        }
    }
}
