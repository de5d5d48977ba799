/*
 * Scene kinds; Undefined comes first, so it is the zero default.
 */
namespace Game
{
    public enum SceneType
	{
		Undefined,
		Bootstrap,
		GlobalMap,
		MapRegion,
		Mission,
		Battle
	}
}
