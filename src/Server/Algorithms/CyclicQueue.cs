/*
 * Fixed-capacity ring buffer of references that drops its oldest item when full. _index is the
 * next slot to write and _lastIndex is the oldest item; the two are equal only when the queue is
 * empty.
 */
using System;

namespace Server.Algorithms {
	public class CyclicQueue<T> where T : class {
		private T[] _data;
		private int _index;
		private int _lastIndex;

		public CyclicQueue(int maxSize) {
			if (maxSize < 1) {
				throw new ArgumentException();
			}
			// One spare slot keeps "full" distinguishable from "empty": maxSize 3 gives 4 slots,
			// holding at most 3 items.
			_data = new T[maxSize + 1];
		}

		public bool empty {
			get { return _index == _lastIndex; }
		}

		public int size {
			get { return getSize(); }
		}

		public virtual void clean() {
			_data = new T[_data.Length];
			_index = 0;
			_lastIndex = 0;
		}

		public virtual void enqueue(T item) {
			_data[_index] = item;
			_index = increment(_index);
			// The write pointer caught up with the oldest item, so that item is dropped. With
			// maxSize 2, enqueueing A, B and C leaves B and C.
			if (_index == _lastIndex) {
				_data[_lastIndex] = null;
				_lastIndex = increment(_lastIndex);
			}
		}

		public virtual T dequeue() {
			if (empty) {
				return null;
			}
			T result = _data[_lastIndex];
			_data[_lastIndex] = null;
			_lastIndex = increment(_lastIndex);
			return result;
		}

		private int increment(int index) {
			index++;
			if (index == _data.Length) {
				index = 0;
			}
			return index;
		}

		private int getSize() {
			int result;
			if (empty) {
				result = 0;
			} else if (_lastIndex < _index) {
				result = _index - _lastIndex;
			} else {
				// Wrapped case: with 4 slots, _lastIndex 3 and _index 1, the size is 4 - 3 + 1 =
				// 2.
				result = _data.Length - _lastIndex + _index;
			}
			return result;
		}
	}
}
