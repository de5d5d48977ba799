/*
 * One row in the clan war member list: it shows a player's profile, position, points and war
 * state, and uses enemy colours for players of the other clan. setData fills the profile, and
 * setWarData fills the war numbers.
 */
using Common;
using Data;
using Data.GameObjects;
using Data.GameObjects.Clan;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
    public class ClanWarMemberItem : ClanPersonElement<GOUserInfo>
    {
        [SerializeField] private Text _position;
        [SerializeField] private Text _points;
        [SerializeField] private Text _state;

        public void setData(string userId, GOUserInfo data, bool isOurClan)
        {
            id = userId;
            // Goes through ClanPersonElement.SetData, so isMyClan, not the isOurClan argument,
            // decides whether click listeners are removed.
            SetData(data);
            setCustomback();

            if (!isOurClan)
            {
                backImg.color = GUIConstant.OtherEnemyClanColor;
                setCustomProfileBorder(GUIConstant.ColorWarningAdditional);
            }
            setUserInfo(userId, data);
        }
        
        public void setWarData(int position, int points, string state, string pointsLoc)
        {
            _position.text = PositionFormatter.FormatPosition(position);
            // Example: points 120 gives "120 " followed by the localized text for pointsLoc, or
            // the key itself.
            _points.text = $"{points} {TheGame.ioc.getClass<Data.ILocalization>().localizedOrKey(pointsLoc)}";
            _state.text = TheGame.ioc.getClass<Data.ILocalization>().localizedOrKey($"clans/clan_war/statistics/status/{state}");
            // Only "destroyed" gets the warning colour; other states leave the colour as it
            // already is.
            if (state == "destroyed")
            {
                _state.color = GUIConstant.ColorWarningAdditional;
            }
        }
    }
}
