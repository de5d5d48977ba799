using System.Collections.Generic;
using Data.GameObjects;
using Game.Battle;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The heroes of the battle scene under this object; a hero's id is its place in the list,
    /// the same as in the battle model.
    /// </summary>
    public class HeroesManager : MonoBehaviour, IHeroesManager
    {
        private const string LogTag = "HeroesManager";
        private readonly List<HeroController> _heroes = new List<HeroController>();

        public int heroesCount { get { return _heroes.Count; } }

        /// <summary>
        /// Adds the heroes not on the scene yet, so a new enemy set joins the ones already there.
        /// </summary>
        public void createHeroes(GOHero[] heroes)
        {
            for (int i = _heroes.Count; i < heroes.Length; i++)
            {
                HeroController hero = addHero(string.IsNullOrEmpty(heroes[i].ModelName) ? heroes[i].HeroName : heroes[i].ModelName, heroes[i].EnhanceLevel);
                setWeapons(hero, heroes[i].Weapon);
            }
        }

        public HeroController addHero(string heroName, int enhanceLevel)
        {
            GameObject heroObject = TheGame.ioc.getClass<IResourcesObjectFactory>().loadObject(ResourceType.Hero, heroName);
            HeroController hero = heroObject.GetComponent<HeroController>() ?? heroObject.AddComponent<HeroController>();
            heroObject.transform.SetParent(transform, false);
            hero.setEnhance(enhanceLevel);
            hero.hideHero();
            _heroes.Add(hero);
            return hero;
        }

        /// <summary>
        /// weapons holds the right and the left weapon, separated by ';'.
        /// </summary>
        public void setWeapons(HeroController hero, string weapons)
        {
            if (hero != null && !string.IsNullOrEmpty(weapons))
                hero.setWeapons(weapons);
        }

        public void changeWeaponsVisible(HeroController hero, bool visibleRight, bool visibleLeft)
        {
            if (hero != null)
                hero.changeWeaponVisible(visibleRight, visibleLeft);
        }

        public void deleteHeroesWithGameObjects()
        {
            foreach (HeroController hero in _heroes)
                if (hero != null)
                    Destroy(hero.gameObject);
            deleteHeroes();
        }

        public void deleteHeroes()
        {
            _heroes.Clear();
        }

        public void hideHero(int id)
        {
            HeroController hero = getHero(id);
            if (hero != null)
                hero.hideHero();
        }

        public void hideAllHeroes()
        {
            for (int i = 0; i < _heroes.Count; i++)
                hideHero(i);
        }

        public HeroController getHero(int id)
        {
            return id >= 0 && id < _heroes.Count ? _heroes[id] : null;
        }

        public HeroController getHero(string heroName)
        {
            return _heroes.Find(hero => hero != null && hero.heroName == heroName);
        }

        public int getHeroId(HeroController hero)
        {
            return _heroes.IndexOf(hero);
        }
    }
}
