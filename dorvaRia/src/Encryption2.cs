using System;

namespace dorvaRia
{
    public class Encryption2
    {
        private const int CHKSUM_IX = 15;
        private const int CENCRYPTION_IX = 4;

        public readonly int ix;
        public readonly Func<ulong, ulong> swap;
        public readonly byte[] enc;
        public readonly byte[] dec;
        public readonly byte[] meth;

        public Encryption2(int ix, byte[] enc, byte[] dec, byte[] meth, Func<ulong, ulong> swap)
        {
            this.ix = ix;
            this.enc = enc;
            this.dec = dec;
            this.meth = meth;
            this.swap = swap;
        }

        public int Decrypt(byte[] bts_raw, int len)
        {
            int ix = CHKSUM_IX;
            for (int lim8 = len - (len - ix) % 8; ix < lim8; ix += 8)
            {
                var u = (ulong)(uint)(this.dec[bts_raw[ix]] | (this.dec[bts_raw[ix + 1]] << 8) | (this.dec[bts_raw[ix + 2]] << 16) | (this.dec[bts_raw[ix + 3]] << 24))
                    | ((ulong)(uint)(this.dec[bts_raw[ix + 4]] | (this.dec[bts_raw[ix + 5]] << 8) | (this.dec[bts_raw[ix + 6]] << 16) | (this.dec[bts_raw[ix + 7]] << 24)) << 32);

                u = this.swap(u);

                bts_raw[ix] = (byte)((u >> 0) & 0xFF);
                bts_raw[ix + 1] = (byte)((u >> 8) & 0xFF);
                bts_raw[ix + 2] = (byte)((u >> 16) & 0xFF);
                bts_raw[ix + 3] = (byte)((u >> 24) & 0xFF);
                bts_raw[ix + 4] = (byte)((u >> 32) & 0xFF);
                bts_raw[ix + 5] = (byte)((u >> 40) & 0xFF);
                bts_raw[ix + 6] = (byte)((u >> 48) & 0xFF);
                bts_raw[ix + 7] = (byte)((u >> 56) & 0xFF);
            }

            while (ix < len)
            {
                bts_raw[ix] = (byte)(this.dec[bts_raw[ix]]);
                ix++;
            }

            return len;
        }

        public int Encrypt(byte[] bts_raw, int len)
        {
            bts_raw[CENCRYPTION_IX] = (byte)((this.ix + 1) | 0x80);

            int ix = CHKSUM_IX;
            for (int lim8 = len - (len - ix) % 8; ix < lim8; ix += 8)
            {
                var u = (ulong)(uint)(bts_raw[ix] | (bts_raw[ix + 1] << 8) | (bts_raw[ix + 2] << 16) | (bts_raw[ix + 3] << 24))
                    | ((ulong)(uint)(bts_raw[ix + 4] | (bts_raw[ix + 5] << 8) | (bts_raw[ix + 6] << 16) | (bts_raw[ix + 7] << 24)) << 32);

                u = this.swap(u);

                bts_raw[ix] = (byte)(this.enc[(int)((u >> 0) & 0xFF)]);
                bts_raw[ix + 1] = (byte)(this.enc[(int)((u >> 8) & 0xFF)]);
                bts_raw[ix + 2] = (byte)(this.enc[(int)((u >> 16) & 0xFF)]);
                bts_raw[ix + 3] = (byte)(this.enc[(int)((u >> 24) & 0xFF)]);
                bts_raw[ix + 4] = (byte)(this.enc[(int)((u >> 32) & 0xFF)]);
                bts_raw[ix + 5] = (byte)(this.enc[(int)((u >> 40) & 0xFF)]);
                bts_raw[ix + 6] = (byte)(this.enc[(int)((u >> 48) & 0xFF)]);
                bts_raw[ix + 7] = (byte)(this.enc[(int)((u >> 56) & 0xFF)]);
            }

            while (ix < len)
            {
                bts_raw[ix] = (byte)(this.enc[bts_raw[ix]]);
                ix++;
            }

            return len;
        }
    }
}
