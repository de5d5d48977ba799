using UnityEngine;

/// <summary>
/// Region scene container of pooled map objects (chests, ships): each is a copy of the prefab,
/// named by its object id, under the spawn point named in its saved data or the first one.
/// </summary>
public class ObjectsPool : MonoBehaviour
{
    [SerializeField] private SceneObject _prefab;
    [SerializeField] private Transform[] _spawnPoints;

    private void Awake()
    {
        _prefab.gameObject.SetActive(false);
    }

    public SceneObject addSceneObject(string objectName, PoolObjectData data)
    {
        if (_spawnPoints.Length == 0)
            return null;
        var parent = _spawnPoints[0];
        if (data != null)
            parent = System.Array.Find(_spawnPoints, point => point.name == data.parentName) ?? parent;
        var sceneObject = Instantiate(_prefab, parent);
        sceneObject.name = objectName;
        sceneObject.transform.localPosition = Vector3.zero;
        sceneObject.gameObject.SetActive(true);
        return sceneObject;
    }

    public void removeFromPool(string objectName)
    {
        foreach (var point in _spawnPoints)
        {
            var child = point.Find(objectName);
            if (child != null)
                Destroy(child.gameObject);
        }
    }
}
