/*
 * Declares a catalogue that maps string keys to string lists, with a level list, a per-level
 * bundle lookup and a read step.
 */
using System.Collections.Generic;

namespace Platform {
    public interface IAssetsCatalogue {
        Dictionary<string, List<string>> catalogue { get; }
        List<string> levels { get; }

        List<string> bundlesForLevel(string level);
        void read();
    }
}
