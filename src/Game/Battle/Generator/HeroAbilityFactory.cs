/*
 * At construction it reflects over its own assembly and instantiates every class marked with
 * AbilityAttribute through its (ILog, RandomWithChance) constructor. Each instance is stored under
 * each name the class declares. Lookups return that single shared instance, so its setUp state is
 * overwritten by whoever uses it next; an unknown name returns null.
 */
namespace Game.Battle.Generator
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public class HeroAbilityFactory
    {
        private const string LogTag = "HeroAbilityFactory";

        private Dictionary<string, IHeroAbility> _abilities = new Dictionary<string, IHeroAbility>();
        private ILog _log;
        private RandomWithChance _rand;

        public HeroAbilityFactory(ILog log, RandomWithChance rand)
        {
            _log = log;
            _rand = rand;
            loadAllAbilities();
        }

        private void loadAllAbilities()
        {
            _log.Log(LogTag, "Load abilities");

            Assembly assembly = GetType().Assembly;
            Type[] types = assembly.GetTypes();

            for (int i = 0; i < types.Length; i++)
            {
                // Inherited attributes are included, so a subclass of a marked ability is
                // registered too.
                object[] attributes = types[i].GetCustomAttributes(typeof(AbilityAttribute), true);

                for (int j = 0; j < attributes.Length; j++)
                {
                    object ability = types[i].GetConstructor(new Type[] { typeof(ILog), typeof(RandomWithChance) }).Invoke(new object[] { _log, _rand });
                    // Dictionary.Add throws when two classes declare the same ability name, which
                    // makes construction of the factory fail.
                    _abilities.Add((attributes[j] as AbilityAttribute).AbilityName, ability as IHeroAbility);
                }
            }

            _log.Log(LogTag, "Abilities loaded");
        }

        public IHeroAbility getAbility(string abilityName)
        {
            if (!_abilities.ContainsKey(abilityName))
            {
                return null;
            }
            return _abilities[abilityName];
        }
    }
}
