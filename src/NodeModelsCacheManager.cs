/*
 * Holds loaded NodeSequenceModel instances in memory by string key until clearCache empties the
 * store; NodeEditorModelFile.load uses the file name as the key.
 */
using Data;
using System.Collections.Generic;

///<summary>Manages NodeModels cahce</summary>
public class NodeModelsCacheManager : INodeModelsCacheManager
{
    private Dictionary<string, GraphEditor.NodeSequenceModel> _cachedModels = new Dictionary<string, GraphEditor.NodeSequenceModel>();


    public void addNodeModel(string key, GraphEditor.NodeSequenceModel value)
    {
        // Dictionary.Add throws on a key already present, so callers add only after getCachedModel
        // has missed.
        _cachedModels.Add(key, value);       
    }

    public GraphEditor.NodeSequenceModel getCachedModel(string key)
    {
        if (_cachedModels.ContainsKey(key))
        {
            return _cachedModels[key];
        }

        return null;
    }

    public void clearCache()
    {
        _cachedModels.Clear();
    }
}
