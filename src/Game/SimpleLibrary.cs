/*
 * Loads a JSON file from storage on first use and turns the entries under one root object (by
 * default "objects") into a dictionary of typed templates keyed by id. Lookups by id or by
 * predicate, and the key list, all read that lazily built dictionary. update() drops both caches,
 * so the next access reads the file again. Subclasses can change the root name or inspect the
 * whole parsed file through additionalDictOperations.
 */
using System.Collections.Generic;

using Common;
using Platform;
using Platform.Storage;

namespace Game
{
    /// <summary>
    /// Differs from the base only in requiring an ISimpleResourcesStorage; loading and lookups are
    /// inherited unchanged.
    /// </summary>
    public class SimpleResourcesLibrary<T> : SimpleLibrary<T>, ISimpleResourcesLibrary<T>
        where T : class
    {
        public SimpleResourcesLibrary(ILog log, ISimpleResourcesStorage simpleStorage, string libraryFilePath)
        :
            base(log, simpleStorage, libraryFilePath)
        {
        }
    }

    public class SimpleLibrary<T> : ISimpleLibrary<T> where T : class
    {
        private const string BaseLogTag = "SimpleLibrary";

        protected readonly ILog _log;
        protected readonly ISimpleStorage _simpleStorage;
        protected readonly string _libraryFilePath;

        /// <summary>
        /// Snapshot copy of the template keys, built on the first read of keys and kept until
        /// update() clears it.
        /// </summary>
        private List<string> _keys;

        public SimpleLibrary(ILog log, ISimpleStorage simpleStorage, string libraryFilePath)
        {
            _log = log;
            _simpleStorage = simpleStorage;
            _libraryFilePath = libraryFilePath;
        }

        protected string LogTag
        {
            get { return GetType().Name; }
        }

        protected virtual string rootName
        {
            get
            {
                return "objects";
            }
        }

        public List<string> keys
        {
            get
            {
                if (_keys == null)
                {
                    _keys = getKeys();
                }
                return _keys;
            }
        }
        
        private Dictionary<string, T> _templatesInternal;
        /// <summary>
        /// A null result from loadLibrary is not cached, so after a failed load every access tries
        /// to read the file again.
        /// </summary>
        protected Dictionary<string, T> _templates
        {
            get
            {
                return _templatesInternal ?? (_templatesInternal = loadLibrary());
            }
        }

        public void update()
        {
            _keys = null;
            _templatesInternal = null;
        }

        public T itemById(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                _log.LogError(LogTag, "trying to get empty id");
                return null;
            }
            T item;
            if (!_templates.TryGetValue(id, out item))
            {
            }
            return item;
        }

        /// <summary>
        /// Returns the first template, in dictionary enumeration order, that satisfies the
        /// predicate, along with its key; if none matches, both the key and the result are null.
        /// </summary>
        public T find(System.Predicate<T> predicate, out string key)
        {
            foreach (var pair in _templates)
            {
                var item = pair.Value;
                if (predicate(item))
                {
                    key = pair.Key;
                    return item;
                }
            }
            
            key = null;
            return null;
        }

        /// <summary>
        /// For example {"objects": {"a": {...}}} yields one template under key "a"; a missing file,
        /// a missing root or a root that is not an object all yield null.
        /// </summary>
        protected virtual Dictionary<string, T> loadLibrary()
        {
            var file = _simpleStorage.readJson(_libraryFilePath);
            if (file == null)
            {
                return null;
            }
            if (!file.ContainsKey(rootName))
            {
                _log.LogErrorFormat(BaseLogTag, "library from {0} doesn't contain required root object '{1}'!", _libraryFilePath, rootName);
                return null;
            }
            var templatesJSON = file[rootName] as Dictionary<string, object>;
            if (templatesJSON == null)
            {
                _log.LogErrorFormat(BaseLogTag, "Can't parse library from {0}!", _libraryFilePath);
                return null;
            }

            var templates = new Dictionary<string, T>();
            MergeObject.mergeDictionary(templates, templatesJSON, MergeObject.MergeCommand.Set);
            
            // Runs only after a successful parse and gets the whole file, so subclasses can read
            // entries beside the root object.
            additionalDictOperations(file);
            
            return templates;
        }

        protected virtual void additionalDictOperations(Dictionary<string, object> file)
        {
        }

        /// <summary>
        /// Builds a new list on each call; the cached copy is held by keys.
        /// </summary>
        protected List<string> getKeys()
        {
            return new List<string>(_templates.Keys);
        }
    }
}
