/*
 * Donor row that binds the base person data, the user info and a custom background, then shows the
 * donor's hero count and the hero portrait.
 */
using Data.GameObjects.Clan;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
    public class DonatorsElement : ClanPersonElement<GODonatorsInfo>
    {
        #region FIELDS

        [SerializeField] private Text count;
        [SerializeField] private Image heroPortrait;

        #endregion

        public override void SetData(GODonatorsInfo data)
        {
            base.SetData(data);

            setUserInfo(data.user);
            setCustomback();

            count.text = data.heroCount.ToString();
            heroPortrait.sprite = data.heroAvatar;
        }
    }
}
