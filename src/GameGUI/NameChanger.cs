using UnityEngine;

namespace GameGUI
{
	/// <summary>
	/// Keeps an object's name as a base and a suffix, so the name can tell, for example,
	/// "Upgrade_Affordable" from "Upgrade_NotAffordable".
	/// </summary>
	public class NameChanger
	{
		private readonly Component _target;
		private string _base;
		private string _suffix;

		public NameChanger(Component target)
		{
			_target = target;
			_base = target.gameObject.name;
		}

		public void changeBase(string name)
		{
			_base = name;
			apply();
		}

		public void appendAffordable(bool affordable)
		{
			_suffix = affordable ? "Affordable" : "NotAffordable";
			apply();
		}

		private void apply()
		{
			_target.gameObject.name = string.IsNullOrEmpty(_suffix) ? _base : _base + "_" + _suffix;
		}
	}
}
