/*
 * Response shape for ProfileModel.get: detailed profiles keyed by user id as a string.
 */
using System.Collections.Generic;
using Data.GameObjects;

namespace GameGUI.Windows.Profile {
    public class Profiles {
        public Dictionary<string, ProfileDetailed> game_profile = new Dictionary<string, ProfileDetailed>();
    }
}
