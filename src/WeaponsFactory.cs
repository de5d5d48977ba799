/*
 * Loads weapon prefabs as Weapon resources in right and left pairs. createWeapons loads both at
 * once and returns [right, left], with null for an empty name. createWeaponsAsync splits a
 * "right;left" template through WeaponsFactoryHelper, starts a load for each named weapon and
 * wraps both waits in WaitForWeapons. That wrapper reports ready once both loads are ready and
 * then yields the pair in the same order.
 */
using Common;
using Game;
using Platform;
using UnityEngine;

public class WeaponsFactory : ResourcesObjectFactory, IWeaponsFactory
{
    public WeaponsFactory(ILog log,
        IResourceManager resourceManager)
        : base(log, resourceManager) {}

    public Transform[] createWeapons(string weaponRight, string weaponLeft)
    {
        var weapons = new Transform[2];

        if (!string.IsNullOrEmpty(weaponRight))
            weapons[0] = loadObject(ResourceType.Weapon, weaponRight).transform;

        if (!string.IsNullOrEmpty(weaponLeft))
            weapons[1] = loadObject(ResourceType.Weapon, weaponLeft).transform;

        return weapons;
    }

    public ICoroutineResult<Transform[]> createWeaponsAsync(string weapons)
    {
        string weaponRight;
        string weaponLeft;
        WeaponsFactoryHelper.getWeaponsName(weapons, out weaponRight, out weaponLeft);

        WaitForGameObject waitWeaponRight;
        if (!string.IsNullOrEmpty(weaponRight))
            waitWeaponRight = (WaitForGameObject)loadObjectAsync(ResourceType.Weapon, weaponRight);
        else
            waitWeaponRight = new WaitForGameObject(null);

        WaitForGameObject waitWeaponLeft;
        if (!string.IsNullOrEmpty(weaponLeft))
            waitWeaponLeft = (WaitForGameObject)loadObjectAsync(ResourceType.Weapon, weaponLeft);
        else
            waitWeaponLeft = new WaitForGameObject(null);

        return new WaitForWeapons(waitWeaponRight, waitWeaponLeft);
    }

    public class WaitForWeapons : ICoroutineResult<Transform[]>
    {
        private readonly WaitForGameObject[] _results;
        private Transform[] _result;
        private bool _tried;

        public WaitForWeapons(params WaitForGameObject[] results)
        {
            _results = results;
        }

        public bool ready
        {
            get
            {
                // Ready when executeUntil finds no entry that is still not ready.
                return Utils.executeUntil(_results, result => !result.ready) == null;
            }
        }

        public Transform[] result
        {
            get
            {
                if (!this.ready)
                    return null;

                // The transform array is built on the first read after ready and cached, so later
                // reads return the same array.
                if (!_tried)
                {
                    _result = new Transform[_results.Length];

                    for (int i = 0; i < _results.Length; i++)
                        _result[i] = _results[i].result == null ? null : _results[i].result.transform;

                    _tried = true;
                }

                return _result;
            }
        }
    }
}
