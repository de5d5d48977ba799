// Part of the engine stand-in (stubs/UnityEngine): temporary declarations until eng-ui's are merged.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
