using System;
using System.Linq;

namespace dorvaRia
{
    /// <summary>
    /// One block-encryption method (an Encryption2) in the form CDevice.doEncrypt and doDecrypt use:
    /// encBuf and decBuf substitute bytes, cmdSwaps place each byte's bits in its 64-bit group. No
    /// method tables ship with the code, so Encryptions is empty and blocks go out unencrypted.
    /// </summary>
    public class Encryption : Encryption2
    {
        public static readonly Encryption[] Encryptions = new Encryption[0];

        /// <summary>
        /// Indexed by the raw encryption byte of a block, ID | 0x80.
        /// </summary>
        public static readonly Encryption[] EncryptIDRaw = new Encryption[256];

        static Encryption()
        {
            foreach (var e in Encryptions) EncryptIDRaw[e.EncryptionID] = e;
        }

        /// <summary>
        /// cmdSwaps[0] for whole 8-byte groups, which go through swap; cmdSwaps[n] for an n-byte
        /// tail, whose bytes keep their place, as in Encryption2.
        /// </summary>
        public readonly cmdSwap[][] cmdSwaps = new cmdSwap[8][];

        public Encryption(int ix, byte[] enc, byte[] dec, byte[] meth, Func<ulong, ulong> swap) : base(ix, enc, dec, meth, swap)
        {
            for (int n = 0; n < cmdSwaps.Length; n++)
                cmdSwaps[n] = Enumerable.Range(0, n == 0 ? 8 : n).Select(i => new cmdSwap(i, n == 0 ? swap : u => u)).ToArray();
        }

        public uint ID { get { return (uint)ix + 1; } }

        public byte EncryptionID { get { return (byte)(ID | 0x80); } }

        public byte[] encBuf { get { return enc; } }

        public byte[] decBuf { get { return dec; } }

        public byte[] GetMethod() { return meth; }

        public class cmdSwap
        {
            private readonly int pos;
            private readonly Func<ulong, ulong> swap;

            public cmdSwap(int pos, Func<ulong, ulong> swap)
            {
                this.pos = pos;
                this.swap = swap;
            }

            /// <summary>
            /// The bits of b, at byte pos of the group, where the method places them.
            /// </summary>
            public ulong Calc(byte b) { return swap((ulong)b << (pos * 8)); }
        }
    }
}
