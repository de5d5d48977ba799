using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows
{
	/// <summary>
	/// One day of the weekly strip: its short name, tinted by the day's faction, and whether it
	/// has passed or is today.
	/// </summary>
	public class WeeklyDay : MonoBehaviour
	{
		[SerializeField] private Text _title;
		[SerializeField] private GameObject _completed;
		[SerializeField] private GameObject _current;

		public bool current { set { _current.SetActive(value); } }

		public void init(string title, Color color, bool completed)
		{
			_title.text = title;
			_title.color = color;
			_completed.SetActive(completed);
		}
	}
}
