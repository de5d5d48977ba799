// Part of the engine stand-in (stubs/UnityEngine): 2D collider, gizmos and the audio listener as holders.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    /// <summary>Gizmos are drawn only in the editor's scene view; the calls keep the colour and draw nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }
}
