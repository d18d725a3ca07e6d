/*
 * A fixed-size ring buffer whose enumeration yields Count items starting at pos and wrapping
 * around the array.
 */
using System.Collections;
using System.Collections.Generic;

namespace dorvaRia {
	/// <summary>
	/// Fixed size ring buffer enumerated from the oldest item
	/// </summary>
	public class RollingArray<T> : IEnumerable<T> {
		private T[] arr;
		private int pos;
		public int Count { get; private set; }
		public int MaxSize {
			get { return arr.Length; }
		}

		public RollingArray(int maxSize) {
			arr = new T[maxSize];
		}

		public IEnumerator<T> GetEnumerator() {
			// Reads the array and start position once: with length 4, pos 3 and Count 3, it yields
			// indices 3, 0, 1.
			var items = arr;
			var start = pos;
			for (int i = 0; i < Count; i++)
				yield return items[(start + i) % items.Length];
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
