/*
 * Holds ITicktackable items and calls tickTack on each, in registration order, whenever tickTack
 * runs; an item registered twice ticks twice.
 */
using System.Collections.Generic;


namespace Core
{
	public class TickTackManager : ITickTackManager {
		private List<ITicktackable> items = new List<ITicktackable>();

		public TickTackManager()
		{
     
		}
	
		public void register(ITicktackable ticktackable) {
			items.Add(ticktackable);
		}
		
		public void unregister(ITicktackable ticktackable) {
			items.Remove(ticktackable);
		}

		public void tickTack() {
			for( int i=0; i < items.Count; i++ ) {
				items[i].tickTack();
			}
		}
	}

}
