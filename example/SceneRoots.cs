// What each of the game's scenes holds at its root, since the scenes themselves are not written: scene name
// to entries "Type [name] [#tag] [@x,y,z]", each a blank placeholder that carries the project's behaviour (or
// the engine's component) named Type; see UnityEngine.SceneManagement.SceneManager.Roots. Only what the code
// finds in a scene by type or name is here. The host and the tests load scenes with this table.
using System.Collections.Generic;
using System.Linq;

public static class SceneRoots
{
    /// A sea map as the camera, input and labels code finds it; its map objects stand in front of the camera.
    static string[] seaMap(params string[] sceneObjects)
    {
        return new[] { "PlaneCameraController", "Camera MainCamera #MainCamera", "GlobalMapInputHandler", "RectTransform SceneObjectLabels", "ClampArea" }
            .Concat(sceneObjects.Select(id => "SceneObject " + id + " @0,0,20")).ToArray();
    }

    public static readonly Dictionary<string, string[]> table = new Dictionary<string, string[]>
    {
        ["bootstrap"] = new[] { "Bootstrap", "SplashScreen" },
        // A region's logic scene is named by its mission id (GUIScreen.name is its scene's name).
        ["sc_region_1"] = new[] { "RegionScreen", "RegionPresenter" }.Concat(seaMap("pvp_fort_1", "clan_boss_kraken", "region_2", "enc_cove", "weekly")).ToArray(),
        ["sc_region_2"] = new[] { "RegionScreen", "RegionPresenter" }.Concat(seaMap("region_1")).ToArray(),
        ["region_1"] = new[] { "PlaneOcean" },
        ["region_2"] = new[] { "PlaneOcean" },
        ["GlobalMapScreen"] = new[] { "GlobalMapScreen", "RegionPresenter" }.Concat(seaMap("region_1", "region_2")).ToArray(),
        ["GlobalMap"] = new[] { "PlaneOcean" },
        ["ShipBattle"] = new[] { "ShipBattle", "ShipRegionPresenter", "ShipsBattleController", "Transform FriendsShips_Pool", "Transform FoesShips_Pool", "PlaneOcean" }.Concat(seaMap()).ToArray(),
        ["TechTreeScreen"] = new[] { "TechTreeScreen", "TechTreeRegionPresenter", "ShipCameraController", "Camera MainCamera #MainCamera" },
        ["BattleScreen"] = new[] { "BattleScreen", "HeroesHealthPanel", "GestureManagerView" },
        ["arena_beach"] = new[] { "ImageEffects", "Camera MainCamera #MainCamera", "ModificationEnvironment", "DofAutofocus", "CutscenePlayer" },
        ["arena_ship"] = new[] { "ImageEffects", "Camera MainCamera #MainCamera", "ModificationEnvironment", "DofAutofocus", "CutscenePlayer" },
    };
}
