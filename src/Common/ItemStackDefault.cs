/*
 * Keeps a stack of visual items where push, replace, set and back change the top item. Each of
 * them calls showVisualItem on the item that ends on top, then passes the old and new tops to
 * segueFromTo. CommonSegue casts both items to its type parameter on construction. Its jump does
 * nothing, and its segue only runs the callback. DefaultSegueFactory builds one of these for any
 * pair, so back can produce transitions for the items it pops in between.
 */
using System;
using System.Collections.Generic;

namespace Common
{
	public class CommonSegue<ItemType>: IVisualItemSegue
	{
		protected readonly ItemType _first;
		protected readonly ItemType _second;
		protected readonly bool _reverse;

		public CommonSegue(IVisualItem first, IVisualItem second, bool reverse = false)
		{
			// The casts throw InvalidCastException when an item is not an ItemType.
			_first = (ItemType)first;
			_second = (ItemType)second;
			_reverse = reverse;
		}

		public virtual void jump()
		{
		}

		/// <summary>
		/// onDone runs at once, before this returns, and a null callback is allowed.
		/// </summary>
		public virtual void segue(Action onDone)
		{
			if (onDone != null)
				onDone();
		}
	}

    public class DefaultSegueFactory: IVisualItemSegueFactory
    {
        public IVisualItemSegue createSegue(IVisualItem first, IVisualItem second, bool reverse = false)
        {
            return new CommonSegue<IVisualItem>(first, second, reverse);
        }
    }

	public partial class VisualItemStack<T> where T: class, IVisualItem
	{
        private readonly Stack<T> _stack = new Stack<T>();
	    private readonly IVisualItemSegueFactory _segueFactory;

	    public VisualItemStack(IVisualItemSegueFactory segueFactory)
	    {
	        _segueFactory = segueFactory;
	    }

		public T current
		{
			get
			{
				if (_stack.Count == 0)
					return null;
				else return _stack.Peek();
			}
		}

		public int count
		{
			get
			{
				return _stack.Count;
			}
		}

		public void push(T item)
		{
			pushOrReplace(item, true);
		}

		public void replace(T item)
		{
			pushOrReplace(item, false);
		}

		/// <summary>
		/// Trace with [A,B,C,D] (D on top) and times 3: the loop pops D and then C, jumping each
		/// back to the next item down. It stops when i reaches 2 or only two items remain. The last
		/// step pops B and returns to A. Since the loop needs more than two items, at least one
		/// item is always left. With fewer than two items nothing changes.
		/// </summary>
		public void back(int times)
		{
			if (_stack.Count < 2) return;

			// first pop times - 1 windows
			// second wind.showAnimated(reverse = true), until the end
			for (int i = 0; i < times - 1 && _stack.Count > 2; ++i)
			{
				// pop
				var cur = _stack.Pop();
			    var next = _stack.Peek();

                // Items skipped in between get a reverse segue that is only jumped, not played
                // through segue.
                var segue = _segueFactory.createSegue(cur, next, true);
                segue.jump();
            }

			var from = _stack.Pop();
			var to = _stack.Peek();
            to.showVisualItem();            

	        segueFromTo(from, to, reverse: true);			
		}

		/// <summary>
		/// Only the old top is passed as the segue source; everything below it is cleared without
		/// any segue. On an empty stack the source is null.
		/// </summary>
		public void set(T item)
		{
			T prevelement = null;
			if (_stack.Count > 0)
				prevelement = _stack.Pop();

			_stack.Clear();
			_stack.Push(item);
			item.showVisualItem();

            segueFromTo(prevelement, item);
        }

		/// <summary>
		/// Push leaves the old top under the new item, while replace removes it; in both cases it
		/// becomes the segue source, or null on an empty stack.
		/// </summary>
		private void pushOrReplace(T item, bool shouldPush)
		{
			T oldElement = null;
			if (_stack.Count > 0)
			{
				if (shouldPush)
					oldElement = _stack.Peek();
				else
					oldElement = _stack.Pop();
			}

            _stack.Push(item);
			item.showVisualItem();

		    segueFromTo(oldElement, item);
		}
	}
}
