// Part of the engine stand-in (stubs/UnityEngine): UnityEngine.Rendering's graphics device types.
namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4, Metal = 16 }
}
