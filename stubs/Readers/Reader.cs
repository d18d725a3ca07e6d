// Stand-in for one fingerprint reader on the engine's bus (a device that can't be had here). It
// keeps a database of 12-byte records (UFR, time, CRC), the finger templates, the users' card
// numbers and the coupling code, and answers each command as the engine's handlers wait for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using dorvaRia.Protocol;

namespace Readers
{
    public class Reader
    {
        private const int CHUNK = 204;
        private const uint VERSION = 2040100;

        public readonly string Serial;
        public readonly int Number;
        public readonly uint FSID;

        /// <summary>
        /// UFR to [time, CRC]; a user's own record has finger 15.
        /// </summary>
        public readonly SortedDictionary<uint, uint[]> Records = new SortedDictionary<uint, uint[]>();
        public readonly Dictionary<uint, byte[]> Templates = new Dictionary<uint, byte[]>();
        /// <summary>
        /// The card UFR (finger 13) of a user to the card number.
        /// </summary>
        public readonly Dictionary<uint, ulong> Cards = new Dictionary<uint, ulong>();
        public byte[] CouplingCode = new byte[4];
        public uint Led, LedTime;

        private uint lastTransaction;
        private uint enrolling;
        private bool enrollingCard;
        private Answer enrolled;
        private Func<Answer> pending;

        public Reader(string serial, int number)
        {
            Serial = serial;
            Number = number;
            uint id = uint.Parse(serial.Substring(6, 2)), dnr = uint.Parse(serial.Substring(8, 2)), snr = uint.Parse(serial.Substring(10, 4));
            FSID = (dnr * 53 + id) << 16 | snr | 0x30000000;
        }

        /// <summary>
        /// An enrolment runs: the next finger (or card) placed is enrolled.
        /// </summary>
        public bool Enrolling
        {
            get { lock (this) return enrolling != 0; }
        }

        private void enroll(uint ufr, bool card)
        {
            enrolling = ufr;
            enrollingCard = card;
            Console.WriteLine(string.Format("reader {0} enrolling a {1}", Number, card ? "card" : "finger"));
        }

        private static Answer answer(TerminalCmd cmd, uint data1 = 0, uint data2 = 0, byte[] buffer = null)
        {
            return new Answer { Cmd = cmd, Data1 = data1, Data2 = data2, Buffer = buffer ?? new byte[1] };
        }

        /// <summary>
        /// A short poll: the pending event, else a short block.
        /// </summary>
        public Answer Poll()
        {
            lock (this)
            {
                var p = pending;
                pending = null;
                return p == null ? new Answer() : p();
            }
        }

        public Answer Handle(ServerCmd cmd, uint data1, uint data2, byte[] buffer)
        {
            lock (this)
                switch (cmd)
                {
                    case ServerCmd.GetModuleVersion:
                        return answer(TerminalCmd.VersionModule, VERSION, 0, Encoding.ASCII.GetBytes(Serial + "\0"));
                    case ServerCmd.SetModuleParm:
                        if (data1 == (uint)RegistersAdr.ConfContact) CouplingCode = buffer;
                        return answer(TerminalCmd.Ready);
                    case ServerCmd.NewEncryption:
                    case ServerCmd.DeviceBuzzerSet:
                        return answer(TerminalCmd.Ready);
                    case ServerCmd.SetStateReset:
                    case ServerCmd.SetStateNormal:
                        enrolling = 0;
                        enrolled = null;
                        pending = null;
                        return answer(TerminalCmd.Ready, (uint)Records.Count);
                    case ServerCmd.DatabaseCheck:
                        var db = Records.SelectMany(r => BitConverter.GetBytes(r.Key).Concat(BitConverter.GetBytes(r.Value[0])).Concat(BitConverter.GetBytes(r.Value[1]))).ToArray();
                        return answer(TerminalCmd.Check, 0, data2, chunk(db, data2));
                    case ServerCmd.RemoveUser:
                        var user = (data1 & 0xF0) == 0xF0;
                        foreach (var ufr in Records.Keys.Concat(Templates.Keys).Concat(Cards.Keys).ToArray())
                            if (ufr == data1 || user && ufr >> 8 == data1 >> 8)
                            {
                                Records.Remove(ufr);
                                Templates.Remove(ufr);
                                Cards.Remove(ufr);
                            }
                        return answer(TerminalCmd.Ready);
                    case ServerCmd.Enroll:
                        enroll(data1, false);
                        return answer(TerminalCmd.Enrolling, data1);
                    case ServerCmd.GetFingerSize:
                        return answer(TerminalCmd.FingerSize, data1, Templates.ContainsKey(data1) ? (uint)Templates[data1].Length : 0);
                    case ServerCmd.GetFinger:
                        return answer(TerminalCmd.FingerRecord, data1, data2, chunk(Templates.ContainsKey(data1) ? Templates[data1] : new byte[0], data2));
                    case ServerCmd.AddFinger:
                        var template = data2 == 0 || !Templates.ContainsKey(data1) ? buffer : Templates[data1].Concat(buffer).ToArray();
                        store(data1, template);
                        return answer(TerminalCmd.Ready);
                    case ServerCmd.SDKMain:
                        if (data1 == (uint)SubCmdSdkMain.EnrollRFID)
                        {
                            enroll(data2, true);
                            return answer(TerminalCmd.Enrolling, data2);
                        }
                        var card = buffer.Aggregate(0ul, (n, b) => n << 8 | b);
                        if (card == 0) Cards.Remove(data2);
                        else Cards[data2] = card;
                        return answer(TerminalCmd.Ready);
                    case ServerCmd.LED:
                        Led = data1;
                        LedTime = data2;
                        Console.WriteLine(string.Format("reader {0} LED {1} for {2} ms", Number, Led, LedTime));
                        return answer(TerminalCmd.Ready);
                    case ServerCmd.GetState:
                        lastTransaction = data1;
                        var p = pending;
                        pending = null;
                        if (p != null) return p();
                        if (enrolled != null)
                        {
                            var e = enrolled;
                            enrolled = null;
                            enrolling = 0;
                            return e;
                        }
                        return enrolling != 0 ? answer(TerminalCmd.Enrolling, enrolling) : answer(TerminalCmd.Ready);
                    default:
                        return answer(TerminalCmd.Error);
                }
        }

        private static byte[] chunk(byte[] data, uint ix)
        {
            return data.Skip((int)ix * CHUNK).Take(CHUNK).ToArray();
        }

        /// <summary>
        /// Keeps the template and writes the finger's record and the user's record.
        /// </summary>
        private void store(uint ufr, byte[] template)
        {
            Templates[ufr] = template;
            var now = DateTime.Now;
            var time = (uint)((now.Year - 2000) << 26 | now.Month << 22 | now.Day << 17 | (int)now.TimeOfDay.TotalSeconds);
            Records[ufr] = new[] { time, BitConverter.ToUInt32(SHA256.HashData(template), 0) };
            Records[ufr | 0xF0] = new[] { time, 0u };
        }

        /// <summary>
        /// The print that TEXT stands for: a few hundred bytes made from it.
        /// </summary>
        public static byte[] Print(string text)
        {
            return Enumerable.Range(0, 16).SelectMany(i => SHA256.HashData(Encoding.UTF8.GetBytes(text + i))).ToArray();
        }

        private Answer enter(uint ufr)
        {
            return answer(TerminalCmd.Enter, ufr, 0, CouplingCode.Concat(BitConverter.GetBytes(lastTransaction)).ToArray());
        }

        /// <summary>
        /// A finger placed on the reader: enrolled while an enrolment runs, else matched.
        /// </summary>
        public void Finger(string text)
        {
            var template = Print(text);
            lock (this)
            {
                if (enrolling != 0 && !enrollingCard)
                {
                    store(enrolling, template);
                    enrolled = answer(TerminalCmd.Enrolled, enrolling);
                    return;
                }
                var match = Templates.FirstOrDefault(t => t.Value.SequenceEqual(template));
                pending = match.Value != null ? (Func<Answer>)(() => enter(match.Key)) : () => answer(TerminalCmd.BadFinger);
            }
        }

        /// <summary>
        /// A card shown to the reader: enrolled while a card enrolment runs, else matched.
        /// </summary>
        public void Card(ulong number)
        {
            lock (this)
            {
                if (enrolling != 0 && enrollingCard)
                {
                    enrolled = answer(TerminalCmd.Enrolled, enrolling, 0, BitConverter.GetBytes(number).Reverse().ToArray());
                    return;
                }
                var match = Cards.FirstOrDefault(c => c.Value == number);
                pending = match.Value != 0 ? (Func<Answer>)(() => enter(match.Key)) : () => answer(TerminalCmd.BadFinger, 2);
            }
        }
    }
}
