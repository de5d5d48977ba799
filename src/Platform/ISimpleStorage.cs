/*
 * Declares reading a named file as a JSON dictionary, or as an instance of a class that has a
 * parameterless constructor.
 */
using System.Collections.Generic;

namespace Platform {
    public interface ISimpleStorage {
        Dictionary<string, object> readJson(string fileName);
        T readObject<T>(string fileName) where T : class, new();
    }
}
