/*
 * Dialog that holds a DonatorView and passes the donors list straight to it, which also toggles
 * the view's empty placeholder.
 */
using System.Collections.Generic;
using Data.GameObjects.Clan;
using UnityEngine;

namespace GameGUI.Windows.Chat
{
    public class DonatorsWindow : GUIDialog
    {
        #region FIELDS

        [SerializeField] private DonatorView _donatorView;

        #endregion

        #region METHODS

        public void setDonatorsDataSource(List<GODonatorsInfo> requestDataSource)
        {
            _donatorView.setDataSource(requestDataSource);
        }

        #endregion
    }
}
