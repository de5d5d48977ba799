/*
 * Fills one faction row of a tactic display. It localizes the faction name and tints it with the
 * given color. It loads one non-interactive normal-size portrait per hero under the portraits
 * placeholder. It then clones the tactic template under the tactic placeholder, activates the
 * clone, shows the given tactic in it and centers it.
 */
using Data.Battle;
using Data.GameObjects;
using GameGUI;
using TMPro;
using UnityEngine;

public class FactionTacticElement : MonoBehaviour
{
    private readonly LazyInjection<IGUILoader> _guiLoader = new LazyInjection<IGUILoader>();
    public TextMeshProUGUI factionName;
    public Transform portraitsPlaceholder;
    public Transform tacticPlaceholder;
    public GUIInfoTactic tactic;

    public void init(GOHeroFaction faction, Color factionColor, GOHero[] heroes, BattleTacticExtension tactic)
    {
        GetComponent<GUILocalized>().translate(factionName, faction);
        factionName.color = factionColor;
        for (int i = 0; i < heroes.Length; i++)
        {
            var heroPortrait = _guiLoader.instance.loadWidget<HeroPortrait>(portraitsPlaceholder, false);
            heroPortrait.interactable = false;
            heroPortrait.initFromCast(heroes[i], HeroPortrait.HeroPortraitSize.Normal);
        }
        
        // The serialized tactic field serves only as a template and is never changed, so every
        // call to init adds another clone and another set of portraits.
        var instance = GameObject.Instantiate(this.tactic.gameObject, tacticPlaceholder).GetComponent<GUIInfoTactic>();
        instance.gameObject.SetActive(true);
        instance.setTactic(tactic);
        
        instance.GetComponent<RectTransform>().positionCenter();
    }
}
