/*
 * Loads a library in two steps: a catalogue object of type L names a directory, and every file
 * listed in that directory is read as a T and stored under its bare file name. Items that cannot
 * be read are logged and skipped rather than stopping the load.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Sequences;
using Platform.Storage;
using System.Linq;

namespace Game
{
	public class LibraryCatalogue
	{
		public string dir;
	}

    public class DirectoryLibrary<T, L> : SimpleLibrary<T> where T : class, new() where L : class, new()
    {
        protected readonly IWritableStorage _writableStorage;

        public DirectoryLibrary(ILog log, Platform.Storage.ISimpleDiskStorage simpleStorage, IWritableStorage writableStorage, string catalogueNameFilePath) : base(log, simpleStorage, catalogueNameFilePath)
        {
            _writableStorage = writableStorage;
        }

        protected override Dictionary<string, T> loadLibrary()
        {
            L libFromFile = _simpleStorage.readObject<L>(_libraryFilePath);
            // A missing or unreadable catalogue gives null instead of an empty dictionary.
            if (libFromFile == null)
            {
                return null;
            }
            var fullList = _writableStorage.getFiles(getDir(libFromFile));
            Dictionary<string, T> result = new Dictionary<string, T>();
            for (int i = 0; i < fullList.Count; i++)
            {
                // For "dir/knight.json" the key becomes "knight".
                string itemName = FileUtility.withoutExtension(FileUtility.onlyFileName(fullList[i]));
                // The path always ends in ".json" whatever the listed file's extension, so
                // "dir/knight.txt" is read from "dir/knight.json".
                string path = FileUtility.appendToPath(getDir(libFromFile), itemName + ".json");
                T sequence = _simpleStorage.readObject<T>(path);
                if (sequence == null)
                {
                    _log.LogErrorFormat(LogTag, "Can't read data from file {0}", path);
                }
                else
                {
                    // Dictionary.Add throws when two listed files share a bare name, for example
                    // "a.json" and "a.bak".
                    result.Add(itemName, sequence);
                }
            }
            return result;
        }
        /// <summary>
        /// Virtual so a subclass can read the directory from a catalogue type L that is not a
        /// LibraryCatalogue; otherwise the "as" cast yields null and reading dir throws.
        /// </summary>
        protected virtual string getDir(object obj)
        {
            return (obj as LibraryCatalogue).dir;
        }
    }
}
