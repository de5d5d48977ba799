/*
 * Shows a clan's activity panel: rating, creation date, region flag with its localized name, a
 * chart logo, an activity chart and a button for the clan log. setExtraClanData fills the texts
 * and images, while showChart and unFocus show and hide the chart. The log button, wired in Awake,
 * raises onShowClanLog.
 */
using System;
using System.Collections.Generic;
using Data;
using Data.GameObjects.Clan;
using Game;
using GameGUI.Windows.Profile;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
    public class ClanActivityView : MonoBehaviour
    {
        #region FIELDS

        private const string LogTag    = "ClanLobbyWindow";
        private const string FlagLocPath = "dialog/clan_profile/country/";

        [SerializeField] private TextMeshProUGUI _rating;
        [SerializeField] private TextMeshProUGUI _createDate;
        [SerializeField] private Image _flag;
        [SerializeField] private TextMeshProUGUI _flagDesc;
        [SerializeField] private GameObject _diagram;
        [SerializeField] private Profile.ProfileChart _chart;
        
        [SerializeField] private Image _chartLogoBack;
        [SerializeField] private ClanIconItem _chartLogo;

        [SerializeField] private Button _clanLogBtn;

        private string            _clanId;
        private string            _playerId;
        private string            _ratingFormat;
        private string            _createDateFormat;
        
        private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
        private readonly LazyInjection<IClanHelper> _clanHelper = new LazyInjection<IClanHelper>();
        
        #endregion

        #region EVENTS

        public event Action onShowClanLog;

        #endregion

        #region PROPERTIES

        public bool logActive
        {
            set
            {
                // Hides or shows the button's parent object, not the button itself, so anything
                // grouped under that parent goes with it.
                _clanLogBtn.transform.parent.gameObject.SetActive(value);
            }
        }

        #endregion

        #region BEHAVIOUR

        public void Awake()
        {
            _clanLogBtn.onClick.AddListener(() =>
            {
                onShowClanLog?.Invoke();
            });
        }

        #endregion
    
        #region METHODS
    
        public void setExtraClanData(GOInnerClanInfo clanData)
        {
            _chartLogo.updateAvatar(clanData.avatar);
            // The backdrop copies the colour the logo reports after updateAvatar, so updateAvatar
            // must run first.
            _chartLogoBack.color = _chartLogo.backColor;
            _flag.sprite = _clanHelper.instance.getFlagSprite(clanData.region);
            // The region is appended to the key path to form the key for the country name.
            _flagDesc.text = _localization.instance.localizedOrKey(FlagLocPath + clanData.region);
            
            // Rating and date labels use their own text as the format string; it is kept from
            // the first call so later calls format from the original text.
            if (_ratingFormat == null) _ratingFormat = _rating.text;
            if (_createDateFormat == null) _createDateFormat = _createDate.text;
            _rating.text = string.Format(_ratingFormat, clanData.score);
            // DateTime.Parse uses the current culture and throws on a null or unparsable
            // created_at; the result is shown as day.month.year with two-digit day and month.
            _createDate.text = string.Format(_createDateFormat, DateTime.Parse(clanData.created_at).ToString("dd.MM.yyyy"));
        }

        public void showChart(List<Chart> parts)
        {
            // The diagram and the chart object are both enabled before show and animateAppear run
            // on the chart.
            _diagram.SetActive(true);
            _chart.gameObject.SetActive(true);
            _chart.show(parts);
            _chart.animateAppear();
        }

        public void unFocus()
        {
            // Hides both objects that showChart enabled.
            _diagram.SetActive(false);
            _chart.gameObject.SetActive(false);
        }

        #endregion
    }
}
