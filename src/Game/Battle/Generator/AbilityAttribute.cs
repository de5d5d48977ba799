/*
 * Attribute that carries the string key an ability class is registered under by the factory and
 * stamped onto its battle steps.
 */
namespace Game.Battle.Generator
{
    using System;

    public class AbilityAttribute : Attribute
    {
        string _abilityName;
        public AbilityAttribute(string abilityName)
        {
            _abilityName = abilityName;
        }

        public string AbilityName
        {
            get
            {
                return _abilityName;
            }
        }
    }
}
