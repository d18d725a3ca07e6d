/*
 * Builds the shared 14-byte block header from the command, encryption and two 32-bit IDs, and
 * reads the IDs back from a received header. Bit 7 is forced on in the encryption byte and in the
 * low three bytes of each ID. The real values of those three ID bits are carried in the flag byte
 * at offset 5 instead: bits 5-3 for dest and bits 2-0 for src. addrFromRawData reverses this
 * packing. GetTrace formats a one-line description of a block for a send or receive log.
 */
using System;

namespace dorvaRia.Protocol
{
    public abstract class AbstractBlock
    {
        public const Byte BlockStartByte = 0x02;
        public const Byte BlockEndByte = 0x03;
        public const Byte BlockEscapeByte = 0x3F;
        const Byte protocol = 0x81;


        BlockCmd blockCmd;
        public Byte encryption { get; private set; }
        UInt32 destID;
        UInt32 srcID;

        public string Raw;

        public AbstractBlock(BlockCmd blockCmd, Byte encryption, UInt32 destID, UInt32 srcID)
        {
            this.blockCmd = blockCmd;
            this.encryption = encryption;
            this.destID = destID;
            this.srcID = srcID;
        }

        public BlockCmd BlockCmd { get { return blockCmd; } }
        public UInt32 DestID { get { return destID; } }
        public UInt32 SrcID { get { return srcID; } }

        public abstract Byte[] GetByteArray();

        protected Byte[] getByteArray(int size)
        {
            // size must be at least 14. The caller fills any bytes after the header.
            Byte[] ret = new Byte[size];

            ret[0] = 0x00;
            ret[1] = 0x00;
            ret[2] = protocol;
            ret[3] = (Byte)blockCmd;
            ret[4] = (Byte)(encryption | 0x80);
            // For example, destID 0x00000001 gives byte 6 = 0x81 and no dest flag, while destID
            // 0x00000081 gives byte 6 = 0x81 with flag 0x08, so the flag is what tells them apart.
            ret[5] = (Byte)(0x80
                | ((destID & 0x800000) == 0x00 ? 0x00 : 0x20)
                | ((destID & 0x008000) == 0x00 ? 0x00 : 0x10)
                | ((destID & 0x000080) == 0x00 ? 0x00 : 0x08)
                | ((srcID & 0x800000) == 0x00 ? 0x00 : 0x04)
                | ((srcID & 0x008000) == 0x00 ? 0x00 : 0x02)
                | ((srcID & 0x000080) == 0x00 ? 0x00 : 0x01));
            ret[6] = (Byte)(destID | 0x80);
            ret[7] = (Byte)(destID >> 8 | 0x80);
            ret[8] = (Byte)(destID >> 16 | 0x80);
            // The top byte of each ID is sent unchanged, with no flag bit.
            ret[9] = (Byte)(destID >> 24);
            ret[10] = (Byte)(srcID | 0x80);
            ret[11] = (Byte)(srcID >> 8 | 0x80);
            ret[12] = (Byte)(srcID >> 16 | 0x80);
            ret[13] = (Byte)(srcID >> 24);
            return ret;
        }

        /// <summary>
        /// srcID is the first out parameter, although the destination address is decoded first.
        /// </summary>
        static protected void addrFromRawData(byte[] data, out uint srcID, out uint destID)
        {
            destID = (UInt32)data[6] | ((UInt32)data[7] << 8) | ((UInt32)data[8] << 16) | ((UInt32)data[9] << 24);
            // Clears the forced bit 7 in the low three bytes, and the flag bits then restore the
            // real values. For example, byte 6 = 0x81 with flag 0x08 decodes to 0x81.
            destID = destID & 0xFF7F7F7F;
            destID = destID | (UInt32)(((data[5] & 0x20) == 0) ? 0 : 0x800000);
            destID = destID | (UInt32)(((data[5] & 0x10) == 0) ? 0 : 0x008000);
            destID = destID | (UInt32)(((data[5] & 0x08) == 0) ? 0 : 0x000080);
            srcID = (UInt32)data[10] | ((UInt32)data[11] << 8) | ((UInt32)data[12] << 16) | ((UInt32)data[13] << 24);
            srcID = srcID & 0xFF7F7F7F;
            srcID = srcID | (UInt32)(((data[5] & 0x04) == 0) ? 0 : 0x800000);
            srcID = srcID | (UInt32)(((data[5] & 0x02) == 0) ? 0 : 0x008000);
            srcID = srcID | (UInt32)(((data[5] & 0x01) == 0) ? 0 : 0x000080);
        }

        public string GetTrace(dorvaRia.Controller.CDevice dev, bool isShort, bool isSend)
        {
            try
            {
                // The device column shows the device index when dev is given. Otherwise it shows
                // the ID, which is SrcID for a send and DestID for a receive.
                return string.Format("{0:HH:mm:ss.fff} {1}{2}[{3}]: ENC[{4:X2}] {5}", Engine.Now
                    , isSend ? "SND" : "RCV", isShort ? "SH" : "BL"
                    , dev == null ? "ID" + (isSend ? SrcID.ToString() : DestID.ToString()) : dev.Model.DeviceIx.ToString()
                    , encryption, (dorvaRia.Controller.BlockCmds2)BlockCmd);
            }
            catch (Exception e)
            {
                Utils.ErrorLogException("AbstractBlock.GetTrace", e);
                return "FormatError";
            }
        }
    }
}
