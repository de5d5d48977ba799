// Part of the engine stand-in (stubs/UnityEngine): UnityEngine.Assertions; a failed assertion logs an error, as in a player build.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) Debug.LogError("Assertion failed. " + (message ?? "Value was False")); }
        public static void IsNotNull(object value, string message = null) { if (value == null || value is Object o && o == null) Debug.LogError("Assertion failed. " + (message ?? "Value was Null")); }
    }
}
