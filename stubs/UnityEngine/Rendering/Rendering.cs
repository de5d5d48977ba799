// Part of the engine stand-in (stubs/UnityEngine): UnityEngine.Rendering's graphics device types.
namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Vulkan = 21, Null = 4 }
}
