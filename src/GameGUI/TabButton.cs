/*
 * Tracks whether a tab is selected by adding or removing a marker in the GameObject's name. It
 * recolours the label and the button image to match.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI {
	public class TabButton : MonoBehaviour {
		private const string SelectedMarker = "_Selected";

		public Text text;

		[SerializeField]
		private Color _selected = Color.white;

		[SerializeField]
		private Color _deselected = Color.black;


		public Button button {
			get {
				return GetComponent<Button>();
			}
		}

		/// <summary>
		/// Selection is read from the name, so renaming the object changes it. Setting the same
		/// state again is skipped, which keeps the marker from being added twice.
		/// </summary>
		public bool isSelected {
			get {
				return name.Contains(SelectedMarker);
			}
			set {
				if (isSelected == value) {
					return;
				}

				setSelected(value);
			}
		}

		public bool isEnabled {
			get {
				return gameObject.activeSelf;
			}

			set {
				gameObject.SetActive(value);
			}
		}

		public void setSelected(bool toSelected) {
			if (toSelected) {
				name += SelectedMarker;
			}
			else {
				name = name.Replace(SelectedMarker, string.Empty);
			}

			if (text != null) {
				text.color = toSelected ? Color.black : _selected;
			}

			if (button.image != null) {
				button.image.color = toSelected ? _selected : _deselected;
			}
		}
	}
}
