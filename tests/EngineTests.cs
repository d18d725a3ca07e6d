using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// What the engine module does, as the host joins it, with stand-in readers on its bus.
    /// </summary>
    public class EngineTests
    {
        private static readonly string[] one = { EngineRun.Serial1 };

        [Fact]
        public void StartLoadsTheStoredDataAndEntryLogsOntoThePanel()
        {
            EngineRun.Clean();
            EngineRun.Store(new[] { EngineRun.Serial1, EngineRun.Serial2 }, EngineRun.User(1, "ALICE", one), EngineRun.User(2, "BOB", one));
            File.WriteAllLines(Path.Combine(EngineRun.Dir, "EntryLog" + DateTime.Now.ToString("yyMM") + ".txt"), new[] { "first entry", "second entry" });
            using (var e = new EngineRun(EngineRun.Serial1, EngineRun.Serial2))
            {
                e.WaitFor("USERITEMS", 2);
                Assert.Equal("2", e.Last("DEVICEITEMS"));
                Assert.Equal(new[] { "Door1", "Door2" }, e.Values("DEVICENAME_MUX"));
                Assert.Equal(new[] { "ALICE", "BOB" }, e.Values("USER_MUX"));
                Assert.All(e.Values("DEVICESER_MUX"), s => Assert.EndsWith("<br>***UNLICENSED***", s));
                Assert.Contains(e.Values("LOG_MUX"), s => s.Contains(">second entry<"));
            }
        }
    
        [Fact]
        public void ANewDeviceSavedFromThePanelIsAddedAndCommissioned()
        {
            EngineRun.Clean();
            using (var e = new EngineRun(EngineRun.Serial1))
            {
                e.Press("NEWDEVICE");
                e.Set("DEVICENAME_EDIT", "Door1");
                e.Set("DEVICESERIAL_EDIT", EngineRun.Serial1);
                e.WaitFor("CURDEVOK", 1);
                e.Press("SAVEDEVICE");
                e.WaitFor("DEVICEITEMS", 1);
                Assert.Equal("Door1", e.Last("DEVICENAME_MUX"));
                Assert.Equal(EngineRun.Serial1, (string)EngineRun.Stored()["Devices"][0]["Serial"]);
                EngineRun.WaitFor(() => e.Readers[0].CouplingCode.Any(b => b != 0), "the reader to hold the coupling code", 40);
            }
        }

        [Fact]
        public void AUserSavedFromThePanelIsStoredWithDevicesDaysAndHoursThenDeleted()
        {
            EngineRun.Clean();
            EngineRun.Store(one);
            using (var e = new EngineRun(EngineRun.Serial1))
            {
                e.Set("USERNAME_EDIT", "bob");
                e.WaitFor("CURUSROK", 1);
                e.Set("CUDAYSSET", 62);
                e.Press("CUALLDAY_RESET");
                e.Set("CUFROMHHMM", 800);
                e.Set("CUTOHHMM", 1700);
                e.Press("SAVEUSER");
                e.WaitFor("USER_MUX", "BOB");
                var u = EngineRun.Stored()["Users"][0];
                Assert.Equal(new[] { EngineRun.Serial1 }, u["Devices"].Select(d => (string)d));
                Assert.Equal(new[] { 62, 0, 800, 1700 }, new[] { "DaysFlag", "AllDay", "FromHHMM", "ToHHMM" }.Select(k => (int)u[k]));
                EngineRun.WaitFor(() => e.Values("SYNC_FB").SequenceEqual(new[] { "1", "0" }), "the readers' sync");

                e.Set("SELECTUSER", 1);
                e.WaitFor("CURUSROK", 1);
                e.Press("DELETEUSER");
                e.WaitFor("USERITEMS", 0);
                Assert.Empty(EngineRun.Stored()["Users"]);
            }
        }

        [Fact]
        public void AFingerEnrolledOnTheReaderIsStoredListedAndSynced()
        {
            EngineRun.Clean();
            EngineRun.Store(one, EngineRun.User(1, "ALICE", one));
            using (var e = new EngineRun(EngineRun.Serial1))
            {
                e.StartEnrolment(1);
                e.Readers[0].Finger("alice-0");
                e.WaitFor("FINGERENROLLING_FB", 0, 30);
                e.WaitFor("FINGERITEMS", 1);
                var finger = EngineRun.Stored()["Users"][0]["Fingers"][0];
                Assert.Equal(1, (int)finger["FunctionMask"]);
                Assert.Equal(e.Readers[0].Records[0x100][1], (uint)finger["CRC"]);
                Assert.Equal(Readers.Reader.Print("alice-0"), File.ReadAllBytes(Path.Combine(EngineRun.Dir, "-256.dat")));
                EngineRun.WaitFor(() => e.Values("SYNC_FB").SequenceEqual(new[] { "1", "0" }), "the readers' sync", 30);
                Assert.True(e.Readers[0].Records.ContainsKey(0x100));
            }
        }

        [Fact]
        public void ACardShownWhileEnrollingIsStoredForTheUser()
        {
            EngineRun.Clean();
            EngineRun.Store(one, EngineRun.User(1, "ALICE", one), EngineRun.User(2, "BOB", one));
            using (var e = new EngineRun(EngineRun.Serial1))
            {
                e.StartEnrolment(11);
                Assert.Null(e.Last("FINGERENROLLING_FB"));
                e.Readers[0].Card(12345);
                e.WaitFor("CARDENROLLING_FB", 0, 30);
                Assert.Equal(12345ul, (ulong)EngineRun.Stored()["Users"][0]["RFID2"]);
                EngineRun.WaitFor(() => e.Readers[0].Cards.ContainsKey(0x1D0) && e.Readers[0].Cards[0x1D0] == 12345, "the card on the reader", 30);

                // Her card shown again stays hers; a new one frees the old one for BOB.
                foreach (var (user, card) in new[] { (1, 12345ul), (1, 999ul), (2, 12345ul) })
                {
                    EngineRun.WaitFor(() => dorvaRia.Engine.eng.Devices[0].Actions == null, "the reader's sync", 30);
                    e.StartEnrolment(11, user);
                    e.Readers[0].Card(card);
                    e.WaitFor("CARDENROLLING_FB", 0, 30);
                }
                Assert.Equal(new[] { 999ul, 12345ul }, EngineRun.Stored()["Users"].Select(u => (ulong)u["RFID2"]));
                Assert.DoesNotContain(e.Values("LOG_MUX"), l => l.Contains("already assigned"));
            }
        }

        [Fact]
        public void FunctionMasksFollowAreSavedWithUniqueFunctionsAndAFingerIsDeleted()
        {
            EngineRun.Clean();
            EngineRun.Store(one, EngineRun.User(1, "ALICE", one, new Dictionary<int, ulong> { { 0, 1 }, { 3, 6 } }, 777));    // a card with no record
            using (var e = new EngineRun())
            {
                e.Set("SELECTUSER", 1);
                e.WaitFor("FINGERITEMS", 3);
                e.Set("SELECTFINGER", 1);
                e.WaitFor("FUNCTIONS_SET_FB", 1);
                e.Set("FUNCTIONS_TOG", 2);
                e.WaitFor("FUNCTIONS_SET_FB", 3);
                e.Set("FUNCTIONS_SET", 12);
                e.WaitFor("FUNCTIONS_SET_FB", 12);
                e.Set("FUNCTIONUNIQUE_MASK", 4);
                e.Press("SAVEFINGER");
                EngineRun.WaitFor(() => (int)EngineRun.Stored()["Users"][0]["Fingers"][0]["FunctionMask"] == 12, "the saved mask");
                Assert.Equal(2, (int)EngineRun.Stored()["Users"][0]["Fingers"][3]["FunctionMask"]);

                e.Press("DELETEFINGER");
                e.WaitFor("FINGERITEMS", 2);
                Assert.Equal(JTokenType.Null, EngineRun.Stored()["Users"][0]["Fingers"][0].Type);
                Assert.False(File.Exists(Path.Combine(EngineRun.Dir, "-256.dat")));
            }
        }

        /// <summary>
        /// A commissioned reader holding ALICE's synced fingers and card, polled.
        /// </summary>
        private static EngineRun polledReaderWithAlice(Dictionary<int, ulong> fingers)
        {
            EngineRun.Clean();
            EngineRun.Store(one, EngineRun.User(1, "ALICE", one, fingers, 777));
            var e = new EngineRun(EngineRun.Serial1);
            e.Commission(1);
            e.Sync();
            e.Set("POLL", 1);
            return e;
        }

        [Fact]
        public void AScanShowsTheUserAndMaskAndAnUnknownPrintLocks()
        {
            using (var e = polledReaderWithAlice(new Dictionary<int, ulong> { { 0, 5 }, { 10, 1 } }))
            {
                e.Readers[0].Finger("ALICE-0");
                e.WaitFor("LASTSCAN$", "ALICE");
                Assert.Equal("5", e.Last("DEVICESCANMASK[1]"));
                Assert.Equal("1", e.Last("SCANISSUCCESS_FB"));
                e.Readers[0].Card(777);
                e.WaitFor("SCANISCARD_FB", 1);
                e.Readers[0].Finger("stranger");
                e.WaitFor("LASTSCAN$", "UNKNOWN");
                Assert.Equal(new[] { "5", "1", "0" }, e.Values("DEVICESCANMASK[1]"));
                Assert.Equal("0", e.Last("SCANISSUCCESS_FB"));
                EngineRun.WaitFor(() => e.Readers[0].Led == 27, "the red LED");
            }
        }

        [Fact]
        public void EachScanIsLoggedPagedAndReloadedAtTheNextStart()
        {
            EngineRun.Clean();
            EngineRun.Store(one);
            var old = Path.Combine(EngineRun.Dir, "EntryLog" + DateTime.Now.AddMonths(-1).ToString("yyMM") + ".txt");
            File.WriteAllLines(old, Enumerable.Range(1, 20).Select(n => "line " + n));
            using (var e = new EngineRun(EngineRun.Serial1))
            {
                e.WaitFor("LOGHASPREV_FB", 1);
                Assert.Null(e.Last("LOGHASNEXT_FB"));
                e.Press("LOGFIRST");
                e.WaitFor("LOGHASNEXT_FB", 1);
                e.WaitFor("LOGHASPREV_FB", 0);
                e.Press("LOGNEXT");
                e.WaitFor("LOGHASPREV_FB", 1);
                Assert.Contains(">line 2<", e.Values("LOG_MUX")[e.Values("LOG_MUX").Count - 15]);
                e.Press("LOGLAST");
                e.WaitFor("LOGHASNEXT_FB", 0);

                e.Set("POLL", 1);
                e.Readers[0].Finger("stranger");
                EngineRun.WaitFor(() => e.Last("LOG_MUX").Contains("LOCK!"), "the scan's log line");
            }
            var now = Path.Combine(EngineRun.Dir, "EntryLog" + DateTime.Now.ToString("yyMM") + ".txt");
            Assert.Contains("LOCK!", File.ReadAllText(now));
            using (var e = new EngineRun())
            {
                EngineRun.WaitFor(() => e.Values("LOG_MUX").Count >= 15, "the log page");
                var page = e.Values("LOG_MUX").Take(15).ToList();
                Assert.Contains(">line 20<", page[13]);
                Assert.Contains("LOCK!", page[14]);
            }
        }

        [Fact]
        public void SyncLeavesTheReaderWithExactlyTheEnabledFingersAndCardsOfItsUsers()
        {
            EngineRun.Clean();
            EngineRun.Store(one,
                EngineRun.User(1, "ALICE", one, new Dictionary<int, ulong> { { 0, 1 }, { 1, 0 }, { 10, 1 } }, 777),
                EngineRun.User(2, "BOB", new string[0], new Dictionary<int, ulong> { { 0, 1 } }));
            using (var e = new EngineRun(EngineRun.Serial1))
            {
                var r = e.Readers[0];
                r.Handle(dorvaRia.Protocol.ServerCmd.AddFinger, 0x920, 0, Readers.Reader.Print("gone"));
                r.Handle(dorvaRia.Protocol.ServerCmd.AddFinger, 0x200, 0, Readers.Reader.Print("BOB-0"));
                e.Sync();
                Assert.Equal(new uint[] { 0x100, 0x1F0 }, r.Records.Keys);
                Assert.Equal(Readers.Reader.Print("ALICE-0"), r.Templates[0x100]);
                Assert.Equal(new Dictionary<uint, ulong> { { 0x1D0, 777 } }, r.Cards);
            }
        }
    
        [Fact]
        public void ConsoleCommandsActOnTheEngineAndAnswer()
        {
            EngineRun.Clean();
            EngineRun.Store(one);
            using (var console = new ConsoleCapture())
            using (var e = new EngineRun(EngineRun.Serial1, EngineRun.Serial2))
            {
                e.Set("CMD$", "UserAdd Carol\rUserSetSchedule 1 62 800 1700\rUserGetSchedule 1\rUserList\rDeviceList");
                console.WaitFor("days: 62 fromHHSS: 800 toHHSS: 1700");
                console.WaitFor("Carol id[1] dev[0] RFID[0]");
                console.WaitFor("1: bus[0] ser[" + EngineRun.Serial1 + "] name[Door1]");
                e.Set("CMD$", "DeviceAdd 0 " + EngineRun.Serial2 + " Door2");
                EngineRun.WaitFor(() => e.Readers[1].CouplingCode.Any(b => b != 0), "the added reader commissioned", 40);
                Assert.Equal(2, EngineRun.Stored()["Devices"].Count());

                e.Press("REFRESHDATA");
                e.Set("SELECTDEVICE", 2);
                e.Set("DEVICENAME_EDIT", "Gate");
                e.WaitFor("CURDEVOK", 1);
                e.Press("SAVEDEVICE");
                EngineRun.WaitFor(() => (string)EngineRun.Stored()["Devices"][1]["Name"] == "Gate", "the new name");
            }
        }

        [Fact]
        public void ProgramControlsRebootCancelTraceAndRelayFeedback()
        {
            EngineRun.Clean();
            EngineRun.Store(one, EngineRun.User(1, "ALICE", one));
            using (var console = new ConsoleCapture())
            using (var e = new EngineRun(EngineRun.Serial1))
            {
                var r = e.Readers[0];
                e.Press("REBOOT");
                console.WaitFor("PROGRESet -P:3");
                e.Set("DEVICERELAY_FB[1]", 1);
                EngineRun.WaitFor(() => r.Led == 21 && r.LedTime == 6000, "the relay LED");
                e.Set("DEVICERELAY_FB[1]", 0);
                EngineRun.WaitFor(() => r.Led == 13, "the relay LED off");

                e.Set("DEBUG", 1);
                e.Set("TRIPLEENROLLOFF", 1);
                e.StartEnrolment(1);
                Assert.Contains("SetStateNormal nData1[204] nData2[32]", console.ToString());
                Assert.Contains("SND 2684354561->" + r.FSID, console.ToString());
                e.Set("DEBUG", 0);

                console.WaitFor("Default/Enrolling");    // cancel between the reader's answers
                e.Press("CANCELALL");
                e.WaitFor("FINGERENROLLING_FB", 0);
                EngineRun.WaitFor(() => !r.Enrolling && r.LedTime == uint.MaxValue, "the reader set back to normal");
            }
        }

        [Fact]
        public void AKeyTypedInIsStoredButLeavesTheReaderUnlicensedAndItStopsAfterItsFreeTime()
        {
            EngineRun.Clean();
            EngineRun.Store(one);
            using (var errors = new ConsoleCapture(true))
            using (var e = new EngineRun(EngineRun.Serial1))
            {
                var dev = dorvaRia.Engine.eng.Devices[0];
                Assert.InRange(dev.DeviceFail, DateTime.Now.AddMinutes(59), DateTime.Now.AddMinutes(60));
                e.Set("SELECTDEVICE", 1);
                e.WaitFor("CURDEVICE_FB", 1);
                Assert.Equal("1", e.Last("CURDEVLICNOK"));
                e.Set("DEVICELICENSE_EDIT", "ABCDEFGHJKLMNPQR");
                e.WaitFor("DEVICELICENSE_FB", "ABCDEFGHJKLMNPQR");
                e.Press("SAVEDEVICE");
                EngineRun.WaitFor(() => (string)EngineRun.Stored()["Devices"][0]["Lic"] == "ABCDEFGHJKLMNPQR", "the stored key");
                Assert.Equal("ABCDEFGHJKLMNPQR", File.ReadAllText(Path.Combine(EngineRun.Dir, "Key2Lic" + EngineRun.Serial1 + ".txt")));
                EngineRun.WaitFor(() => e.Values("DEVICESER_MUX").Count == 2, "the refresh");
                Assert.All(e.Values("DEVICESER_MUX"), s => Assert.EndsWith("***UNLICENSED***", s));
                Assert.Null(e.Last("LICOK_MASK"));
                Assert.NotEqual(DateTime.MaxValue, dev.DeviceFail);

                // The free minutes end: the reader is served no more.
                Assert.NotEmpty(e.Values("TX$"));
                dev.DeviceFail = DateTime.Now;
                errors.WaitFor("callerio no license", 15);
                var sent = e.Values("TX$").Count;
                e.Set("POLL", 1);
                System.Threading.Thread.Sleep(2000);
                Assert.Equal(sent, e.Values("TX$").Count);
            }
        }

        [Fact]
        public void OtherModulesGetTheScanAndTheToggledFunctionsIn64Bits()
        {
            using (var e = polledReaderWithAlice(new Dictionary<int, ulong> { { 0, 1ul | 1ul << 40 } }))
            {
                uint[] scan = null, functions = null;
                var door = new dorvaRia.Door64_cl { CsLastScan = (m0, m1) => scan = new[] { m0, m1 } };
                door.Init(1);
                var fun = new dorvaRia.Fun64_cl { CSFingerFun64 = (m0, m1) => functions = new[] { m0, m1 } };
                fun.Init();
                e.Readers[0].Finger("ALICE-0");
                EngineRun.WaitFor(() => scan != null && scan.SequenceEqual(new uint[] { 1, 256 }), "Door64_cl.CsLastScan");
                e.Set("SELECTUSER", 1);
                e.Set("SELECTFINGER", 1);
                EngineRun.WaitFor(() => functions != null, "Fun64_cl.CSFingerFun64");
                fun.TogFunctionMask(41);
                Assert.Equal(new uint[] { 1, 0 }, functions);
                fun.TogFunctionMask(2);
                Assert.Equal(new uint[] { 3, 0 }, functions);
            }
        }
    }
}
