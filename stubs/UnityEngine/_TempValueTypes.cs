// Part of the engine stand-in (stubs/UnityEngine): temporary declaration until eng-misc's Camera is merged; delete then.
namespace UnityEngine
{
    public partial class Camera : Behaviour { }
}
