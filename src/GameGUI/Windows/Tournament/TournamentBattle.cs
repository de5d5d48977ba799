/*
 * Renders one row of a tournament battle log. It shows an attack or defend icon, coloring by win
 * or loss, profile widgets for the player and the opponent, and an uppercased localized result.
 * Both profile widgets are created on the first update call and reused after that.
 */
using Data.GameObjects.Tournament;
using Game;
using Game.Auxiliary;
using Game.Requirements;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Tournament
{
	public class TournamentBattle : MonoBehaviour
	{
		#region MonoBehaviours

		[SerializeField]
		private Image _backgroundLeft;

		[SerializeField]
		private Image _backgroundRight;

		[SerializeField]
		private Image _battleTypeImage;

		[SerializeField]
		private TextMeshProUGUI _battleResultText;

		[SerializeField]
		private Sprite _attackSprite;

		[SerializeField]
		private Sprite _defendSprite;
		#endregion

		#region NonMonoBehaviours
		private ProfileView _profileLeft;
		private ProfileView _profileRight;
		#endregion

		#region Functions

		public void update(TournamentBattleInfo data, UserWrapper self, UserWrapper other)
		{
			gameObject.SetActive(true);

			_battleTypeImage.sprite = data.type == TournamentBattleInfo.Type.attack ? _attackSprite : _defendSprite;
			// Defend rows rotate the parent container 180 degrees about z, which swaps the two
			// sides visually.
			this._backgroundLeft.transform.parent.localEulerAngles = data.type == TournamentBattleInfo.Type.attack ? Vector3.zero : new Vector3(0f, 0f, 180f);

			updateColors(data.result);
			updateProfiles(self, other);

			// Translates the key "win" or "lose" into the text, which is then uppercased.
			GetComponent<GUILocalized>().translate(data.result ? "win" : "lose", _battleResultText);
			_battleResultText.text = _battleResultText.text.ToUpper();
		}

		private void updateColors(bool result)
		{
			var elements = new Graphic[] { _battleResultText, _battleTypeImage };
			// A loss colors the text and icon with the Hard difficulty color. The two backgrounds
			// swap the action and info colors by result.
			var color = result ? Color.white : GUIConstant.DifficultyColors[(int)Game.Battle.BattleDifficulty.Hard];
			foreach (var element in elements)
				element.color = color;

			this._backgroundLeft.color = result ? GUIConstant.ColorAction : GUIConstant.ColorInfo;
			this._backgroundRight.color = result ? GUIConstant.ColorInfo : GUIConstant.ColorAction;
		}

		private void updateProfiles(UserWrapper self, UserWrapper other)
		{
			// Both widgets are created together, so checking the left one is enough.
			if (_profileLeft == null) loadProfileWidgets();
			this._profileLeft.update(self.userId);
			this._profileLeft.updateСustomBorder();

			// A null other, meaning the opponent was not found among the users, hides the right
			// profile.
			this._profileRight.gameObject.SetActive(other != null);
			if (other != null)
			{
				this._profileRight.update(other.userId);
				this._profileRight.updateСustomBorder();
			}
		}

		private void loadProfileWidgets()
		{
			_profileLeft = ProfileView.load(transform);
			// Index 1 places the left profile after the first child; the right profile goes last.
			_profileLeft.transform.SetSiblingIndex(1);
			_profileLeft.init(100f);

			_profileRight = ProfileView.load(transform);
			_profileRight.transform.SetAsLastSibling();
			_profileRight.init(100f);
		}
		#endregion
	}

}
