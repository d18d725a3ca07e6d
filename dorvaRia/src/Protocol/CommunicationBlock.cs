/*
 * Builds and parses command packets. The base block fills the header, byte 14 holds a CRC-8, byte
 * 15 the command, bytes 16 to 23 Data1 and Data2 in little-endian order, and the payload starts at
 * byte 24. GetByteArray serializes a block and computes the CRC over byte 15 onward. FromByteData
 * reverses this and checks the received CRC against GetCRC8, which computes the same value from
 * the fields. Exactly one of SCmd and TCmd is set, and that decides which command byte is written
 * and how tracing labels the block.
 */
using GatewayID = System.Byte;
using VirtualDeviceID = System.UInt32;
using DeviceID = System.UInt32;
using GlobalPin = System.UInt16;
using MACAdress = System.Int64;
using System.Linq;
using Crestron.SimplSharp;
using System;

namespace dorvaRia.Protocol
{
    public class CommunicationBlock : AbstractBlock
    {
        /// <summary>
        /// This offset is used both when writing and when parsing, so the header and payload layout
        /// must agree on it.
        /// </summary>
        private const byte BUFFER_START_INDEX = 24;

        public ServerCmd? SCmd { get; private set; }
        public TerminalCmd? TCmd { get; private set; }
        public uint Data1 { get; private set; }
        public uint Data2 { get; private set; }

        public byte[] Buffer { get; private set; }


        public CommunicationBlock(BlockCmd blkCmd, byte encryption, DeviceID destID, DeviceID srcID,
            ServerCmd sCmd, uint data1, uint data2, byte[] buffer) : base(blkCmd, encryption, destID, srcID)
        {
            SCmd = sCmd;
            Data1 = data1;
            Data2 = data2;
            Buffer = buffer;
        }

        public CommunicationBlock(BlockCmd blkCmd, byte encryption, DeviceID destID, DeviceID srcID, ServerCmd cmd,
            uint data1, uint data2)
            : this(blkCmd, encryption, destID, srcID, cmd, data1, data2, new byte[1])
        {
        }

        public CommunicationBlock(BlockCmd blkCmd, byte encryption, DeviceID destID, DeviceID srcID,
            TerminalCmd tCmd, uint data1, uint data2, byte[] buffer) : base(blkCmd, encryption, destID, srcID)
        {
            TCmd = tCmd;
            Data1 = data1;
            Data2 = data2;
            Buffer = buffer;
        }

        public override byte[] GetByteArray()
        {
            // The base class allocates the full length and fills the header bytes. This method
            // then fills bytes 14 onward.
            var res = getByteArray(BUFFER_START_INDEX + Buffer.Length);
            if (SCmd.HasValue)
                res[15] = (byte) SCmd.Value;
            else
                res[15] = (byte) TCmd.Value;

            // Little-endian: Data1 = 0x01020304 is written as 04 03 02 01 in bytes 16 to 19.
            res[16] = (byte) Data1;
            res[17] = (byte) (Data1 >> 8);
            res[18] = (byte) (Data1 >> 16);
            res[19] = (byte) (Data1 >> 24);
            res[20] = (byte) Data2;
            res[21] = (byte) (Data2 >> 8);
            res[22] = (byte) (Data2 >> 16);
            res[23] = (byte) (Data2 >> 24);

            Array.Copy(Buffer, 0, res, BUFFER_START_INDEX, Buffer.Length);
            // The CRC starts at 0 and folds each byte from index 15 onward through crc8Table. It
            // must be computed last, after the payload is copied in.
            res[14] = res.Skip(15).Aggregate<byte, byte>(0, (s, b) => crc8Table[s ^ b]);
            return res;
        }

        public Controller.CActivityResult IsTReady()
        {
            // Requires a TerminalCmd. On a block built with a ServerCmd, TCmd.Value throws
            // InvalidOperationException.
            if (TCmd.Value == TerminalCmd.Ready || TCmd.Value == TerminalCmd.Start)
                return Controller.CActivityResult.OK_Next;
            return Controller.CActivityResult.ERR;
        }

        public bool CheckTCmdErr(TerminalCmd expected)
        {
            if (TCmd.Value == expected)
                return true;
            Utils.ErrorLogErrorFormatted("Invalid TerminalCmd, expected {0}, received {1}", expected, TCmd.Value);
            return false;
        }

        /// <summary>
        /// A 256-entry lookup table. Each step indexes it with the running CRC XOR the next byte.
        /// </summary>
        public readonly static byte[] crc8Table  = new byte[] {
			 0x00,  0x85,  0x8F,  0x0A,  0x9B,  0x1E,  0x14,  0x91,
			 0xB3,  0x36,  0x3C,  0xB9,  0x28,  0xAD,  0xA7,  0x22,
			 0xE3,  0x66,  0x6C,  0xE9,  0x78,  0xFD,  0xF7,  0x72,
			 0x50,  0xD5,  0xDF,  0x5A,  0xCB,  0x4E,  0x44,  0xC1,
			 0x43,  0xC6,  0xCC,  0x49,  0xD8,  0x5D,  0x57,  0xD2,
			 0xF0,  0x75,  0x7F,  0xFA,  0x6B,  0xEE,  0xE4,  0x61,
			 0xA0,  0x25,  0x2F,  0xAA,  0x3B,  0xBE,  0xB4,  0x31,
			 0x13,  0x96,  0x9C,  0x19,  0x88,  0x0D,  0x07,  0x82,
			 0x86,  0x03,  0x09,  0x8C,  0x1D,  0x98,  0x92,  0x17,
			 0x35,  0xB0,  0xBA,  0x3F,  0xAE,  0x2B,  0x21,  0xA4,
			 0x65,  0xE0,  0xEA,  0x6F,  0xFE,  0x7B,  0x71,  0xF4,
			 0xD6,  0x53,  0x59,  0xDC,  0x4D,  0xC8,  0xC2,  0x47,
			 0xC5,  0x40,  0x4A,  0xCF,  0x5E,  0xDB,  0xD1,  0x54,
			 0x76,  0xF3,  0xF9,  0x7C,  0xED,  0x68,  0x62,  0xE7,
			 0x26,  0xA3,  0xA9,  0x2C,  0xBD,  0x38,  0x32,  0xB7,
			 0x95,  0x10,  0x1A,  0x9F,  0x0E,  0x8B,  0x81,  0x04,
			 0x89,  0x0C,  0x06,  0x83,  0x12,  0x97,  0x9D,  0x18,
			 0x3A,  0xBF,  0xB5,  0x30,  0xA1,  0x24,  0x2E,  0xAB,
			 0x6A,  0xEF,  0xE5,  0x60,  0xF1,  0x74,  0x7E,  0xFB,
			 0xD9,  0x5C,  0x56,  0xD3,  0x42,  0xC7,  0xCD,  0x48,
			 0xCA,  0x4F,  0x45,  0xC0,  0x51,  0xD4,  0xDE,  0x5B,
			 0x79,  0xFC,  0xF6,  0x73,  0xE2,  0x67,  0x6D,  0xE8,
			 0x29,  0xAC,  0xA6,  0x23,  0xB2,  0x37,  0x3D,  0xB8,
			 0x9A,  0x1F,  0x15,  0x90,  0x01,  0x84,  0x8E,  0x0B,
			 0x0F,  0x8A,  0x80,  0x05,  0x94,  0x11,  0x1B,  0x9E,
			 0xBC,  0x39,  0x33,  0xB6,  0x27,  0xA2,  0xA8,  0x2D,
			 0xEC,  0x69,  0x63,  0xE6,  0x77,  0xF2,  0xF8,  0x7D,
			 0x5F,  0xDA,  0xD0,  0x55,  0xC4,  0x41,  0x4B,  0xCE,
			 0x4C,  0xC9,  0xC3,  0x46,  0xD7,  0x52,  0x58,  0xDD,
			 0xFF,  0x7A,  0x70,  0xF5,  0x64,  0xE1,  0xEB,  0x6E,
			 0xAF,  0x2A,  0x20,  0xA5,  0x34,  0xB1,  0xBB,  0x3E,
			 0x1C,  0x99,  0x93,  0x16,  0x87,  0x02,  0x08,  0x8D,
        };

		/// <summary>
		/// Produces the same value GetByteArray writes to byte 14, because it folds the command,
		/// then the Data1 and Data2 bytes in wire order, then the payload.
		/// </summary>
		public byte GetCRC8()
		{
			byte res = 0x00;
			if (SCmd.HasValue)
				res = crc8Table[res ^ (byte)SCmd.Value];
			else
				res = crc8Table[res ^ (byte)TCmd.Value];
			res = crc8Table[res ^ (byte)(this.Data1)];
			res = crc8Table[res ^ (byte)(this.Data1 >> 8)];
			res = crc8Table[res ^ (byte)(this.Data1 >> 16)];
			res = crc8Table[res ^ (byte)(this.Data1 >> 24)];
			res = crc8Table[res ^ (byte)(this.Data2)];
			res = crc8Table[res ^ (byte)(this.Data2 >> 8)];
			res = crc8Table[res ^ (byte)(this.Data2 >> 16)];
			res = crc8Table[res ^ (byte)(this.Data2 >> 24)];
			foreach (byte b in this.Buffer)
				res = crc8Table[res ^ b];
			return res;
		}

		public ulong ToUInt64Big(int ix, params byte[] buf)
		{
			ulong res = 0;
			// Reads up to 8 bytes big-endian and stops at the end of the buffer. For example,
			// {0x12, 0x34} read from index 0 gives 0x1234.
			for (int i = 0; i < 8 && ix < buf.Length; i++)
					res = (res << 8) | buf [ix++];
			return res;
		}

		public DateTime? decodeTime(uint rawTime)
		{
			if (rawTime == 0)
				return null;
			try {
				// The bit layout is: bits 26 to 31 are years after 2000, bits 22 to 25 the month,
				// bits 17 to 21 the day, and the low 17 bits the seconds of the day. For example,
				// 3725 seconds gives 01:02:05.
				return new DateTime (
					((int)(rawTime >> 26) & 0x3F)+2000,
					((int)(rawTime >> 22) & 0x0F),
					((int)(rawTime >> 17) & 0x1F),
					((int)(rawTime & 0x1FFFF) / 3600),
					((int)((rawTime & 0x1FFFF) / 60) % 60),
					((int)(rawTime & 0x1FFFF) % 60));
			} catch (ArgumentOutOfRangeException) {
				// Zero, a zero month or day, or a seconds field of 86400 or more (which gives hour
				// 24 or higher) yields null instead of throwing.
				return null;
			}
		}
        #region debug logging

        public void Trace()
        {
            try
            {
                CrestronConsole.PrintLine("{0:HH:mm:ss.fff} {1}->{2}: {3}/{4} ENC[{5:X2}] nData1[{6}] nData2[{7}] buf[{8}] {9}",
                    Engine.Now, (TCmd.HasValue ? "RCV " : "SND ") + SrcID, DestID,
                    (Controller.BlockCmds2)BlockCmd,
                    TCmd.HasValue ? TCmd.ToString() : SCmd.ToString(), encryption, Data1, Data2,
                    Buffer.Length, Utils.ToHex(0, Math.Max(20, Engine.TRACE_TXRX_LEN), Buffer));
            }
            catch (Exception exc)
            {
                Utils.ErrorLogException("CommunicationBlock.Trace", exc);
            }
        }

		public void TraceShort(Controller.CDevice dev, bool isSend)
		{
			try
			{
				string prf = GetTrace(dev, false, isSend);
				CrestronConsole.PrintLine($"{prf}/{(isSend ? SCmd.ToString(): TCmd.ToString())} nData1[{Data1}] nData2[{Data2}] buf[{Buffer.Length}] {Utils.ToHex(0, Math.Max(20, Engine.TRACE_TXRX_LEN), Buffer)}");
			} catch (Exception exc) {
				Utils.ErrorLogException("CommunicationBlock.TraceShort", exc);
			}
		}
        #endregion

        #region Parser
        public static CommunicationBlock FromByteData(byte[] data)
		{
			// Any other value in byte 2 is rejected before any other field is read.
			if (data[2] != 0x81)
				throw new Exception("Packet uses unknown protocol!");
			var cmd = (BlockCmd)data[3];
			uint dest, src;
			addrFromRawData(data, out dest, out src);
			uint data1 = (uint)(data[16] | (data[17] << 8) | (data[18] << 16) | (data[19] << 24));
			uint data2 = (uint)(data[20] | (data[21] << 8) | (data[22] << 16) | (data[23] << 24));
			// Everything after the 24-byte header becomes the payload. A 24-byte packet yields an
			// empty buffer.
			byte[] buffer = new byte[data.Length - BUFFER_START_INDEX];
			Array.Copy(data, BUFFER_START_INDEX, buffer, 0, data.Length - BUFFER_START_INDEX);

			// The command byte is always read as a TerminalCmd, so parsed blocks have a null SCmd.
			// Only the low 7 bits of byte 4 are kept as the encryption value.
			CommunicationBlock res = new CommunicationBlock(cmd, (byte)(data[4] & 0x7F), src, dest,
				(TerminalCmd)data[15], data1, data2, buffer);
			// The CRC check runs over the reconstructed fields, so any corrupted byte from index
			// 15 onward raises an exception instead of returning a block.
			if (data[14] != res.GetCRC8())
				throw new Exception(string.Format("CRC Error! Expected {0}, but was {1}", data[14], res.GetCRC8()));
			return res;
		}
        #endregion
    }
}
