using System;

namespace dorvaRia {
	public class BitArray16 {
        /// <summary>
        /// 16 bits bit Mask
        /// </summary>
		public UInt16 Mask;
		/// <summary>
		/// indexer to set bit value
		/// </summary>
		/// <param name="ix">bit ix [0..15]</param>
		/// <returns></returns>
		public bool this[int ix] {
			// An index above 15 reads false, because Mask holds only 16 bits.
			get { return (Mask & (1<<ix)) != 0; }
			set {
				if (value) Mask |= (UInt16)( 1 << ix);
				else Mask &= (UInt16)~(1 << ix);
                // OnChanged fires on every set, even when the bit already had that value.
                OnChanged(this);
			}
		}
        /// <summary>
        /// Toggle bit
        /// </summary>
        /// <param name="ix">bit ix [0..15]</param>
        /// <returns>new value</returns>
        public bool Toggle(int ix) {
            return ToggleS(ix) != 0;
        }
        /// <summary>
        /// Toggle bit
        /// </summary>
        /// <param name="ix">bit ix [0..15]</param>
        /// <returns>new value</returns>
        public UInt16 ToggleS(int ix) {
            Mask ^= (UInt16)(1 << ix);
            OnChanged(this);
            // Returns the bit after the toggle, as 0 or 1.
            return (UInt16)((Mask >> ix) & 1);
        }
        /// <summary>
        /// Make binary string
        /// </summary>
        /// <returns>A binary string</returns>
        public override string ToString() {
            return Utils.GetBitStr(Mask);
        }
        static UInt16[] wrk = new UInt16[16];
        /// <summary>
        /// Convert mask to bit set
        /// </summary>
        /// <param name="mask"></param>
        /// <returns></returns>
        public static UInt16[] GetBitSet(UInt16 mask) {
            // Returns the indexes of the set bits in ascending order, e.g. mask 0x0005 gives {0,
            // 2}. The loop stops as soon as no set bits remain.
            int k = 0;
            UInt16 i;
            for (i = 0; (i < wrk.Length) & (mask>0); i++,mask>>=1) 
                if ((mask & 0x01)==1) wrk[k++] = i;
            var res = new UInt16[k];
            Array.Copy(wrk, 0, res, 0, k);
            return res;
        }
        /// <summary>
        /// A no-op default lets the indexer and ToggleS call it without a null check.
        /// </summary>
        public System.Action<BitArray16> OnChanged = a => { };
	}
}
