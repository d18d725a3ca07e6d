using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.SimplSharp;
using dorvaRia.Protocol;

namespace dorvaRia.Controller
{
    public class CBus
    {
        private const uint MASTERID_MIN = 5u << 29;
        private const uint MASTERID_MASK = (uint)15 << 28;
        private const uint OFFLINE_MODE = 1 << 29;

        public const uint HiAddrMask = 0xFF7F7F7F;

        internal readonly CBusRX rxThread;

        public readonly ushort BUS_IX;
        public readonly Action<string> TX;

        public static readonly uint[] HiAddr;

        public readonly Dictionary<uint, CDevice> FSIDs = new Dictionary<uint, CDevice>();
        public readonly List<CDevice> Devices = new List<CDevice>();

        private uint _masterID = MASTERID_MIN | 1;

        public CBus(ushort ix, Action<string> tx)
        {
            this.BUS_IX = ix;
            this.TX = tx;
            this.rxThread = new CBusRX(this);
        }

        static CBus()
        {
            HiAddr = new uint[8];
            for (int iHi = 0; iHi < 8; iHi++)
            {
                HiAddr[iHi] = 0;
                for (int i = 0; i < 3; i++)
                {
                    if ((iHi & (1 << i)) != 0)
                        HiAddr[iHi] |= (uint)0x80 << (i * 8);
                }
            }
        }

        // Internal Func

        internal void DeviceClear()
        {
            this.FSIDs.Clear();
            this.Devices.Clear();
        }

        internal void DeviceAdd(CDevice dev)
        {
            this.FSIDs.Add(dev.FSID, dev);
            this.Devices.Add(dev);
        }

        internal void DeviceRemove(CDevice dev)
        {
            try { this.FSIDs.Remove(dev.FSID); }
            catch (Exception) { }
            try { this.Devices.Remove(dev); }
            catch (Exception) { }
        }

        // Public Properties

        public uint MasterID
        {
            get
            {
                return this._masterID;
            }
            set
            {
                this._masterID = (value & MASTERID_MASK) != MASTERID_MIN

                ? MASTERID_MIN | value & ~MASTERID_MASK
                : value;
            }
        }

        // Public Func

        public void RX(string rx)
        {
            try
            {
                if (string.IsNullOrEmpty(rx))
                    return;

                this.rxThread.rxQueue.Enqueue(rx);
                this.rxThread.TryStart();
            }
            catch (Exception e) { Utils.ErrorLogException("CBus.RX", e); }
        }
    }

    internal class CBusRX : CThreadLoop
    {
        private const double MAXTX_VALID_MS = 30000;

        public readonly CrestronQueue<string> rxQueue = new CrestronQueue<string>(100);

        private readonly CBus bus;
        private CDevice CurDevice;
        private int CurDeviceIx = -1;
        private DateTime waitACK = DateTime.MinValue;
        private int statIx;
        private int statTimeOuts;
        private readonly double[] rxValArr = new double[5];
        private readonly double[] rxTotArr = new double[5];

        private readonly byte[] buf = new byte[2048];
        private int bufLen;

        private bool lastTX_cblk;
        private DateTime lastTX_date;
        private DateTime maxTX_date;
        private double maxTX_MS;

        private readonly MStream msCompress = new MStream(4 * 1024);

        private int lastMin;

        public CBusRX(CBus bus) : base(string.Format("Bus[{0}]RX", bus.BUS_IX))
        {
            this.bus = bus;
            this.bufLen = 0;
            this.TryStart();
        }

        protected override void loop()
        {
            // dequeue to tx

            while (this.rxQueue.Dequeue((uint)(DateTime.Compare(this.waitACK, this.Now) <= 0 ? 0 : Math.Min(10000, (this.waitACK - this.Now).TotalMilliseconds))) is string str)
                this.doRX(str, this.Now);

            var cNow = this.Now;
           
            // tx
            if ((cNow < this.waitACK) || this.bus.Devices.Count == 0)
            {
                if (this.bus.Devices.Count == 0)
                    CrestronEnvironment.Sleep(10000);
                return;
            }

            if (this.CurDevice != null)
            {
                this.statTimeOuts++;

                this.CurDevice.ShortQueries = 0;

                if ((Engine.TRACE_TXRX || lastTX_cblk) && CurDevice.Report_timeouts > 0)
                {
                    if (lastTX_cblk)
                        CurDevice.Report_timeouts--;
                    Utils.ErrorLogWarnFormatted("{0:HH:mm:ss.fff} *** Timeout [{1}] {2}", cNow, this.CurDevice.Model.DeviceIx, CurDevice.Report_timeouts);
                }

                if (CurDevice.Report_timeouts == 0)
                    CurDevice.NextComm = Now.AddMilliseconds(Engine.PRM_MAX_TIMEOUT_NEXT_TRY_MS);

                this.CurDevice = null;
            }

            this.CurDeviceIx = (this.CurDeviceIx + 1) % this.bus.Devices.Count;
            this.CurDevice = this.bus.Devices[this.CurDeviceIx];

            AbstractBlock abs = null;

            // no CBLKs waiting
            if (CurDevice.DeviceFail <= cNow || CurDevice.NextComm > cNow || !this.CurDevice.txQueue.TryToDequeue(out abs))
            {
                this.CurDevice = null;
                return;
            }

            // CBLK or SYSTEM_BLOCK
            CommunicationBlock cblk = abs as CommunicationBlock;

            if (CurDevice.Actions != null || (cblk != null && cblk.SCmd.Value != ServerCmd.GetState))
            {
                if (cblk != null)
                    cblk.TraceShort(CurDevice, true);
                else
                    CrestronConsole.PrintLine(abs.GetTrace(CurDevice, true, true));
            }

            this.lastTX_cblk = cblk != null;

            // CBLK doesn't return a SHR if NoAnswer is set
            if (!this.lastTX_cblk || (abs.BlockCmd & BlockCmd.NoAnswer) != BlockCmd.NoAnswer)
                this.waitACK = Now.AddMilliseconds(this.lastTX_cblk ? Engine.RESPONCE_TIMEOUT_MS : Engine.RESPONCE_TIMEOUT_SHORT_MS);
            else
            {
                CrestronConsole.PrintLine("[{0}]*** NO ANSWER EXPECTED ", CurDevice.Model.DeviceIx);
                this.CurDevice = null;
            }

            this.bus.TX(abs.Raw);

            double ms = cNow.Subtract(this.lastTX_date).TotalMilliseconds;

            this.lastTX_date = cNow;

            if (ms > this.maxTX_MS)
            {
                this.maxTX_MS = ms;
                this.maxTX_date = this.lastTX_date;
            }
        }

        private void doRX(string str, DateTime cNow)
        {
            {
                try
                {
                    if (string.IsNullOrEmpty(str))
                        return;

                    if (Engine.TRACE_TXRX)
                    {
                        if (this.lastMin != cNow.Minute)
                        {
                            this.lastMin = cNow.Minute;

                            double tot = 0, val = 0;

                            for (int stat = 0; stat < this.rxTotArr.Length; stat++)
                            {
                                tot += this.rxTotArr[stat];
                                val += this.rxValArr[stat];
                            }

                            CrestronConsole.PrintLine("{0:HH:mm:ss.fff} CBusRX.doRX **** {1}min stat: {2} bytes, noise: {3} {4:0.0000}%, ix: {5}, max: {6:#,##0} ***",
                                cNow, this.rxTotArr.Length, tot, tot - val, tot == 0 ? 0 : (tot - val) / tot * 100, this.statTimeOuts, this.maxTX_MS > MAXTX_VALID_MS ? MAXTX_VALID_MS : this.maxTX_MS);

                            if (this.maxTX_MS > 1500 && this.maxTX_MS < MAXTX_VALID_MS)
                                Utils.ErrorLogWarnFormatted("*** callerio >1.5s {0:HH:mm:ss.fff} {1:#,##0}", maxTX_date, maxTX_MS);

                            this.statTimeOuts = 0;

                            this.maxTX_MS = 0;
                            this.maxTX_date = DateTime.MinValue;

                            this.statIx = (this.statIx + 1) % this.rxTotArr.Length;

                            this.rxValArr[this.statIx] = this.rxTotArr[this.statIx] = 0;
                        }

                        this.rxTotArr[this.statIx] += str.Length;
                    }

                    foreach (byte b in str.ToCharArray().Select(c => (byte)c))
                    {
                        if (b == AbstractBlock.BlockStartByte || this.bufLen == 0)
                        {
                            if (b == AbstractBlock.BlockStartByte)
                            {
                                this.buf[0] = b;
                                this.bufLen = 1;
                            }
                        }
                        else
                        {
                            if (this.bufLen >= this.buf.Length)
                            {
                                this.bufLen = 0;
                                continue;
                            }

                            this.buf[this.bufLen++] = b;

                            if (b == AbstractBlock.BlockEndByte)
                            {
                                if (this.bufLen < 15)
                                {
                                    this.bufLen = 0;
                                    continue;
                                }

                                uint srcId = (BitConverter.ToUInt32(this.buf, 11) & CBus.HiAddrMask) | CBus.HiAddr[this.buf[6] & 0x07];

                                if (this.bus.FSIDs.TryGetValue(srcId, out var dev))
                                {
                                    if (this.CurDevice == null)
                                        this.waitACK = DateTime.MinValue;
                                    if (this.CurDevice != null && this.CurDevice.FSID == srcId)
                                    {
                                        this.waitACK = DateTime.MinValue;
                                        this.CurDevice.Report_timeouts = Engine.PRM_REPORT_TIMEOUTS;
                                        this.CurDevice.NextComm = DateTime.MinValue;
                                        this.CurDevice = null;
                                    }
                                    else
                                        CrestronConsole.PrintLine("CBusRX.doRX ACK {0} srcid {1} not equal {2}!", this.lastTX_cblk ? "CBLK" : "SHR", srcId, this.CurDevice == null ? "null" : this.CurDevice.FSID.ToString());

                                    var bufCopy = new byte[this.bufLen];

                                    rxValArr[statIx] = Engine.TRACE_TXRX ? rxValArr[statIx] + bufCopy.Length : 0;

                                    Array.Copy(this.buf, bufCopy, this.bufLen);

                                    dev.DeviceThread.RXQueue.Enqueue(bufCopy);
                                }
                                else
                                    CrestronConsole.PrintLine("CBusRX.loop srcid {0} not found!", srcId);

                                this.bufLen = 0;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.ErrorLogException(string.Format("CBus.doRX {0} buflen {1}", str.Length, this.bufLen), ex);
                    CrestronEnvironment.Sleep(50);
                }
            }
        }

        public string Compress(byte[] data)
        {
            int ix = CDevice.SHORT_LENGTH;

            var sr = this.msCompress.Reset();

            sr.WriteByte(AbstractBlock.BlockStartByte);

            sr.Write(data, 0, ix);

            for (ix = CDevice.SHORT_LENGTH; ix < data.Length; ix++)
            {
                if (data[ix] == AbstractBlock.BlockStartByte || data[ix] == AbstractBlock.BlockEndByte || data[ix] == AbstractBlock.BlockEscapeByte)
                {
                    byte len = 1;

                    while ((ix + len < data.Length) && data[ix + len] == data[ix] && len < 0x3F)
                        len++;

                    sr.WriteByte(AbstractBlock.BlockEscapeByte);

                    switch (data[ix])
                    {
                        case AbstractBlock.BlockStartByte: sr.WriteByte((byte)(len | 0x40)); break;
                        case AbstractBlock.BlockEndByte: sr.WriteByte((byte)(len | 0x80)); break;
                        case AbstractBlock.BlockEscapeByte: sr.WriteByte((byte)(len | 0xC0)); break;
                    }

                    ix += len - 1;
                }
                else if (ix + 3 < data.Length && data[ix] == data[ix + 1] && data[ix] == data[ix + 2] && data[ix] == data[ix + 3])
                {
                    byte len = 4;

                    while ((ix + len < data.Length) && len < 0x3F && data[ix + len] == data[ix])
                        len++;

                    sr.WriteByte(AbstractBlock.BlockEscapeByte);

                    sr.WriteByte(len);
                    sr.WriteByte(data[ix]);

                    ix += len - 1;
                }
                else
                    sr.WriteByte(data[ix]);
            }

            sr.WriteByte(AbstractBlock.BlockEndByte);

            var arr = sr.ToChar();

            arr[1] = (char)(((arr.Length - 2) << 2) | 1);
            arr[2] = (char)(((arr.Length - 2) >> 6) & 0x3F | 0x20);

            return new string(arr);
        }

        public DateTime Now
        {
            get
            {
                if (CrestronEnvironment.TickCount > this._tick0)
                    return this._date0.AddMilliseconds(CrestronEnvironment.TickCount - this._tick0);

                this._tick0 = CrestronEnvironment.TickCount;
                return this._date0 = DateTime.Now;
            }
        }

        private int _tick0 = int.MaxValue;
        private DateTime _date0;
    }
}
