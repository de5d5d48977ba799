// What each of the game's scenes holds at its root, since the scenes themselves are not written: scene name
// to entries "Type [name] [#tag] [!Other] [+Part] [field=value] [@x,y,z]", each a blank placeholder that carries the
// project's behaviour (or the engine's component) named Type, with what is under it no Other, the engine's
// component Part beside it, and the field set as in the scene's Inspector; see
// UnityEngine.SceneManagement.SceneManager.Roots. Only what the code finds in a scene by type or name is here.
// The host and the tests load scenes with this table.
using System.Collections.Generic;
using System.Linq;

public static class SceneRoots
{
    /// A sea map as the camera, input and labels code finds it; the camera stands 20 behind the point it looks at,
    /// and the map objects in front of it, no ships (a ShipAgent, which the code tests for, would sail them away).
    static string[] seaMap(params string[] sceneObjects)
    {
        return new[] { "PlaneCameraController LocalOffset=0,0,-20", "Camera MainCamera #MainCamera", "GlobalMapInputHandler", "RectTransform SceneObjectLabels", "ClampArea" }
            .Concat(sceneObjects.Select(id => "SceneObject " + id + " !ShipAgent @0,0,20")).ToArray();
    }

    public static readonly Dictionary<string, string[]> table = new Dictionary<string, string[]>
    {
        ["bootstrap"] = new[] { "Bootstrap", "SplashScreen" },
        // A region's logic scene is named by its mission id (GUIScreen.name is its scene's name).
        // Its pools are named by the daily mission (chests, ships) or "PvPShips", as the region model looks them up;
        // chests are no ships. The region screen is a canvas, whose raycaster a tutorial step asks whether a touch is on
        // its target there.
        ["sc_region_1"] = new[] { "RegionScreen +Canvas", "RegionPresenter", "ObjectsPool daily_chest_1 !ShipAgent @0,0,20", "ObjectsPool daily_ship_1 @0,0,20", "ObjectsPool PvPShips @0,0,20" }
            .Concat(seaMap("enc_cove", "enc_reef", "enc_wreck", "enc_fort", "weekly", "pvp_fort_region_1", "clan_boss_kraken", "region_2")).ToArray(),
        ["sc_region_2"] = new[] { "RegionScreen +Canvas", "RegionPresenter", "ObjectsPool PvPShips" }.Concat(seaMap("enc_bay", "region_1", "pvp_fort_region_2")).ToArray(),
        ["region_1"] = new[] { "PlaneOcean" },
        ["region_2"] = new[] { "PlaneOcean" },
        ["GlobalMapScreen"] = new[] { "GlobalMapScreen", "RegionPresenter", "ObjectsPool PvPShips" }.Concat(seaMap("region_1", "region_2")).ToArray(),
        ["GlobalMap"] = new[] { "PlaneOcean" },
        // The clan war's sea: each side's ships wait in its pool (one here, a player a side).
        ["ShipBattle"] = new[] { "ShipBattle", "ShipRegionPresenter", "ShipsBattleController", "BattleShip FriendsShips_Pool/ship_1", "BattleShip FoesShips_Pool/ship_1", "PlaneOcean" }.Concat(seaMap()).ToArray(),
        // The ship's cabins, parts of its model, are named by their buffs; so are their outlines (TechTreeSettings' outlineName).
        ["TechTreeScreen"] = new[] { "TechTreeScreen", "TechTreeRegionPresenter", "ShipCameraController", "Camera MainCamera #MainCamera", "Transform ship_sloop/buff_hull #ShipCabin", "Transform ship_sloop/buff_cannons #ShipCabin",
            "MeshRenderer ship_sloop/buff_hull_outline", "MeshRenderer ship_sloop/buff_cannons_outline" },
        // The hero info window's gear slots hold no gear item until the window puts one in each; the screen is a canvas,
        // whose raycaster the window asks whether a touch is on its buttons.
        ["HeroInfoScreen"] = new[] { "HeroInfoScreen !GearItem +Canvas" },
        ["BattleScreen"] = new[] { "BattleScreen", "HeroesHealthPanel", "GestureManagerView" },
        ["arena_beach"] = new[] { "ImageEffects", "Camera MainCamera #MainCamera", "ModificationEnvironment", "DofAutofocus", "CutscenePlayer" },
        ["arena_ship"] = new[] { "ImageEffects", "Camera MainCamera #MainCamera", "ModificationEnvironment", "DofAutofocus", "CutscenePlayer" },
        // The test battle bench, played on its own as the open scene: the game's runner starts the game beside it.
        ["TestBattleStandalone"] = new[] { "ApplicationRunner", "TestBattleStandalone" },
    };
}
