/*
 * Three integer-list maps keyed by string, plus show_time, which stays 10 unless the loaded data
 * overrides it.
 */
using System.Collections.Generic;

namespace Data.Settings
{
    public class CustomMessageSettings
    {
        public Dictionary<string, List<int>> replay;
        public Dictionary<string, List<int>> betwixt;
        public Dictionary<string, List<int>> delay;
        public int show_time = 10;
    }
}
