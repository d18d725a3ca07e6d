/*
 * A fixed 14-unit protocol block whose command always carries the Short flag; FromByteData checks
 * the length and protocol bytes before rebuilding the block from its header.
 */
using System;

namespace dorvaRia.Protocol
{
    public class ShortBlock : AbstractBlock
    {
        private const ushort LENGTH = 14;

        public ShortBlock(BlockCmd blockCmd, byte encryption, UInt32 destID, UInt32 srcID)
            : base(blockCmd|Protocol.BlockCmd.Short, encryption, destID, srcID)
        {
        }


        #region implemented abstract members of AbstractBlock

        public override byte[] GetByteArray()
        {
            return getByteArray(LENGTH);
        }

        #endregion

        public static ShortBlock FromByteData(byte[] data)
        {
            // Little-endian length in bits 2 to 12 of the first two bytes: 0x38, 0x00 gives 56 &
            // 0x1FFC = 56, and 56 >> 2 = 14.
            int length =((data[0] | (data[1] << 8)) & 0x1FFC) >> 2;
            if (length != LENGTH)
            {
                throw new Exception("Packet has wrong length! expected " + LENGTH + ", got " + length);
            }
            if (data[2] != 129)
            {
                throw new Exception("Packet uses unknown protocol!");
            }
            UInt32 destID, srcID;
            AbstractBlock.addrFromRawData(data, out destID, out srcID);

            // The fifth byte, without the bit 7 that getByteArray sets, is the encryption.
            return new ShortBlock((BlockCmd)data[3], (byte)(data[4] & 127), srcID, destID);
        }

    }
}
