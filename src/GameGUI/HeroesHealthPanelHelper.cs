/*
 * Test helper for a HeroesHealthPanel on the same GameObject. On Start it passes the particle
 * player and resource manager from the container into the panel. A context-menu command builds
 * three portraits, then runs a timed script of arrange passes and damage updates two seconds
 * apart.
 */
using System.Collections;
using Data.Battle;
using Data.GameObjects;
using Game;
using Platform;
using UnityEngine;

namespace GameGUI
{
    public class HeroesHealthPanelHelper : MonoBehaviour
    {
        private HeroesHealthPanel _healthPanel;

        void Start()
        {
            _healthPanel = GetComponent<HeroesHealthPanel>();
            _healthPanel.init(TheGame.ioc.getClass<IParticlePlayer>(), TheGame.ioc.getClass<IResourceManager>());
        }

        [ContextMenu("Test")]
        private void createPortraits()
        {
            // In the first pass, hero 2 is never arranged, so endArrangePortraits starts its
            // destroy coroutine.
            _healthPanel.addPortrait(0, "Pirate_Pirate", 100, 100, HeroSide.Player, "Strong_Attack", string.Empty);
            _healthPanel.addPortrait(1, "Pirate_Convict", 100, 100, HeroSide.Enemy, "Stun", string.Empty);
            _healthPanel.addPortrait(2, "Pirate_Blackbeard", 100, 100, HeroSide.Enemy, "Stun", string.Empty);

            _healthPanel.startArrangePortraits();
            _healthPanel.changePortraitPosition(0);
            _healthPanel.changePortraitPosition(1);
            _healthPanel.endArrangePortraits();
            
            StartCoroutine(showDamage());
        }

        private IEnumerator showDamage()
        {
            yield return new WaitForSeconds(2);
            
            Damage damage = new Damage();
            damage.addDamage("Base", 50, DamageType.Base);
            damage.addDamage("Base", 10, DamageType.Mod);
            // Base 50 plus Mod 10 makes the label read 60 on hero 1.
            _healthPanel.updateHealth(1, 50, damage, false, 0);
            
            yield return new WaitForSeconds(2);
            
            // Swapping the order moves hero 0 from slot 0 to slot 1, so its next layout plays the
            // teleport animation.
            _healthPanel.startArrangePortraits();
            _healthPanel.changePortraitPosition(1);
            _healthPanel.changePortraitPosition(0);
            _healthPanel.endArrangePortraits();
            
            yield return new WaitForSeconds(2);
            
            damage = new Damage();
            damage.addDamage("Base", 25, DamageType.Base);
            damage.addDamage("Base", 15, DamageType.Mod);
            _healthPanel.updateHealth(0, 40, damage, false, 0);
            
            yield return new WaitForSeconds(2);
            _healthPanel.startArrangePortraits();
            _healthPanel.changePortraitPosition(0);
            _healthPanel.changePortraitPosition(1);
            _healthPanel.endArrangePortraits();
        }
    }
}
