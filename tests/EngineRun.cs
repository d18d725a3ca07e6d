using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Readers;

namespace Tests
{
    /// <summary>
    /// The engine module loaded by the host program, on its own data folder, with stand-in readers.
    /// </summary>
    public class EngineRun : ModuleRun, IDisposable
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "engine-tests-" + Environment.ProcessId);
        public static readonly string Dir = Path.Combine(Root, "User", "calleRio");
        public const string Serial1 = "FPREAD01021234", Serial2 = "FPREAD02035678";

        [ModuleInitializer]
        internal static void PointTheRuntimeRootAtATemporaryFolder()
        {
            Environment.SetEnvironmentVariable("CRESTRON_APP_ROOT", Root);
        }

        /// <summary>
        /// Empties the data folder; then the caller may store data before Start.
        /// </summary>
        public static void Clean()
        {
            if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
            Directory.CreateDirectory(Dir);
        }

        /// <summary>
        /// Stores the data file: devices by serial, users as JSON objects.
        /// </summary>
        public static void Store(string[] serials, params object[] users)
        {
            var db = new
            {
                ScanDevice = 1,
                Devices = serials.Select((s, i) => new { Name = "Door" + (i + 1), Serial = s, DeviceIx = i, BusID = 0 }),
                Users = users
            };
            File.WriteAllText(Path.Combine(Dir, "calleRioData.txt"), JsonConvert.SerializeObject(db));
        }

        /// <summary>
        /// A stored user: fingers maps a slot to its function mask, with the print TEXT "name-slot"
        /// as its template file; crcs gives a slot the CRC a reader had for it.
        /// </summary>
        public static object User(uint id, string name, string[] devices, Dictionary<int, ulong> fingers = null, ulong rfid = 0, Dictionary<int, uint> crcs = null)
        {
            var slots = new object[11];
            foreach (var f in fingers ?? new Dictionary<int, ulong>())
            {
                if (f.Key < 10) File.WriteAllBytes(Path.Combine(Dir, "-" + (id << 8 | (uint)f.Key << 4) + ".dat"), Reader.Print(name + "-" + f.Key));
                uint crc = 0;
                if (crcs != null) crcs.TryGetValue(f.Key, out crc);
                slots[f.Key] = new { FunctionMask = (ushort)f.Value, FunctionMask1 = (ushort)(f.Value >> 16), FunctionMask2 = (ushort)(f.Value >> 32), DataLength = 512, Saved = DateTime.Now, CRC = crc };
            }
            return new { Name = name, UserID = id, RFID1 = rfid >> 32, RFID2 = rfid & uint.MaxValue, DaysFlag = 127, AllDay = 1, Fingers = slots, Devices = devices };
        }

        /// <summary>
        /// The data file, taken once its text parses: the engine truncates and rewrites it on each save.
        /// </summary>
        public static JObject Stored()
        {
            JObject db = null;
            WaitFor(() =>
            {
                try { db = JObject.Parse(File.ReadAllText(Path.Combine(Dir, "calleRioData.txt"))); }
                catch (JsonReaderException) { }
                return db != null;
            }, "a whole data file", 5);
            return db;
        }

        public readonly List<Reader> Readers;

        /// <summary>
        /// Loads the module with a reader for each serial, then INIT and the first refresh.
        /// </summary>
        public EngineRun(params string[] readers) : base("EKEYENGINE", new Dictionary<string, ushort> { { "PROGRAMID", 3 } })
        {
            Readers = readers.Select(s => Host.Bus.Add(s)).ToList();
            Set("INIT", 1);
            WaitFor(() => Values("DEVICESCAN_FB$").Count > 0, "the first refresh");
        }

        public void Press(string button)
        {
            Set(button, 1);
            Set(button, 0);
        }

        /// <summary>
        /// Starts an enrolment for a user (1 the first in the list) on the scan device 1 (selection 1
        /// to 10 a finger, 11 a card) and waits until reader 1 enrolls.
        /// </summary>
        public void StartEnrolment(int selection, int user = 1)
        {
            Set("SELECTUSER", user);
            Set("SCANDEVICE", 1);
            Set("SELECTENROLLFINGER", selection);
            WaitFor("CURUSRFINGEROK", 1);
            Press("ENROLLFINGER");
            WaitFor(selection == 11 ? "CARDENROLLING_FB" : "FINGERENROLLING_FB", 1);
            WaitFor(() => Readers[0].Enrolling, "the reader enrolling");
        }

        /// <summary>
        /// Commissions device ix (1-based) from the console and waits until its reader holds the
        /// coupling code and the engine's steps have ended.
        /// </summary>
        public void Commission(int ix)
        {
            Set("CMD$", "DeviceCommission " + ix);
            WaitFor(() => Readers[ix - 1].CouplingCode.Any(b => b != 0) && dorvaRia.Engine.eng.Devices[ix - 1].Actions == null, "commissioning", 40);
        }

        /// <summary>
        /// Syncs every reader and waits until none is syncing.
        /// </summary>
        public void Sync()
        {
            var n = Values("SYNC_FB").Count;
            Set("CMD$", "DeviceSync 0");
            WaitFor(() => Values("SYNC_FB").Count > n && Last("SYNC_FB") == "0", "the sync", 40);
        }

        /// <summary>
        /// The engine is static: its readers are failed and stopped, and the work on its thread
        /// (scans and their log lines) ends, so that it leaves the next test alone.
        /// </summary>
        public void Dispose()
        {
            var eng = dorvaRia.Engine.eng;
            foreach (var d in eng.Devices)
            {
                d.DeviceFail = DateTime.MinValue;
                d.DeviceThread.Stop();
            }
            for (int round = 0; round < 2; round++)
            {
                var done = false;
                eng.EngineThread.Invoke(x => done = true);
                WaitFor(() => done, "the engine's work", 20);
            }
        }
    }
}
