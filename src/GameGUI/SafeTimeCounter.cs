/*
 * Tells whether more than 500 ms have passed since start(). Before start() is called, isSafe is
 * false and millisecondsTillSafe is null.
 */
using System;

namespace GameGUI
{
	public class SafeTimeCounter
	{
		public const int SAFE_TIME = 500; //0.5 sec

		DateTime? _start;
		bool _isSafe;

		public SafeTimeCounter()
		{
			
		}

		public void start()
		{
			_start = DateTime.Now;
		}

		public bool isSafe
		{
			get
			{
				// Once the result becomes true it stays true, even if start() is called again.
				if (_start != null && !_isSafe)
				{
					_isSafe = (DateTime.Now - _start.Value).TotalMilliseconds > SAFE_TIME;
				}

				return _isSafe;
			}
		}

		public int? millisecondsTillSafe
		{
			get { 
				if (_start == null)
				{
					return null;
				}

				// Example: started 200 ms ago gives 300; started 700 ms ago gives 0.
				var mills = (int)(SAFE_TIME - (DateTime.Now - _start.Value).TotalMilliseconds);
				return (mills > 0 ? mills : 0);
			}
		}
	}
}
