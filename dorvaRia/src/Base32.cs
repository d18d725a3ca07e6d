using System;
using System.Linq;

namespace dorvaRia {
    class Base32 {
        const int BIT_LEN = 5;
        static readonly char[] base32;
        static readonly int[] fromBase32;
        static Base32()
        {
            
            // The 32 symbols leave out I, O, 0 and 1.
            base32 = new[] { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'L', 'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', '2', '3', '4', '5', '6', '7', '8', '9' };
            fromBase32 = new int[256];
            // Characters not in the table map to 0, so they decode like 'A'.
            for (int i = 0; i < base32.Length; i++) fromBase32[base32[i]] = i;
        }
        public string ToString(byte[] bts, int ix, int len) {
            byte[] tmp=new byte[len];
            Array.Copy(bts, ix, tmp, 0, len);
            return ToString(tmp);
            }
        public string ToString(params byte[] bts)//returns minimal string of length
        {
            // For example, 5 bytes give 40 bits, which is 8 chars, and 1 byte gives 2 chars.
            var dstLen = bts.Length * 8 / BIT_LEN + (bts.Length % BIT_LEN==0 ? 0 : 1);
            var base32Str = new char[dstLen];
            int dstIx = 0;
            int bitBuffer = 0;
            int bitsInBuffer = 0;

            //gradualy shift bitBuffer and append it's contents to base32Str
            foreach (var b in bts) {
                bitBuffer =(bitBuffer<<8) | b;
                bitsInBuffer += 8;
                while (bitsInBuffer >= BIT_LEN) {
                    bitsInBuffer -= BIT_LEN;
                    // Emits the top 5 bits and then masks them off, so at most 12 bits stay
                    // buffered.
                    base32Str[dstIx++] =base32[bitBuffer >> bitsInBuffer];
                    bitBuffer &= (1 << bitsInBuffer)-1;
                }
            }

            // if i choosed to not use as minimal as possible string
            if (bitsInBuffer > 0) {
                // Leftover bits go out unshifted as the low bits of the last symbol, and ToBytes
                // reads them back the same way.
                base32Str[dstIx++] = base32[bitBuffer];
            }
            return new string(base32Str);
        }

        public byte[] ToBytes(string str) {
            // 8 chars give 5 bytes; in a shorter last group the last char ends the last byte, so
            // 2 chars give 1 byte.
            byte[] bitBuffer = new byte[str.Length % 8 == 0 ? str.Length * BIT_LEN / 8 : (str.Length - 1) * BIT_LEN / 8 + 1];
            int dstIx = 0;
            int bitBuffer0 = 0;
            int bitsInBuffer = 0;
            int left = str.Length;

            foreach (var b in str.ToUpper().ToCharArray().Select(b=>fromBase32[b])) {

                // ToString writes a partial group's leftover bits as the low bits of the last
                // char, so that char holds just the bits the last byte still needs.
                int bits = --left == 0 && str.Length % 8 != 0 ? 8 - bitsInBuffer : BIT_LEN;
                bitBuffer0 = (bitBuffer0 << bits) + b;
                bitsInBuffer += bits;
                if (bitsInBuffer >= 8) {
                    bitsInBuffer -= 8;
                    bitBuffer[dstIx++] = (byte)(bitBuffer0 >> bitsInBuffer);
                    bitBuffer0 &= (1 << bitsInBuffer) - 1;
                    }
                }
            if (bitsInBuffer > 0) {
                bitBuffer[dstIx++] = (byte)bitBuffer0;
                }
            return bitBuffer;
            }
        public static bool Test() {
            var base32 = new Base32();
            // A fixed seed makes the test repeatable. Its 40 bytes are a multiple of 5, so no
            // partial group occurs.
            var rnd = new Random(1);
            byte[] bts=new byte[40];
            var res = true;
            for (int k = 0; k < 100;k++ )  {
                rnd.NextBytes(bts);
                var str = base32.ToString(bts);
                var bts1=base32.ToBytes(str);
                var str1 = base32.ToString(bts1);
                if (str != str1 || bts.Length != bts1.Length)  {
                    res = false;
                    continue;
                }
                for (int i = 0; i < bts.Length;i++ ) 
                    if (bts[i] != bts1[i])  {
                        res = false;
                        break;
                        }
                }
            return res;
        }
    }
}
