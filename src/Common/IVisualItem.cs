using System;

namespace Common
{
    /// <summary>
    /// An item of a VisualItemStack (a screen or window) that can be shown.
    /// </summary>
    public interface IVisualItem
    {
        void showVisualItem();
    }

    /// <summary>
    /// The transition from one item to the next: segue plays it and calls onDone at its end,
    /// jump puts it at its end at once.
    /// </summary>
    public interface IVisualItemSegue
    {
        void jump();
        void segue(Action onDone);
    }

    public interface IVisualItemSegueFactory
    {
        IVisualItemSegue createSegue(IVisualItem first, IVisualItem second, bool reverse = false);
    }
}
