/*
 * The two profile flags that GameSettings exchanges; profileVisible defaults to true, and Clone
 * copies both so GameSettings.remote can hand out copies.
 */
using System;

namespace Data.Settings
{
    public class GameSettingsRemote : ICloneable
    {
        public bool profileVisible = true;
        public bool profileSearchLock;

        public object Clone()
        {
            return new GameSettingsRemote
            {
                profileVisible = profileVisible,
                profileSearchLock = profileSearchLock
            };
        }
    }
}
