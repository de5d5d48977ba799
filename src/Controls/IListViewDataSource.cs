/*
 * Contract for a list view's item source: a count, indexed item access, an update call, and events
 * that announce updates and extra-space requests.
 */
namespace Controls
{
    public interface IListViewDataSource<ItemType>
    {
        event System.Action OnUpdate;
        event System.Action OnDataUpdate;
        event System.Action<int, ExtraType> OnShowExtraSpace;
        int Count { get; }

        ItemType GetItem(int index);

        void Update();
    }
}
