/*
 * A dialog showing a clan war's win or loss. setData paints the clan flag on the win or loss
 * image, greys the ribbon on loss, fills the battle panel and player counts, sets the localized
 * title, shows the rating and point rewards with a sign, and triggers the result animation one
 * frame later. The stats button raises onShowStat, and the continue button closes the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using Data.GameObjects.Clan;
using Game.Auxiliary;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows {
    public class ClanWarEndWindow : GUIDialog
    {
        public event System.Action onShowStat; 
        [SerializeField] private ShipBattlePanel _battlePanel;
        [SerializeField] private Text _resultText;
        [SerializeField] private RewardPanel _resultRewardPanel;
        [SerializeField] private Button _showStatButton;
        [SerializeField] private Button _continueButton;

        [SerializeField] private Image _winImage;
        [SerializeField] private Image _looseImage;
        [SerializeField] private Image _ribbonImage;

        [SerializeField] private Image _clanEmblem;
        [SerializeField] private Material _desaturateMaterial;
        [SerializeField] private Animator _animator;
        
        private LazyInjection<Data.ILocalization> _localization = new LazyInjection<Data.ILocalization>();
        private LazyInjection<IClanHelper> _clanHelper = new LazyInjection<IClanHelper>();

        protected override void Start()
        {
            base.Start();
            _showStatButton.onClick.AddListener(() =>
            {
                if (onShowStat != null)
                    onShowStat();
            });
            _continueButton.onClick.AddListener(() => close());
        }

        public void setData(bool isPlayerAttacker, GOClanInfo friendClan, GOClanInfo foeClan, bool result, RecompenseHelper resultReward, int friendsPlayersCount, int foePlayersCount)
        {
            // Only the image matching the result gets the friend clan's flag colours and emblem.
            changeFlag(result ? _winImage : _looseImage, friendClan.avatar);
            if (!result)
            {
                _ribbonImage.material = _desaturateMaterial;
            }
            _battlePanel.updateData(isPlayerAttacker, friendClan, foeClan, -1);
            _battlePanel.updatePlayersCount(friendsPlayersCount, foePlayersCount);
            // Uses the key "dialog/battle_end/title/victory" or "dialog/battle_end/title/defeat",
            // and shows the key itself when it has no translation.
            _resultText.text = _localization.instance.localizedOrKey($"dialog/battle_end/title/{(result ? "victory" : "defeat")}");

            // Limits the reward panel to these two reward types.
            _resultRewardPanel.showedTypes = new List<Recompense> {Recompense.clan_rating, Recompense.clan_points};
            _resultRewardPanel.setRewards(resultReward, item =>
            {
                // Text that is not a number parses as 0 and is shown as "0" with no sign.
                int.TryParse(item.text, out var reward);
                // Example: "150" becomes "+150" on a win and "-150" on a loss; zero or negative
                // values get no added sign.
                item.text = $"{(reward > 0 ? (result ? "+" : "-") : string.Empty)}{reward}";
            });
            
            // StartCoroutine needs this GameObject to be active, which is why the presenter calls
            // show() before setData.
            StartCoroutine(showResultAnimation(result ? "IsWin" : "IsLoose"));
        }

        private IEnumerator showResultAnimation(string result)
        {
            yield return null;
            // Trigger names are "IsWin" or "IsLoose", set on the frame after setData.
            _animator.SetTrigger(result);
        }

        /// <summary>
        /// The avatar must have at least four ';'-separated parts: part 1 is the encounter colour,
        /// part 2 the emblem sprite, and part 3 the shield and emblem colour.
        /// </summary>
        private void changeFlag(Image flagBack, string avatar)
        {
            var emblemInfo = avatar.Split(';');
            flagBack.material.SetColor(ShaderCachedProperties._EncounterColor, _clanHelper.instance.getColor(emblemInfo[1]));
            flagBack.material.SetColor(ShaderCachedProperties._ShieldColor, _clanHelper.instance.getColor(emblemInfo[3]));
            _clanEmblem.sprite = _clanHelper.instance.getEmblemSprite(emblemInfo[2]);
            _clanEmblem.color = _clanHelper.instance.getColor(emblemInfo[3]);
        }
    }
}
