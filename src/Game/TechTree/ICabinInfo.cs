/*
 * Contract for a tech tree cabin view that shows a buff's name, info and visibility and reports
 * clicks.
 */
namespace Game.TechTree
{
    public interface ICabinInfo
    {
        event System.Action<string> onCabinClick;

        void setCabinName(string buffId);
        void addAdditionalGO(string outlineName, string deckName);
        void setBuffInfo(TechTreeBuffWrapper techTreeBuff, long updateTime);
        void changeCabinVisible(bool isShow);
    }
}
