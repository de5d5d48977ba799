// Part of the engine stand-in (stubs/UnityEngine): UnityEngine.Assertions, imported by the project but not called.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
