using System;
using System.Collections.Generic;
using System.Linq;
using dorvaRia;
using dorvaRia.Protocol;
using Readers;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules and error paths that the engine's work rests on.
    /// </summary>
    public class RuleTests
    {
        private static readonly string[] one = { EngineRun.Serial1 };

        [Fact]
        public void LoadDropsAStoredDeviceOrUserThatRepeatsAnother()
        {
            EngineRun.Clean();
            EngineRun.Store(new[] { EngineRun.Serial1, EngineRun.Serial1 }, EngineRun.User(1, "ALICE", one), EngineRun.User(1, "ALICE2", one));
            using (var e = new EngineRun(EngineRun.Serial1))
            {
                e.WaitFor("USERITEMS", 1);
                Assert.Equal("1", e.Last("DEVICEITEMS"));
                Assert.Single(EngineRun.Stored()["Devices"]);
                Assert.Single(EngineRun.Stored()["Users"]);
            }
        }

        [Fact]
        public void ADeviceNeedsAWellFormedFreeSerialAndAFreeName()
        {
            EngineRun.Clean();
            EngineRun.Store(one);
            using (var e = new EngineRun())
            {
                e.Press("NEWDEVICE");
                e.Set("DEVICENAME_EDIT", "DOOR1");                  // taken, in another case
                e.Set("DEVICESERIAL_EDIT", EngineRun.Serial2);
                e.WaitFor("DEVICESERIAL_FB", EngineRun.Serial2);
                e.Set("DEVICENAME_EDIT", "Door2");
                e.WaitFor("CURDEVOK", 1);
                foreach (var serial in new[] { "FPREAD01AB1234", EngineRun.Serial2, "FPREAD0102123", EngineRun.Serial2, EngineRun.Serial1 })
                {
                    e.Set("DEVICESERIAL_EDIT", serial);
                    e.WaitFor("DEVICESERIAL_FB", serial);
                }
                Assert.Equal(new[] { "1", "0", "1", "0", "1", "0" }, e.Values("CURDEVOK"));
            }
        }

        [Fact]
        public void DevicesAreReorderedDeletedAndReset()
        {
            EngineRun.Clean();
            EngineRun.Store(new[] { EngineRun.Serial1, EngineRun.Serial2 });
            using (var e = new EngineRun(EngineRun.Serial1, EngineRun.Serial2))
            {
                e.Set("SELECTDEVICE", 2);
                e.WaitFor("CURDEVICE_FB", 2);
                e.Set("CDEVICESETIX", 1);
                EngineRun.WaitFor(() => e.Values("DEVICENAME_MUX").Skip(2).SequenceEqual(new[] { "Door2", "Door1" }), "the new order");
                Assert.Equal(EngineRun.Serial2, (string)EngineRun.Stored()["Devices"][0]["Serial"]);

                var deleted = Engine.eng.Devices[0];
                e.Set("SELECTDEVICE", 1);
                e.WaitFor("CURDEVICE_FB", 1);
                e.Press("DELETEDEVICE");
                e.WaitFor("DEVICEITEMS", 1);
                Assert.Equal(new[] { EngineRun.Serial1 }, EngineRun.Stored()["Devices"].Select(d => (string)d["Serial"]));
                EngineRun.WaitFor(() => !deleted.DeviceThread.Running, "the deleted reader's reboot and removal", 20);

                e.Set("SELECTDEVICE", 0);
                e.Set("SELECTDEVICE", 1);
                e.WaitFor("DEVICESERIAL_FB", EngineRun.Serial1);
                e.Press("RESETDEVICE");
                EngineRun.WaitFor(() => e.Readers[0].CouplingCode.Any(b => b != 0), "the reset reader commissioned", 40);
                EngineRun.WaitFor(() => e.Values("SYNC_FB").LastOrDefault() == "0" && Engine.eng.Devices[0].Actions == null, "its sync", 40);
            }
        }

        [Fact]
        public void AUserNeedsAFreeNameAndTheTogglesFlipOneDeviceOrDay()
        {
            EngineRun.Clean();
            EngineRun.Store(new[] { EngineRun.Serial1, EngineRun.Serial2 }, EngineRun.User(1, "ALICE", one));
            using (var e = new EngineRun())
            {
                foreach (var name in new[] { "Bob", "alice", "Bob", "" })
                {
                    e.Set("USERNAME_EDIT", name);
                    e.WaitFor("USERNAME_FB", name);
                }
                Assert.Equal(new[] { "1", "0", "1", "0" }, e.Values("CURUSROK"));
                e.Set("SELECTUSER", 1);
                e.WaitFor("CURUSROK", 1);
                e.Set("USERNAME_EDIT", "ALICE");                      // a user keeps its own name
                e.WaitFor("USERNAME_FB", "ALICE");
                Assert.Equal("1", e.Last("CURUSROK"));

                e.Set("CUDEVICESTOG", 2);
                e.WaitFor("CUDEVICESMASK_FB", 3);
                e.Set("CUDAYSTOG", 1);
                e.WaitFor("CUDAYS_FB", 126);
                e.Press("CUALLDAY_TOG");
                e.WaitFor("CUALLDAY_FB", 0);
                e.Press("SAVEUSER");
                EngineRun.WaitFor(() => (int)EngineRun.Stored()["Users"][0]["DaysFlag"] == 126, "the saved user");
                var u = EngineRun.Stored()["Users"][0];
                Assert.Equal(new[] { EngineRun.Serial1, EngineRun.Serial2 }, u["Devices"].Select(d => (string)d));
                Assert.Equal(0, (int)u["AllDay"]);
            }
        }

        [Fact]
        public void ACardTakenByAnotherUserIsRefused()
        {
            EngineRun.Clean();
            EngineRun.Store(one, EngineRun.User(2, "BOB", one), EngineRun.User(1, "ALICE", one, new Dictionary<int, ulong> { { 10, 1 } }, 12345),
                EngineRun.User(3, "CAROL", one, null, 12345));         // repeats ALICE's card: dropped at load
            using (var e = new EngineRun(EngineRun.Serial1))
            {
                e.WaitFor("USERITEMS", 2);
                e.StartEnrolment(11);                                   // for BOB, first in the list
                e.Readers[0].Card(12345);
                e.WaitFor("CARDENROLLING_FB", 0, 30);
                EngineRun.WaitFor(() => e.Values("LOG_MUX").Any(l => l.Contains("RFID 12345 already assigned to user ALICE")), "the refusal in the log");
                var users = EngineRun.Stored()["Users"];
                Assert.Equal(0ul, (ulong)users[0]["RFID2"]);
                Assert.Equal(12345ul, (ulong)users[1]["RFID2"]);
            }
        }

        [Fact]
        public void TheScheduleAllowsItsDaysOverMidnightAllDayAndWhenFromIsTo()
        {
            EngineRun.Clean();
            using (var e = new EngineRun())
            {
                var monday = new DateTime(2026, 12, 14);
                e.Set("CMD$", "UserAdd night\rUserSetSchedule 1 2 2200 600");    // Mondays, 22:00 to 06:00
                EngineRun.WaitFor(() => Engine.eng.GetUser(1) != null && Engine.eng.GetUser(1).CanEnter(monday.AddHours(23)), "the schedule");
                var user = Engine.eng.GetUser(1);
                Assert.True(user.CanEnter(monday.AddHours(5)));
                Assert.False(user.CanEnter(monday.AddHours(12)));
                Assert.False(user.CanEnter(monday.AddDays(1).AddHours(23)));
                e.Set("CMD$", "UserSetSchedule 1 2 800 800");
                EngineRun.WaitFor(() => user.CanEnter(monday.AddHours(3)), "from = to: the whole day");

                e.Set("CMD$", "UserSetSchedule 1 2 800 1700");
                e.Press("REFRESHDATA");
                e.Set("SELECTUSER", 1);
                e.WaitFor("CUFROMHHMM_FB", 800);
                e.Press("CUALLDAY_SET");
                e.Press("SAVEUSER");
                EngineRun.WaitFor(() => user.CanEnter(monday.AddHours(20)), "all day");
                Assert.False(user.CanEnter(monday.AddDays(2).AddHours(12)));
            }
        }

        [Fact]
        public void AKnownPrintLocksOffItsUsersReaderOrOutsideTheirDays()
        {
            EngineRun.Clean();
            EngineRun.Store(one, EngineRun.User(1, "ALICE", one, new Dictionary<int, ulong> { { 0, 1 } }),
                EngineRun.User(2, "BOB", new string[0], new Dictionary<int, ulong> { { 0, 1 } }));
            using (var e = new EngineRun(EngineRun.Serial1))
            {
                var r = e.Readers[0];
                e.Commission(1);
                e.Sync();
                r.Handle(ServerCmd.AddFinger, 0x200, 0, Reader.Print("BOB-0"));    // left from before
                var otherDays = 127 & ~(1 << (int)DateTime.Now.DayOfWeek);
                e.Set("CMD$", "UserSetSchedule 1 " + otherDays + " 0 0");
                EngineRun.WaitFor(() => !Engine.eng.GetUser(1).CanEnter(DateTime.Now), "the new days");
                e.Set("POLL", 1);
                r.Finger("BOB-0");
                e.WaitFor("LASTSCAN$", "BOB");
                r.Finger("ALICE-0");
                e.WaitFor("LASTSCAN$", "ALICE");
                Assert.Null(e.Last("DEVICESCANMASK[1]"));
                Assert.Null(e.Last("SCANISSUCCESS_FB"));
            }
        }

        [Fact]
        public void BlocksSurviveFramingWithEscapesAndRunsAndABadCrcIsRefused()
        {
            EngineRun.Clean();
            EngineRun.Store(one);
            using (var e = new EngineRun())
            {
                var dev = Engine.eng.Devices[0];
                var buffer = new byte[] { 2, 3, 0x3F, 0x3F, 7, 7, 7, 7, 7, 2, 2, 2, 0, 1 };
                var blk = new CommunicationBlock(BlockCmd.Default, 0, 0xA0000001, dev.FSID, TerminalCmd.Check, 5, 6, buffer).GetByteArray();
                var frame = dev.Compress((byte[])blk.Clone());
                Assert.Equal(new[] { 0, frame.Length - 1 }, Enumerable.Range(0, frame.Length).Where(i => frame[i] == 2 || frame[i] == 3));
                Assert.Equal(blk.Skip(2), dev.Decompress(frame).Skip(2));

                blk[16] ^= 1;                                                   // Data1 changed, CRC kept
                var ex = Assert.ThrowsAny<Exception>(() => dev.ReceiveRaw(dev.Compress(blk)));
                Assert.Contains("CRC Error", ex.Message);
            }
        }

        [Fact]
        public void TheEntryLogPagesItsLinesAndKeepsTheNewestWhenFull()
        {
            var log = new EntryLog(5, 3);
            log.AddEntry("a", false);
            log.AddEntry("b", false);
            Assert.Equal(0, log.EntryLast());                                   // less than a page
            Assert.Equal(new[] { "a", "b", "" }, Enumerable.Range(1, 3).Select(i => log.GetLine((ushort)i)));
            foreach (var line in new[] { "c", "d", "e", "f", "g" }) log.AddEntry(line, false);
            Assert.Equal(5, log.TotEntries);
            Assert.Equal(2, log.EntryLast());                                   // only earlier lines
            Assert.Equal(new[] { "e", "f", "g" }, Enumerable.Range(1, 3).Select(i => log.GetLine((ushort)i)));
            Assert.Equal(1, log.EntryFirst());                                  // only later lines
            Assert.Equal(new[] { "c", "d", "e" }, Enumerable.Range(1, 3).Select(i => log.GetLine((ushort)i)));
            Assert.Equal(3, log.EntryNext());
            Assert.Equal(1, log.EntryPrev());
        }

        [Fact]
        public void SyncKeepsACurrentFingerAndUploadsAChangedOne()
        {
            EngineRun.Clean();
            var probe = new Reader(EngineRun.Serial1, 1);
            probe.Handle(ServerCmd.AddFinger, 0x100, 0, Reader.Print("ALICE-0"));
            EngineRun.Store(one, EngineRun.User(1, "ALICE", one, new Dictionary<int, ulong> { { 0, 1 }, { 1, 1 } }, 0,
                new Dictionary<int, uint> { { 0, probe.Records[0x100][1] } }));
            using (var e = new EngineRun(EngineRun.Serial1))
            {
                var r = e.Readers[0];
                r.Handle(ServerCmd.AddFinger, 0x100, 0, Reader.Print("ALICE-0"));
                r.Handle(ServerCmd.AddFinger, 0x110, 0, Reader.Print("an older print"));
                r.Records[0x100][0] = r.Records[0x110][0] = 1;                 // a time that an upload rewrites
                e.Sync();
                Assert.Equal(1u, r.Records[0x100][0]);
                Assert.NotEqual(1u, r.Records[0x110][0]);
                Assert.Equal(Reader.Print("ALICE-1"), r.Templates[0x110]);
                Assert.Equal(new uint[] { 0x100, 0x110, 0x1F0 }, r.Records.Keys);
            }
        }

        /// <summary>
        /// A loop that calls TryStart from its own thread when asked.
        /// </summary>
        private class Loop : dorvaRia.Controller.CThreadLoop
        {
            public volatile bool StartAgain;
            public bool? StartedAgain;
            public Loop() : base("test") { }
            protected override void loop()
            {
                if (StartAgain) { StartAgain = false; StartedAgain = TryStart(); }
            }
        }

        [Fact]
        public void AThreadLoopRunsOnceHoweverOftenItIsStartedAndAStopHolds()
        {
            var loop = new Loop();
            Assert.True(loop.TryStart());
            Assert.False(loop.TryStart());                                  // before its thread runs
            loop.StartAgain = true;                                         // from its own thread
            EngineRun.WaitFor(() => loop.StartedAgain.HasValue, "the loop's own start");
            Assert.False(loop.StartedAgain.Value);
            loop.Stop();
            System.Threading.Thread.Sleep(500);
            Assert.False(loop.Running);
        }

        [Fact]
        public void AnUnknownCommandPrintsTheHelpAndABadArgumentStopsOnlyItsCommand()
        {
            EngineRun.Clean();
            using (var console = new ConsoleCapture())
            using (var errors = new ConsoleCapture(true))
            using (var e = new EngineRun())
            {
                e.Set("CMD$", "Frobnicate");
                console.WaitFor("calleRio: calleRio Commands:");
                Assert.Contains("UserAdd: UserAdd name", console.ToString());
                e.Set("CMD$", "UserGetSchedule x\rUserAdd dave\rUserList");
                errors.WaitFor("ConsoleCmd(UserGetSchedule x)");
                console.WaitFor("dave id[1]");
            }
        }
    }
}
