// Part of the engine stand-in (stubs/UnityEngine): temporary declarations until eng-misc's Camera and Animator are merged; delete then.
namespace UnityEngine
{
    public partial class Camera : Behaviour { }
    public partial class Animator : Behaviour { public void SetTrigger(string name) { } }
}
