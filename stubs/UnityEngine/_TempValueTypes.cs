// Part of the engine stand-in (stubs/UnityEngine): temporary value types until eng-misc's are merged.
namespace UnityEngine
{
    public struct Vector2 { public float x, y; public Vector2(float x, float y) { this.x = x; this.y = y; } public static Vector2 zero => new Vector2(0, 0); }
    public struct Vector3 { public float x, y, z; public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; } public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; } public static Vector3 zero => new Vector3(0, 0, 0); public static Vector3 one => new Vector3(1, 1, 1); }
    public struct Quaternion { public float x, y, z, w; public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; } public static Quaternion identity => new Quaternion(0, 0, 0, 1); }
    public struct Rect { float _x, _y, _w, _h; public Rect(float x, float y, float width, float height) { _x = x; _y = y; _w = width; _h = height; } public float x => _x; public float y => _y; public float width => _w; public float height => _h; public float xMin => _x; public float yMin => _y; public float xMax => _x + _w; public float yMax => _y + _h; }
    public class SerializeField : System.Attribute { }
}
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
