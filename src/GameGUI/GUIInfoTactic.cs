/*
 * Fills a tactic's info panel. The name text gets the tactic name and level, and the effects text
 * gets one line for each coefficient that has a value at that level. The panel alone, or the panel
 * and the name, can be hidden.
 */
using Data.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
	/// <summary>
	/// The information of a tactic icon: its name and level and its effects at that level.
	/// </summary>
	public class GUIInfoTactic : MonoBehaviour
	{
		[SerializeField] private GameObject _info;
		[SerializeField] private Text _name;
		[SerializeField] private Text _effects;

		public void setTactic(BattleTacticExtension tactic)
		{
			if (_name != null)
				_name.text = string.Format("{0} {1}", tactic.TacticName, tactic.Level);
			// Without an effects text or tactic data, the name is still set, but the effects text
			// keeps its earlier content.
			if (_effects == null || tactic.Tactic == null)
				return;
			string effects = string.Empty;
			effects += effect("DamageCoef", tactic.Tactic.DamageCoef, tactic.Level);
			effects += effect("CritChanceCoef", tactic.Tactic.CritChanceCoef, tactic.Level);
			effects += effect("CritChanceMod", tactic.Tactic.CritChanceMod, tactic.Level);
			effects += effect("CritDamageCoef", tactic.Tactic.CritDamageCoef, tactic.Level);
			effects += effect("VampireCoef", tactic.Tactic.VampireCoef, tactic.Level);
			effects += effect("AdditionalRageCoef", tactic.Tactic.AdditionalRageCoef, tactic.Level);
			effects += effect("SelfDamagePercent", tactic.Tactic.SelfDamagePercent, tactic.Level);
			_effects.text = effects;
		}

		public void changeInfoVisible(bool isVisible)
		{
			if (_info != null)
				_info.SetActive(isVisible);
		}

		/// <summary>
		/// Hides the information and the name as well.
		/// </summary>
		public void hideAllInfo()
		{
			changeInfoVisible(false);
			if (_name != null)
				_name.gameObject.SetActive(false);
		}

		private static string effect(string name, System.Collections.Generic.List<float> values, int level)
		{
			// Levels are 1-based, so level 2 reads values[1]. A null list, or a level outside
			// 1..Count, adds nothing, so only the effects defined at that level are listed.
			return values != null && level >= 1 && level <= values.Count ? string.Format("{0}: {1}\n", name, values[level - 1]) : string.Empty;
		}
	}
}
