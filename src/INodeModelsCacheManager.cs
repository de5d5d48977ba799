/// <summary>
/// Caches NodeSequenceModel instances by string key, with lookup and a full clear.
/// </summary>
public interface INodeModelsCacheManager
{
    void addNodeModel(string key, GraphEditor.NodeSequenceModel value);
    GraphEditor.NodeSequenceModel getCachedModel(string key);
    void clearCache();
}
