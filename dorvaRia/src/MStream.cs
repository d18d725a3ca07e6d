/*
 * A growable byte buffer: writes append at len and enlarge buf on demand, and ToArray or ToChar
 * copy out the first len bytes.
 */
using System;

namespace dorvaRia {
	/// <summary>
	/// Class to emulate an OutputStream working with byte arrays
	/// with dynamic memory alocation
	/// </summary>
	public class MStream {
		public MStream(int bufLen) {
			buf= new byte [bufLen];
		}
		public int len;
		public byte[]  buf;
		/// <summary>
		/// Keeps the allocated buffer for reuse.
		/// </summary>
		public MStream Reset() {
			len = 0;
			return this;
			}
		public void WriteByte(byte b) {
			chkLen(1);
			buf[len++]=b;
			}
		public void Write(byte[] data, int offset, int length) {
			chkLen(length);
			Array.Copy(data, offset, buf, len, length); 
			len+=length;
		}

		public char[] ToChar() {
			var res = new char[len];
			for (int i = 0; i < res.Length; i++)
				res[i] = (char)buf[i];
			return res;
		}

		public byte[] ToArray() {
			var res = new byte[len];
			Array.Copy(buf, 0, res, 0, len);
			return res;
		}
		private void chkLen(int add) {
			if (add<=buf.Length-len) return;
			// Grows to the larger of 1.5 times the current size or the exact size needed: a buffer
			// of 10 with len 8 and add 5 becomes 15.
			byte[] b = new byte[Math.Max(buf.Length * 3 / 2, len + add)];
			Array.Copy(buf, 0, b, 0, len);
			buf=b;
			}
	}
}
