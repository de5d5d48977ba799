/*
 * One labelled value row of the profile. The title is localized from the stat name under
 * "dialog/profile/stats". update returns the row so calls can be chained, as in addStat(panel,
 * name).update(3, 10), which shows "3/10".
 */
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Profile
{
	/// <summary>
	/// One profile statistic: a localized title and its value, or "value/total".
	/// </summary>
	public class Stat : MonoBehaviour
	{
		private const string LocPathBase = "dialog/profile/stats";

		[SerializeField] private Text _title;
		[SerializeField] private Text _value;

		public string statName
		{
			set { _title.text = TheGame.ioc.getClass<ILocalization>().localizedOrKey(LocPathBase, value); }
		}

		public Stat update(object value)
		{
			// A null value throws here. The two-argument form goes through string.Format, which
			// prints null as empty.
			_value.text = value.ToString();
			return this;
		}

		public Stat update(object value, object total)
		{
			_value.text = string.Format("{0}/{1}", value, total);
			return this;
		}
	}
}
