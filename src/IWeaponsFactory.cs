/*
 * Builds the right and left weapons by name and returns their transforms.
 */
using UnityEngine;

public interface IWeaponsFactory
{
    Transform[] createWeapons(string weaponRight, string weaponLeft);
}
