using System;
using System.Collections.Generic;
using Game.Auxiliary;

namespace GameGUI.Windows.Sites
{
    /// <summary>
    /// The PvP building sites as the sites window shows them.
    /// </summary>
    public interface ISitesModel : IDisposable
    {
        event Action onSiteUpdated;
        IList<SiteWrapper> sites { get; }
        void init();
        void attackPvPBuilding(string buildingType, Action onDone, Action<string> onError);
        void claimReward(string buildingType, Action<RecompenseHelper> onDone, Action<string> onError);
    }

    public interface ISitesView : IGUIDialog
    {
        Action<GUIDialog> onShown { get; set; }
        Action<string> onTransportToBuilding { get; set; }
        Action<string> onAttackPvPBuilding { get; set; }
        Action<string, Action<RecompenseHelper>> onClaimReward { get; set; }
        void replace(IList<SiteWrapper> data);
    }

    /// <summary>
    /// One site's entry in the sites list.
    /// </summary>
    public interface ISiteView
    {
        void setData(object data);
    }
}
