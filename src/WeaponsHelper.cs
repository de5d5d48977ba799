using UnityEngine;
using System;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class WeaponsHelper : MonoBehaviour
{
	[Serializable]
	public class WeaponsHelperSettings
	{
		public string weaponType;
		public string weapons;
		public string soundId;
	}

	public WeaponsHelperSettings[] weapons = new WeaponsHelperSettings[0];
	public string defaultWeapons = string.Empty;
}
