// Part of the engine stand-in (stubs/UnityEngine): a plain replacement for Unity's object model.
namespace UnityEngine
{
    public partial class Object
    {
        public string name { get; set; }
    }

    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject == null ? null : gameObject.transform; }
        }
    }

    public partial class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public partial class MonoBehaviour : Behaviour
    {
    }

    public partial class ScriptableObject : Object
    {
    }

    public partial class GameObject : Object
    {
        public Transform transform { get; internal set; }
    }

    public partial class Transform : Component
    {
    }

    public partial class RectTransform : Transform
    {
    }
}
