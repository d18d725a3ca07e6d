// Stand-in for the serial bus of fingerprint readers that the engine module drives through TX$ and
// RX$. The readers are devices that can't be had here; this bus frames their blocks as the engine
// reads and writes them (0x02, 14 header bytes, escaped body, 0x03) and hands each block to the
// reader it is addressed to.
using System;
using System.Collections.Generic;
using System.Linq;
using dorvaRia.Protocol;

namespace Readers
{
    /// <summary>
    /// A reply: a communication block, or a short block when Cmd is null.
    /// </summary>
    public class Answer
    {
        public TerminalCmd? Cmd;
        public uint Data1, Data2;
        public byte[] Buffer = new byte[1];
    }

    public class ReaderBus
    {
        private const byte START = 0x02, END = 0x03, ESCAPE = 0x3F;

        public readonly List<Reader> Readers = new List<Reader>();
        private readonly Action<string> reply;
        private readonly List<byte> frame = new List<byte>();

        /// <summary>
        /// reply takes each answering frame, for RX$.
        /// </summary>
        public ReaderBus(Action<string> reply)
        {
            this.reply = reply;
        }

        public Reader Add(string serial)
        {
            lock (Readers)
            {
                var r = new Reader(serial, Readers.Count + 1);
                Readers.Add(r);
                return r;
            }
        }

        /// <summary>
        /// Text from TX$; a frame may come in several pieces.
        /// </summary>
        public void Receive(string text)
        {
            lock (frame)
                foreach (var b in text.Select(c => (byte)c))
                {
                    if (b == START) frame.Clear();
                    else if (frame.Count == 0) continue;
                    frame.Add(b);
                    if (b != END) continue;
                    if (frame.Count >= 16) handle(Unpack(frame.ToArray()));
                    frame.Clear();
                }
        }

        private void handle(byte[] blk)
        {
            uint dest = address(blk, 6, blk[5] >> 3), master = address(blk, 10, blk[5]);
            Reader reader;
            lock (Readers) reader = Readers.FirstOrDefault(r => r.FSID == dest);
            if (reader == null) return;

            Answer answer;
            if (blk.Length == 14) answer = reader.Poll();
            else
            {
                if (blk[14] != crc(blk)) return;
                answer = reader.Handle((ServerCmd)blk[15], BitConverter.ToUInt32(blk, 16), BitConverter.ToUInt32(blk, 20), blk.Skip(24).ToArray());
            }
            if ((blk[3] & 0x84) == 0x84) return;        // NoAnswer
            reply(Pack(answer, master, reader.FSID));
        }

        /// <summary>
        /// Bits 7 of the three low address bytes travel in byte 5 (flags at bit 2, 1, 0 after the shift).
        /// </summary>
        private static uint address(byte[] blk, int ix, int flags)
        {
            return (BitConverter.ToUInt32(blk, ix) & 0xFF7F7F7F)
                | ((flags & 4) != 0 ? 0x800000u : 0) | ((flags & 2) != 0 ? 0x8000u : 0) | ((flags & 1) != 0 ? 0x80u : 0);
        }

        private static int flags(uint id)
        {
            return ((id & 0x800000) != 0 ? 4 : 0) | ((id & 0x8000) != 0 ? 2 : 0) | ((id & 0x80) != 0 ? 1 : 0);
        }

        /// <summary>
        /// CRC-8, polynomial 0x85, over the command, Data1, Data2 and the buffer.
        /// </summary>
        private static byte crc(byte[] blk)
        {
            byte c = 0;
            for (int i = 15; i < blk.Length; i++)
            {
                c ^= blk[i];
                for (int bit = 0; bit < 8; bit++) c = (byte)((c & 0x80) != 0 ? (c << 1) ^ 0x85 : c << 1);
            }
            return c;
        }

        /// <summary>
        /// Frame to block: the 14 header bytes (the first two the length), then the unescaped body.
        /// </summary>
        public static byte[] Unpack(byte[] frame)
        {
            var blk = new List<byte>(frame.Skip(1).Take(14));
            for (int i = 15; i < frame.Length - 1; i++)
            {
                if (frame[i] != ESCAPE) { blk.Add(frame[i]); continue; }
                var code = frame[++i];
                var n = code & 0x3F;
                var value = (code & 0xC0) == 0x40 ? START : (code & 0xC0) == 0x80 ? END : (code & 0xC0) == 0xC0 ? ESCAPE : frame[++i];
                blk.AddRange(Enumerable.Repeat(value, n));
            }
            return blk.ToArray();
        }

        /// <summary>
        /// Block to frame, each start, end and escape byte of the body escaped on its own.
        /// </summary>
        public static string Pack(Answer answer, uint dest, uint src)
        {
            var blk = new byte[answer.Cmd == null ? 14 : 24 + answer.Buffer.Length];
            blk[2] = 0x81;
            blk[3] = (byte)(answer.Cmd == null ? BlockCmd.Short : BlockCmd.Default);
            blk[4] = 0x80;
            blk[5] = (byte)(0x80 | flags(dest) << 3 | flags(src));
            BitConverter.GetBytes(dest | 0x808080).CopyTo(blk, 6);
            BitConverter.GetBytes(src | 0x808080).CopyTo(blk, 10);
            if (answer.Cmd != null)
            {
                blk[15] = (byte)answer.Cmd.Value;
                BitConverter.GetBytes(answer.Data1).CopyTo(blk, 16);
                BitConverter.GetBytes(answer.Data2).CopyTo(blk, 20);
                answer.Buffer.CopyTo(blk, 24);
                blk[14] = crc(blk);
            }
            var f = new List<byte> { START };
            f.AddRange(blk.Take(14));
            foreach (var b in blk.Skip(14))
                if (b == START || b == END || b == ESCAPE) f.AddRange(new[] { ESCAPE, (byte)(1 | (b == START ? 0x40 : b == END ? 0x80 : 0xC0)) });
                else f.Add(b);
            f.Add(END);
            f[1] = (byte)(((f.Count - 2) << 2) | 1);
            f[2] = (byte)((((f.Count - 2) >> 6) & 63) | 32);
            return new string(f.Select(b => (char)b).ToArray());
        }
    }
}
