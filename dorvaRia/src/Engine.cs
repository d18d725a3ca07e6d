/*
 * Runs the access-control engine. One instance builds a console command table, loads devices and
 * users from the stored database, and turns console, SIMPL and device events into activities
 * queued on each device. Devices sit in a list whose position must equal each model's DeviceIx,
 * and public ix arguments are 1-based positions in that list; 0 means every device where doDevice
 * is called with multi set. Users live in a dictionary keyed by user ID and guarded by lockUsers,
 * with a parallel lookup by RFID card. Load must run after the delegates are wired, because it
 * creates the bus, database and entry log that the other methods use.
 */
using System;
using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronIO;
using Crestron.SimplSharp.Reflection;					// For Reflection
using System.Linq;
using System.Collections.Generic;
using dorvaRia.Model;
using dorvaRia.Controller;
using dorvaRia.Protocol;

namespace dorvaRia
{
/// <summary>
/// The constructor stores itself in the static eng, and _deviceAdd reads eng.Buses, so one live
/// Engine is expected at a time.
/// </summary>
public class Engine : PBase
    {
    public const double POLL_MS = 800;
    public const double TIMEOUT_MS = 10000;
    public const double RESPONCE_TIMEOUT_MS = 1000;
    public const double RESPONCE_TIMEOUT_SHORT_MS = 200;
    public const int PRM_REPORT_TIMEOUTS = 10;
    public const double PRM_MAX_TIMEOUT_NEXT_TRY_MS = 15000;
    public const int PRM_SHORT_QUERIES_NUM = 3;
    public const ushort DEFAULT_ENROLL_TIMEOUT_MS = 30000;
    public const bool DEFAULT_TRIPLE_ENROLL = true;
    public const int FREE_HRS = 1;
    public const uint BUFFER_SIZE = 204;
    public const int MAX_FINGER_TEMPLATES = 100;
    /// <summary>
    /// Also serves as the trace length that Trace sets when given 1.
    /// </summary>
    public const int MAX_LOG_ERRORS = 50;
    public const int MAX_TX_RETRIES = 5;
    public const double DEVICE_FREE_MINS = 60;
    public const ushort DEVICE_SER_LEN = 14;
    public const ushort DEVICE_LIC_LEN = 16;

    /// <summary>
    /// Storage folder under the application root, created by the constructor when absent; FileDB
    /// names a file inside it.
    /// </summary>
    public static readonly String DIR = Directory.GetApplicationRootDirectory() + @"\User\calleRio\";
    public static readonly String FileDB = DIR + @"calleRioData.txt";

    public bool ENCRYPT = true;
    /// <summary>
    /// Inverted view of ENCRYPT for SIMPL and the console: 0 keeps encryption on, and any nonzero
    /// value turns it off, so "EncOff 1" sets ENCRYPT false.
    /// </summary>
    public ushort Encryption_off
        {
        get { return (ushort)(ENCRYPT ? 0 : 1); }
        set { ENCRYPT = value == 0; }
        }

    public ushort DateFrmt { get; private set; }

    /// <summary>
    /// Ten fixed slots indexed by DeviceIx; _enter calls a slot only when DeviceIx is below the
    /// array length and the slot is non-null, so devices past the tenth get no door callback.
    /// </summary>
    internal Door64_cl[] Doors64 = new Door64_cl[10];
    /// <summary>
    /// Element i must carry Model.DeviceIx == i; CheckSortDevices, DeviceNewIx and DeviceDelete
    /// restore that, and public methods reach a device with Devices[ix - 1].
    /// </summary>
    public readonly List<CDevice> Devices = new List<CDevice>();
    /// <summary>
    /// Keyed by MUser.UserID; GetUser, Load, UserAdd and UserDelete touch it under lockUsers.
    /// </summary>
    public readonly Dictionary<uint, CUser> Users = new Dictionary<uint, CUser>();
    /// <summary>
    /// Card number to user model; Load skips cards of 0, so 0 is treated as having no card.
    /// </summary>
    internal readonly Dictionary<ulong, MUser> RFIDs = new Dictionary<ulong, MUser>();
    public readonly CCriticalSection lockUsers = new CCriticalSection();
    readonly CCriticalSection lockLog = new CCriticalSection();

    public CDevice GetDevice(string ser)
        {
        // Returns the first device whose serial matches exactly, or null when none does.
        return Devices.FirstOrDefault(d => d.Model.Serial == ser);
        }

    public CUser GetUser(uint userID)
        {
        // ID 0 never names a user, because UserAdd starts numbering at 1.
        if (userID == 0) return null;
        CUser usr = null;

        try
            {
            lockUsers.Enter();
            // TryGetValue leaves usr null for an unknown ID; callers such as DeviceRemoveUser then
            // fail inside their own try and only log it.
            Users.TryGetValue(userID, out usr);
            }
        catch (Exception e) { Utils.ErrorLogException("Engine.GetUser", e); }
        finally { lockUsers.Leave(); }

        return usr;
        }

    public ushort FunctionUnique_mask { get; set; }

    public readonly ConsoleCmd callerioCmds;
    public static Engine eng = null;

    internal Fun64_cl Fun64;
    internal MDatabase DB;
    internal CBus[] Buses;
    public readonly CEngineThread EngineThread;

    bool _lastEnrollState;
    public EntryLog ELog;

    public Engine()
        {
        var appVersion = Assembly.GetExecutingAssembly().GetName();
        // Logs the assembly name and version once at startup.
        Utils.ErrorLogNoticeFormatted("*** Started callerio Engine {0} v{1} ***", appVersion.Name, appVersion.Version);

        // The engine thread starts before eng is set; Enter and LogEntry later post work to it
        // through Invoke.
        EngineThread = new CEngineThread(this);
        EngineThread.TryStart();

        Utils.LogDebugOn = true;
        // Published statically so code holding no reference, such as _deviceAdd's bus check, can
        // reach this instance.
        eng = this;


        doCatch(() =>
            {
            if (!Directory.Exists(DIR)) Directory.CreateDirectory(DIR);
            }, "Checking/Creating directory");

        // Defaults: a 30000 ms enroll timeout and TripleEnroll = 1, both changeable later through
        // their properties or the console.
        EnrollTimeoutMS = DEFAULT_ENROLL_TIMEOUT_MS;
        TripleEnroll = DEFAULT_TRIPLE_ENROLL ? (ushort)1 : (ushort)0;

        // Empty delegates let the engine raise these events before SIMPL wires them without a null
        // check. CsConTX and CsTX1 get no default, so Load tests CsConTX for null.
        CsLastScan = delegate { };
        CsLogEntry = delegate { };
        CsEnrollChange = delegate { };
        CsDeviceSyncChange = delegate { };

        // Each Add registers a keyword, help text and a handler that receives the rest of the line
        // as its argument text; CmdRX dispatches to it through Act.
        callerioCmds = new ConsoleCmd("calleRio", "calleRio Commands:", null);

        // Replies through CsConTX, so it needs that delegate set.
        callerioCmds.Add("deviceplatform", "DevicePlatform", s => CsConTX(CrestronEnvironment.DevicePlatform.ToString()));

        callerioCmds.Add("Trace", "Trace 0|1", a => Trace(ushort.Parse(a)));
        callerioCmds.Add("EncOff", "EncOff 0|1", a => Encryption_off = ushort.Parse(a));
        callerioCmds.Add("Reboot", "Trace 0|1", a => Reboot(ushort.Parse(a)));
        callerioCmds.Add("TripleEnroll", "TripleEnroll 0|1", a => TripleEnroll = ushort.Parse(a));

        callerioCmds.Add("DeviceGetState", "DeviceGetState ix trxid encid", a =>
                                                                            {
                                                                            // The arguments are split on single spaces and
                                                                            // parsed as ushort; a missing or non-numeric value
                                                                            // throws, and CmdRX catches and logs it.
                                                                            var parms = a.Split(' ').Take(3).Select(n => ushort.Parse(n)).ToArray();
                                                                            DeviceGetState(parms[0], parms[1], parms[2]);
                                                                            });
        callerioCmds.Add("DeviceGetVersion", "DeviceGetVersion ix", a => DeviceGetVersion(ushort.Parse(a)));
        callerioCmds.Add("DeviceSetCC", "DeviceSetCC ix", a => DeviceSetCC(ushort.Parse(a)));
        callerioCmds.Add("DeviceNewEncryption", "DeviceNewEncryption ix encid", a =>
                                                                                {
                                                                                var parms = a.Split(' ').Take(2).Select(n => ushort.Parse(n)).ToArray();
                                                                                DeviceNewEncryption(parms[0], parms[1]);
                                                                                });
        // The name is the third space-separated word, so a name that contains a space is cut off
        // at that space.
        callerioCmds.Add("DeviceAdd", "DeviceAdd bus serial name", a =>
                                                                {
                                                                var parms = a.Split(' ');
                                                                DeviceAdd(ushort.Parse(parms[0]), parms[1], parms[2]);
                                                                });
        callerioCmds.Add("DeviceAddFinger", "DeviceAddFinger devIx userIx fingerIx", a =>
                                                                                    {
                                                                                    var parms = a.Split(' ').Take(3).Select(n => ushort.Parse(n)).ToArray();
                                                                                    DeviceAddFinger(parms[0], parms[1], parms[2]);
                                                                                    });
        callerioCmds.Add("DeviceDelete", "DeviceDelete ix", a => DeviceDelete(ushort.Parse(a)));
        callerioCmds.Add("DeviceList", "DeviceList", a =>
                                                {
                                                var len = DeviceGetLen();
                                                // Prints 1-based indexes, the same ones every Device
                                                // command takes.
                                                for (ushort i = 1; i <= len; i++)
                                                    {
                                                    CrestronConsole.ConsoleCommandResponse(DeviceGetFormatted(i, "{0}: bus[{1}] ser[{2}] name[{3}]\r\n"));
                                                    }
                                                });
        callerioCmds.Add("DeviceCancelActions", "DeviceCancelActions ix", a => DeviceCancelActions(ushort.Parse(a)));
        callerioCmds.Add("DeviceReboot", "DeviceReboot ix", a => DeviceReboot(ushort.Parse(a)));
        callerioCmds.Add("DeviceSetLic", "DeviceSetLic ix license", a =>
                                                                    {
                                                                    var parms = a.Split(' ');
                                                                    DeviceSetLic(ushort.Parse(parms[0]), parms[1]);
                                                                    });
        callerioCmds.Add("DeviceCommission", "DeviceCommission ix", a => DeviceCommission(ushort.Parse(a)));
        callerioCmds.Add("DeviceSync", "DeviceSync ix", a => DeviceSync(ushort.Parse(a)));
        callerioCmds.Add("DeviceReset", "DeviceReset ix", a => DeviceReset(ushort.Parse(a)));
        // Passes multi = false, so ix 0 reaches Devices[-1], throws, and is logged instead of
        // checking every device.
        callerioCmds.Add("DeviceCheckDB", "DeviceCheckDB ix", a => doDevice(ushort.Parse(a), d =>
                                                                                    {
                                                                                    var acts = new CActivityItems(d);
                                                                                    acts.AddDatabaseCheck();
                                                                                    d.Enqueue(acts.ToArray());
                                                                                    }, false, "DeviceCheckDB " + a));
        callerioCmds.Add("DevicePoll", "DevicePoll ix 0|1", a =>
                                                            {
                                                            var parms = a.Split(' ').Take(2).Select(n => ushort.Parse(n)).ToArray();
                                                            DevicePoll(parms[0], parms[1]);
                                                            });
        // Order is device index, user ID, finger index; DeviceRemoveUser resolves the finger
        // through the user's GetUFR.
        callerioCmds.Add("DeviceRemoveUser", "DeviceRemoveUser devIx userIx fingerIx", a =>
                                                            {
                                                            var parms = a.Split(' ').Take(3).Select(n => ushort.Parse(n)).ToArray();
                                                            DeviceRemoveUser(parms[0], parms[1], parms[2]);
                                                            });

        callerioCmds.Add("UserAdd", "UserAdd name", a => UserAdd(a));
        callerioCmds.Add("UserList", "UserList", a =>
                                                {
                                                // Prints each user's ToString line in dictionary
                                                // order.
                                                foreach (var usr in Users.Values)
                                                    {
                                                    CrestronConsole.ConsoleCommandResponse(usr.ToString() + "\r\n");
                                                    }
                                                });
        callerioCmds.Add("UserDelete", "UserDelete ix", a => UserDelete(ushort.Parse(a)));
        callerioCmds.Add("UserAddFinger", "UserAddFinger devIx userIx fingerIx", a => 
                                                {
                                                var parms = a.Split(' ').Take(3).Select(n => ushort.Parse(n)).ToArray();
                                                UserAddFinger(parms[0], parms[1], parms[2]);
                                                });
        callerioCmds.Add("UserDeleteFinger", "UserDeleteFinger userIx fingerIx", a => 
                                                {
                                                var parms = a.Split(' ').Take(2).Select(n => ushort.Parse(n)).ToArray();
                                                UserDeleteFinger(parms[0], parms[1]);
                                                });
        callerioCmds.Add("UserAddRFID", "UserAddRFID devIx userIx", a => 
                                                {
                                                var parms = a.Split(' ').Take(2).Select(n => ushort.Parse(n)).ToArray();
                                                UserAddRFID(parms[0], parms[1]);
                                                });
        // All four values go through ushort.Parse, so a mask typed here can be at most 65535,
        // though UserSetFingerMask takes a ulong.
        callerioCmds.Add("UserSetFingerMask", "UserSetFingerMask devIx userIx fingerIx mask", a =>
                                                                                                {
                                                                                                var parms = a.Split(' ').Take(4).Select(n => ushort.Parse(n)).ToArray();
                                                                                                UserSetFingerMask(parms[0], parms[1], parms[2], parms[3]);
                                                                                                });
        callerioCmds.Add("UserGetFingerMask", "UserGetFingerMask devIx userIx fingerIx", a =>
                                                                                            {
                                                                                            var parms = a.Split(' ').Take(3).Select(n => ushort.Parse(n)).ToArray();
                                                                                            CrestronConsole.ConsoleCommandResponse("mask: {0}\r\n", UserGetFingerMask(parms[0],parms[1], parms[2]));
                                                                                            });
        callerioCmds.Add("UserSetSchedule", "UserGetFingerMask userIx days fromHHSS toHHSS", a =>
                                                                                            {
                                                                                            var parms = a.Split(' ').Take(4).Select(n => ushort.Parse(n)).ToArray();
                                                                                            UserSetSchedule(parms[0], parms[1], parms[2], parms[3]);
                                                                                            });
        callerioCmds.Add("UserGetSchedule", "UserGetSchedule userIx", a =>
                                                                            {
                                                                            var days = UserGetSchedule(ushort.Parse(a));
                                                                            // Unpacks the value that UserGetSchedule packs: days
                                                                            // sit in bits 24 and up, the start time in bits
                                                                            // 12-23 and the end time in bits 0-11. For example,
                                                                            // 3, 900 and 1730 pack to 54019778, and the shifts
                                                                            // give 3, 900 and 1730 back.
                                                                            CrestronConsole.ConsoleCommandResponse("days: {0} fromHHSS: {1} toHHSS: {2}", days >> 24, (days >> 12) & 0xfff, days & 0xfff);
                                                                            });
        }

    #region Delegates

    public DelegateString CsConTX { get; set; }
    public DelegateString CsTX1 { get; set; }
    /// <summary>
    /// Receives the 1-based device index, the low 16 bits of the access mask, the user name and the
    /// 1-based finger number, as _enter fills them.
    /// </summary>
    public DelegateLastScan CsLastScan { get; set; }
    public DelegateShort CsLogEntry { get; set; }
    public DelegateShort CsEnrollChange { get; set; }
    public DelegateShort CsDeviceSyncChange { get; set; }

    public delegate void DelegateString(SimplSharpString str);
    public delegate void DelegateShort(ushort val);
    public delegate void DelegateLastScan(ushort device, ushort mask, SimplSharpString name, ushort finger);

    public void OnEnrollChange(bool stateEnrolling, bool enrollOK, bool raiseEventConditionally)
        {
        // With raiseEventConditionally set, a repeat of the last reported state is dropped; with
        // it clear, the event is always raised and the stored state updated.
        if (raiseEventConditionally && _lastEnrollState == stateEnrolling) return;
        _lastEnrollState = stateEnrolling;
        try
            {
            CsEnrollChange(stateEnrolling ? (ushort)1 : (ushort)0);
            }
        catch (Exception e) { Utils.ErrorLogException("Engine.OnEnrollChange", e); }
        }

    public void OnDeviceSyncChange()
        {
        var bits = 0;
        // Bit i is set when Devices[i] is in sync. For example, devices 0 and 2 in sync give 0b101
        // = 5. Devices beyond the sixteenth are lost in the ushort cast.
        for (var i = 0; i < Devices.Count; i++) bits |= Devices[i].SyncState ? 1 << i : 0;
        try
            {
            CsDeviceSyncChange((ushort)bits);
            }
        catch (Exception e) { Utils.ErrorLogException("Engine.OnDeviceSyncChange", e); }
        }

    #endregion

    #region Log Entry

    /// <summary>
    /// These forward to ELog, which only Load creates, so before Load the lambda fails and getCatch
    /// gets the exception with this label.
    /// </summary>
    public ushort LogEntryFirst() { return getCatch(() => ELog.EntryFirst(), "Engine.LogEntryFirst"); }
    public ushort LogEntryPrev()  { return getCatch(() => ELog.EntryPrev(), "Engine.LogEntryPrev"); }
    public ushort LogEntryNext()  { return getCatch(() => ELog.EntryNext(), "Engine.LogEntryNext"); }
    public ushort LogEntryLast()  { return getCatch(() => ELog.EntryLast(), "Engine.LogEntryLast"); }

    public string LogGetLine(ushort ln) { return getCatch(() => ELog.GetLine(ln), "Engine.LogGetLine"); }

    public ushort LogHasPrevNext() { return getCatch(() => ELog.HasPrevNext(), "Engine.LogHasPrevNext"); }
    #endregion

    /// <summary>
    /// Set by DevicePoll(0, state); _deviceAdd copies a nonzero value into each newly added
    /// device's IsPolling.
    /// </summary>
    public ushort IsPolling { get; private set; }

    public ushort ScanDevice
        {
        get
            {
            // Clamps the stored 1-based choice into range. With 3 devices, a stored 5 gives 3 and
            // a stored 0 gives 1. With no devices, a stored 0 still gives 1, which ScanDeviceName
            // then treats as out of range.
            return (ushort)(DB.ScanDevice <= Devices.Count
                     ? (DB.ScanDevice > 0 ? DB.ScanDevice : 1)
                     : Devices.Count);
            }
        set
            {
            // Each assignment writes the whole database straight away.
            DB.ScanDevice = value;
            DB.Save();
            }
        }

    /// <summary>
    /// Returns an empty string for index 0 or one past the device count, otherwise that device's
    /// name.
    /// </summary>
    public string ScanDeviceName {     get { return (ScanDevice == 0 | ScanDevice > Devices.Count) ? "" : Devices[ScanDevice - 1].Model.Name; }    }
    
    /// <summary>
    /// Placeholder that logs an error until Load points _rx1 at bus 0's receiver.
    /// </summary>
    public Action<string> _rx1 = delegate { Utils.ErrorLogError("RX1 not initialized"); };
    /// <summary>
    /// Keeps logging an error until something assigns _rx2.
    /// </summary>
    public Action<string> _rx2 = delegate { Utils.ErrorLogError("RX2 not initialized"); };
    
    public void RX1(string str) { _rx1(str); }
    public void RX2(string str) { _rx2(str); }

    public void CmdRX(String cmds)
        {
        if (String.IsNullOrEmpty(cmds)) return;
        // Splits on CR only; the Trim then strips any LF left from CRLF pairs. Each command gets
        // its own try, so one failing line does not stop the next.
        var s = cmds.Split(new char[] { '\r' });
        foreach (var cmd in s.Select(s0 => s0.Trim()))
            {
            try
                {
                if (!String.IsNullOrEmpty(cmd))
                    callerioCmds.Act(cmd);
                }
            catch (Exception e) { Utils.ErrorLogException("Engine.CmdRX " + cmd, e); }
            }
        }

    /// <summary>
    /// Rebuilds all runtime state from disk in a fixed order: console routing, entry log, bus,
    /// database, devices, users, index repair, then a version query per device.
    /// </summary>
    public void Load(ushort logMax, ushort logPage, ushort dateFrmt)
        {
        try
            {
            // The console print is routed to CsConTX only if that delegate is set when Load runs.
            if (CsConTX != null)
                Utils.AMConsolePrintLine = msg => CsConTX(msg); 

            DateFrmt = dateFrmt;

            try
                {
                // If the entry log fails to build or load, the error is logged and Load goes on to
                // the bus and database.
                ELog = new EntryLog(logMax, logPage);
                ELog.Load();
                CsLogEntry.Invoke(ELog.HasPrevNext());
                }
            catch (Exception e) { Utils.ErrorLogException("Engine.Load.Elog", e); }

            // Bus 0 is the only bus. Its transmit lambda reads CsTX1 at send time, so CsTX1 may be
            // assigned after Load.
            Buses = new CBus[] { new CBus(0, s => CsTX1(s)) };
            // From here RX1 feeds bus 0.
            _rx1 = Buses[0].RX;

            // Clearing first makes a second Load rebuild from the database instead of adding every
            // device and user twice.
            foreach (var bus in Buses) bus.DeviceClear();
            Devices.Clear();
            RFIDs.Clear();
            Users.Clear();

            DB = MDatabase.Load();
            var changed = false;

            // Failed models are collected and removed after the loop, because removing from
            // DB.Devices while enumerating it would break the foreach. Removing them sets changed
            // so the repaired database is saved.
            var badDevices = new List<MDevice>();
            foreach (var moddev in DB.Devices)
                {
                try
                    {
                    // Throws for a bus number past Buses or a serial or name already loaded, which
                    // sends that model to badDevices.
                    _deviceAdd(moddev);
                    }
                catch (Exception e)
                    {
                    Utils.ErrorLogException("Engine.Load._deviceAdd " + moddev.Serial, e);
                    badDevices.Add(moddev);
                    changed = true;
                    }
                }
            foreach (var bad in badDevices) DB.Devices.Remove(bad);

            var badUsers = new List<MUser>();
            try
                {
                lockUsers.Enter();
                foreach (var moduser in DB.Users)
                    {
                    try
                        {
                        // Users.Add throws on a repeated UserID, and RFIDs.Add throws on a card
                        // already held. When the card add is the one that fails, the user entry
                        // added just before it must be undone too.
                        Users.Add(moduser.UserID, new CUser(moduser));
                        if (moduser.RFID != 0) RFIDs.Add(moduser.RFID, moduser);
                        }
                    catch (Exception e)
                        {
                        Utils.ErrorLogException("Engine.Load.Users.Add " + moduser.Name, e);
                        badUsers.Add(moduser);
                        // Only this user's own entries go: the ID or card it repeats stays with
                        // the user loaded first.
                        if (Users.TryGetValue(moduser.UserID, out CUser added) && added.Mod == moduser) Users.Remove(moduser.UserID);
                        if (moduser.RFID != 0 && RFIDs.TryGetValue(moduser.RFID, out MUser owner) && owner == moduser) RFIDs.Remove(moduser.RFID);
                        changed = true;
                        }
                    }
                }
            catch (Exception e) { Utils.ErrorLogException("Engine.Load.lockUsers", e); }
            finally { lockUsers.Leave(); }

            // Bad users are dropped from the database model after the lock is released.
            foreach (var bad in badUsers) DB.Users.Remove(bad);
            
            changed |= CheckSortDevices(); // Makes sure device indexes are patched.
            // A single save covers removed devices, removed users and re-indexed devices.
            if (changed) DB.Save();

            foreach (var dev in Devices)
                {
                // Each device is queued a version query, so the first traffic after Load asks
                // every device for its module version.
                var acts = new CActivityItems(dev);
                acts.AddDeviceVersion();
                dev.Enqueue(acts);
                }
            }
        catch (Exception e) { Utils.ErrorLogException("Engine.Load", e); }
        }

    public void Reboot(ushort progID)
        {
        var op = String.Empty;
        // progID 0 sends "PROGRESet -P:ALL"; any other value names that program, for example 3
        // gives "PROGRESet -P:3". The response text in op is discarded.
        CrestronConsole.SendControlSystemCommand("PROGRESet -P:" + (progID == 0 ? "ALL" : progID.ToString()), ref op);
        }

    public static bool TRACE_TXRX = false;
    public static int TRACE_TXRX_LEN = 0;

    public void Trace(ushort tr)
        {
        try
            {
            // 0 turns tracing off; 1 uses a length of MAX_LOG_ERRORS (50); any other value is the
            // length itself, for example 200 gives 200.
            TRACE_TXRX = tr != 0;
            TRACE_TXRX_LEN = tr == 1 ? MAX_LOG_ERRORS : tr;
            }
        catch (Exception e) { Utils.ErrorLogException("Engine.Trace", e); }
        }

    public ushort IsDeviceNameValid(String ser, String name)
        {
        var snm = name.ToUpper();
        // Returns 0 when another device, one with a different serial, already has this name
        // ignoring case, so a device keeping its own name still counts as valid.
        return Devices.Any(d => d.Model.Serial != ser && d.Model.Name.ToUpper() == snm) ? (ushort) 0 : (ushort) 1;
        }

    public bool CheckSortDevices() // returns changed
        {
        var ok = true;
        // Stops at the first position whose DeviceIx differs from its index; a list already in
        // order returns false with nothing written.
        for (var i = 0; i < Devices.Count && ok; i++) ok &= Devices[i].Model.DeviceIx == i;
        if (ok) return false;

        Utils.ErrorLogWarn("Adjusting Device Ixs");
        // Sorting by the stored DeviceIx keeps the relative order before renumbering to 0..n-1.
        // For example, DeviceIx values 0, 5 and 3 become devices ordered 0, 3, 5 and renumbered 0,
        // 1, 2.
        Devices.Sort((o1, o2) => o1.Model.DeviceIx.CompareTo(o2.Model.DeviceIx));
        for (var i = 0; i < Devices.Count; i++) Devices[i].Model.DeviceIx = i;
        return true;
        }

    #region DEVICE Commands

    public void DeviceSync(ushort ix)
        {
        // Multi is allowed, so ix 0 queues a sync on every device.
        doDevice(ix, dev =>
                        {
                        Utils.ErrorLogNotice("callerio DeviceSync " + dev.Model.Serial);
                        var acts = new CActivityItems(dev);
                        acts.AddDeviceSync();
                        dev.Enqueue(acts);
                        }, true, "Engine.DeviceSync " + ix);
        }

    public void DeviceDelete(ushort ix)
        {
        try
            {
            // ix is 1-based, so 0 throws here and is only logged.
            var dev = Devices[ix - 1];
            Utils.ErrorLogNotice("callerio DeviceDelete " + dev.Model.Serial);

            // Every user's data for this serial is removed before the model leaves the database,
            // so no user keeps data that refers to the removed device.
            foreach (var usr in Users.Values) doCatch(() => usr.DeleteDeviceData(dev.Model.Serial), "Engine.DeviceDelete usr.DeleteDeviceData");
            DB.Devices.Remove(dev.Model);
            // Only devices after the removed one are renumbered. For example, removing ix 2 of 4
            // leaves list positions 1 and 2 and sets their DeviceIx to 1 and 2.
            if (Devices.Remove(dev)) for (var i = ix - 1; i < Devices.Count; i++) Devices[i].Model.DeviceIx = i;
            DB.Save();

            var b = new CActivityItems(dev);
            // The device object has already left the lists, but its queue still runs: it sends a
            // reset, waits for a ready terminal reply, then takes itself off the bus and stops its
            // own thread.
            b.Add(ServerCmd.SetStateReset, 0, 0, CDevice.ZERO_BUF, (blk, d) => blk.IsTReady());
            b.Add(new CActivityItem(d =>
                    {
                    doCatch(() => d.Bus.DeviceRemove(d), "Engine.DeviceDelete Bus.DeviceRemove");
                    d.DeviceThread.Stop();                          // no need for device thread after device removed
                    return CActivityResult.OK_Next;
                    }));
            // CancelActions(false) is called on the device before the reset sequence is queued.
            dev.CancelActions(false);
            dev.Enqueue(b);
            }
        catch (Exception e) { Utils.ErrorLogException("Engine.DeviceDelete " + ix, e); }
        }

    public ushort DeviceNameExists(String name)
        {
        try
            {
            // The comparison is exact and case-sensitive, against the database models rather than
            // the live devices.
            return DB.Devices.Any(d => d.Name == name) ? (ushort)1 : (ushort)0;
            }
        catch (Exception e) { Utils.ErrorLogException("Engine.DeviceNameExists", e); }
        // On an error the name is reported as existing, so DeviceAdd refuses instead of risking a
        // duplicate.
        return 1;
        }

    /// <summary>
    /// Moves dev to list position newIx and shifts the devices between. For example, with 4
    /// devices, moving the device at 1 to 3 turns DeviceIx 2 and 3 into 1 and 2; moving the one at
    /// 3 to 1 turns 1 and 2 into 2 and 3. The list is re-sorted at the end.
    /// </summary>
    public void DeviceNewIx(CDevice dev, int newIx)
        {
        newIx = newIx < 0 ? 0 : newIx;
        int i;
        // Positions before newIx are renumbered as they stand; the shifting loops below assume
        // list order still matches DeviceIx.
        for (i = 0; i < newIx; i++) Devices[i].Model.DeviceIx = i;

        var devIx = dev.Model.DeviceIx;
        if (newIx >= devIx)
            {
            if (newIx == devIx) return;
            for (var j = devIx + 1; j <= newIx; j++) Devices[j].Model.DeviceIx = j - 1;
            }
        else for (var j = newIx; j < devIx; j++) Devices[j].Model.DeviceIx = j + 1;

        dev.Model.DeviceIx = newIx;
        // The database is sorted and saved; if SortSave reports false, a plain Save runs instead.
        if (!DB.SortSave()) DB.Save();
        Devices.Sort((d1, d2) => d1.Model.DeviceIx.CompareTo(d2.Model.DeviceIx));
        }

    public void DeviceGetState(ushort ix, ushort trxid, ushort enc)
        {
        doDevice(ix, dev =>
                        {
                        // Actions is cleared before queueing, as in the other single-command
                        // device methods.
                        dev.Actions = null;
                        var acts = new CActivityItems(dev);
                        // Builds a raw GetState block with the caller's encryption id and
                        // transaction id; the step finishes when the reply reports a ready
                        // terminal.
                        acts.Add(d => d.Send(new CommunicationBlock(BlockCmd.Default, 
                                                                    (byte)enc, 
                                                                    d.FSID, 
                                                                    d.Bus.MasterID, 
                                                                    ServerCmd.GetState, 
                                                                    trxid, 
                                                                    0, 
                                                                    CDevice.ZERO_BUF)), (blk,d) => blk.IsTReady());
                        dev.Enqueue(acts);
                        }, false, "Engine.DeviceGetState");
        }

    public void DeviceSetCC(ushort ix)
        {
        doDevice(ix, dev =>
                        {
                        dev.Actions = null;
                        var acts = new CActivityItems(dev);
                        // Writes the contact-configuration register with CDevice.CC and then
                        // queues a reboot, so the new setting is applied after the restart.
                        acts.Add(ServerCmd.SetModuleParm, (uint)RegistersAdr.ConfContact, 0, CDevice.CC, (blk, d) => blk.IsTReady());
                        acts.Add(d => d.SendReboot());
                        dev.Enqueue(acts);
                        }, false, "Engine.DeviceSetCC");
        }

    public void DeviceGetVersion(ushort ix)
        {
        doDevice(ix, dev =>
                        {
                        dev.Actions = null;
                        var acts = new CActivityItems(dev);
                        // Any reply other than a module-version answer makes the step return ERR.
                        acts.Add(ServerCmd.GetModuleVersion, 0, 0, CDevice.ZERO_BUF, (blk ,d) => blk.TCmd != TerminalCmd.VersionModule ? CActivityResult.ERR : CActivityResult.OK_Next);
                        dev.Enqueue(acts);
                        }, false, "Engine.DeviceGetState");
        }

    public void DeviceNewEncryption(ushort ix, ushort encId)
        {
        doDevice(ix, dev =>
                        {
                        dev.Actions = null;
                        var acts = new CActivityItems(dev);
                        acts.Add(ServerCmd.NewEncryption, 
                                    encId, 
                                    0, 
                                    encId == 0 ? CDevice.ZERO_BUF : Encryption.Encryptions[encId - 1].GetMethod(), 
                                    (blk, d) => blk.IsTReady());
                        dev.Enqueue(acts);
                        }, false, "Engine.DeviceSetEncryption");
        }

    public void DeviceAdd(ushort bus, String serial, String name)
        {
        try
            {
            // The name check runs before anything is built, so a duplicate name adds nothing.
            if (DeviceNameExists(name) == 1)
                {
                Utils.ErrorLogWarnFormatted("Engine.DeviceAdd Device Name [{0}] already exists!", name);
                return;
                }

            var mdev = new MDevice()
                {
                BusID = bus,
                Serial = serial,
                Name = name,
                };

            // _deviceAdd can throw on a bad bus or a duplicate serial or name before DB.Devices is
            // touched, leaving the database unchanged.
            _deviceAdd(mdev);
            DB.Devices.Add(mdev);
            DB.Save();
            // The new device is last in the list, so its 1-based index is Devices.Count.
            DeviceCommission((ushort) Devices.Count);
            }
        catch (Exception e) { Utils.ErrorLogException("Engine.DeviceAdd", e); }
        }

    internal void _deviceAdd(MDevice mdev)
        {
        Utils.ErrorLogNotice("calleRio Adding Device " + mdev.Serial);
        // Uses eng.Buses rather than this instance's Buses; both are the same object while eng
        // refers to this engine.
        if (mdev.BusID >= eng.Buses.Length) throw new ArgumentException("Invalid bus " + mdev.BusID);
        // DeviceIx is set to the current count, so a new device always goes at the end and keeps
        // the index-equals-position rule.
        mdev.DeviceIx = (ushort)Devices.Count;
        var dev = new CDevice(mdev, Buses[mdev.BusID]);
        // Serial and name must be unique here, compared exactly. A clash throws before the device
        // joins the bus or the list.
        foreach (var d0 in Devices) if (d0.Model.Serial == dev.Model.Serial | d0.Model.Name == dev.Model.Name) throw new Exception("Engine._deviceAdd duplicate device serial or name");
        dev.Bus.DeviceAdd(dev);
        dev.IsPolling = IsPolling != 0;
        Devices.Add(dev);
        }

    public ushort DeviceGetLen()
        {
        return (ushort)Devices.Count;
        }

    public String DeviceGetFormatted(ushort ix, String format0_2)
        {
        // The format gets {0} = the 1-based ix, {1} = bus, {2} = serial and {3} = name; an
        // out-of-range ix is passed to getCatch as an exception.
        return getCatch(() => String.Format(format0_2, ix, Devices[ix - 1].Model.BusID, Devices[ix - 1].Model.Serial, Devices[ix - 1].Model.Name), "DeviceGetFormatted");
        }

    public void DeviceReboot(ushort ix)
        {
        // ix 0 applies to every device. The argument true is what separates this from
        // DeviceCancelActions.
        doDevice(ix, dev => dev.CancelActions(true), true);
        }

    public void DeviceCommission(ushort ix)
        {
        doDevice(ix, dev =>
                        {
                        dev.Actions = null;
                        var acts = new CActivityItems(dev);
                        // ix 0 commissions every device. Clearing Actions first mirrors the
                        // single-command methods.
                        acts.AddDeviceCommission();
                        dev.Enqueue(acts);
                        }, true, "Engine.DeviceCommission");
        }

    public void DeviceReset(ushort ix)
        {
        doDevice(ix, dev => dev.DoReset(), true, "Engine.DeviceReset");
        }

    public void DeviceCancelActions(ushort ix)
        {
        doDevice(ix, dev => dev.CancelActions(false), true, "Engine.DeviceCancelActions " + ix);
        }

    /*
     * 0: stop (PollOnce = IsPolling = false)
     * 1: start (PollOnce = false, IsPolling = true)
     * 2: start single (PollOnce = true, IsPolling = false)
     */
    public void DevicePoll(ushort ix, ushort state)
        {
        // ix 0 also stores state as the engine-wide IsPolling, which _deviceAdd then copies as a
        // bool, so a stored 2 makes later devices poll continuously.
        if (ix == 0) IsPolling = state;
        doDevice(ix, d =>
                        {
                        switch (state)
                            {
                            case 0:
                                d.PollOnce = d.IsPolling = false;
                                break;
                            case 2:
                                d.PollOnce = true;
                                d.IsPolling = false;
                                break;
                            // Any state other than 0 and 2 is handled as 1.
                            default:
                                d.PollOnce = false;
                                d.IsPolling = true;
                                break;
                            }
                        }, true);
        }

    public void DevicesSort()
        {
        // The database order is sorted and saved first, then the live list is sorted by DeviceIx
        // to match.
        DB.SortSave();
        Devices.Sort((d1, d2) => d1.Model.DeviceIx.CompareTo(d2.Model.DeviceIx));
        }

    void doDevice(ushort ix, Action<CDevice> cmd, bool multi)
        {
        doDevice(ix, cmd, multi, "Engine.doDevice");
        }

    void doDevice(ushort ix, Action<CDevice> cmd, bool multi, String msg)
        {
        try
            {
            // Only ix 0 with multi set reaches every device. ix 0 without multi indexes
            // Devices[-1], and the exception is logged with msg and ix. An exception from one
            // device in the loop stops the remaining ones.
            if (ix == 0 & multi)
                {
                foreach (var dev in Devices) cmd(dev);
                }
            else cmd(Devices[ix - 1]);
            }
        catch (Exception e) { Utils.ErrorLogExceptionFormatted(e, "{0} ix:{1}", msg, ix); }
        }
    #endregion

    #region USER Commands

    public ushort TripleEnroll { get; set; }
    public ushort EnrollTimeoutMS { get; set; }

    public ushort UserNameExists(String name)
        {
        try
            {
            // Exact, case-sensitive match over the database models.
            return DB.Users.Any(u => u.Name == name) ? (ushort)1 : (ushort) 0;
            }
        catch (Exception e) { Utils.ErrorLogException("Engine.UserNameExists", e); }
        // On an error the name counts as taken, so UserAdd refuses it.
        return 1;
        }

    public ushort UserAdd(String name)
        {
        try
            {
            if (UserNameExists(name) == 0)
                {
                // The next ID is the highest existing ID plus 1. For example, IDs 1, 2 and 5 give
                // 6, and an empty list gives 1. Deleting the highest user lets its ID be handed
                // out again.
                var nextID = DB.Users.Count == 0 ? 1 : (DB.Users.Select(u => u.UserID).Max() + 1);
                var moduser = new MUser()
                    {
                    Name = name,
                    UserID = nextID
                    };
                try
                    {
                    lockUsers.Enter();
                    // Both the live dictionary and the database list get the user under the lock;
                    // DB.Save runs after the lock is released.
                    Users.Add(moduser.UserID, new CUser(moduser));
                    DB.Users.Add(moduser);
                    }
                catch (Exception e) { Utils.ErrorLogException("Engine.UserAdd.lockUsers", e); }
                finally { lockUsers.Leave(); }

                DB.Save();
                // Returns 1 when added, 0 when the name exists or anything failed.
                return 1;
                }
            Utils.ErrorLogWarn("Engine.UserAdd Cannot add: " + name);
            }
        catch (Exception e) { Utils.ErrorLogException("Engine.UserAdd", e); }
        return 0;
        }

    public void UserDelete(uint userID)
        {
        CUser usr;
        try
            {
            lockUsers.Enter();
            // An unknown ID throws KeyNotFoundException here and is logged; DB.Save below still
            // runs.
            usr = Users[userID];
            Users.Remove(userID);
            // For a user without a card this removes key 0, which Load never adds, so nothing
            // changes.
            RFIDs.Remove(usr.Mod.RFID);
            DB.Users.Remove(usr.Mod);
            }
        catch (Exception e) { Utils.ErrorLogException("Engine.UserDelete", e); }
        finally { lockUsers.Leave(); }
        DB.Save();
        }

    public void DeviceRemoveUser(ushort devIx, uint userID, ushort finger)
        {
        try
            {
            var dev = Devices[devIx - 1];
            // The finger index is turned into the device-side value through the user's GetUFR
            // before the RemoveUser command is queued.
            var ufr = GetUser(userID).GetUFR(finger);
            dev.Enqueue(new CActivityItem(d => d.Send(ServerCmd.RemoveUser, ufr, 0, CDevice.ZERO_BUF), (blk, d) => blk.IsTReady()));
            }
        catch (Exception e) { Utils.ErrorLogExceptionFormatted(e, "DeviceRemoveUser({0}, {1}, {2})", devIx, userID, finger); }
        }

    public void DeviceSetLic(ushort devIx, String lic)
        {
        try
            {
            // The license is stored in upper case, then the database is saved.
            Devices[devIx - 1].SetLic(lic.ToUpper());
            DB.Save();
            }
        catch (Exception e) { Utils.ErrorLogException("DeviceSetLic " + devIx , e); }
        }
    
    public void DeviceAddFinger(ushort devIx, uint userID, ushort finger)
        {
        try
            {
            var dev = Devices[devIx - 1];
            var usr = GetUser(userID);
            var acts = new CActivityItems(dev);
            // Queues the finger-add sequence for this user on one device; devIx 0 throws and is
            // only logged.
            acts.AddDeviceAddFinger(usr, finger, true);
            dev.Enqueue(acts.ToArray());
            }
        catch (Exception e) { Utils.ErrorLogExceptionFormatted(e, "DeviceAddFinger({0}, {1}, {2})", devIx, userID, finger); }
        }

    public void UserDeleteFinger(uint userID, ushort finger)
        {
        try
            {
            var usr = GetUser(userID);
            // The finger data is removed from the user and saved; nothing is sent to any device.
            usr.DeleteFingerData(finger);
            DB.Save();
            }
        catch (Exception e) { Utils.ErrorLogExceptionFormatted(e, "UserDeleteFinger({0}, {1})", userID, finger); }
        }

    public void UserAddFinger(ushort devIx, uint userID, ushort finger)
        {
        try
            {
            var dev = Devices[devIx - 1];
            var usr = GetUser(userID);
            var acts = new CActivityItems(dev);
            // The sequence comes from AddUserAddfinger, not from the AddDeviceAddFinger sequence
            // used by DeviceAddFinger.
            acts.AddUserAddfinger(usr, finger);
            dev.Enqueue(acts.ToArray());
            }
        catch (Exception e) { Utils.ErrorLogExceptionFormatted(e, "UserAddFinger({0}, {1}, {2})", devIx, userID, finger); }
        }

    public void UserAddRFID(ushort devIx, uint userID)
        {
        try
            {
            var dev = Devices[devIx - 1];
            var usr = GetUser(userID);
            // The card-enroll sequence is built on dev.GetCmds() rather than a new CActivityItems.
            var acts = dev.GetCmds();
            acts.AddRFID(usr);
            dev.Enqueue(acts.ToArray());
            }
        catch (Exception e) { Utils.ErrorLogExceptionFormatted(e, "UserAddRFID({0}, {1})", devIx, userID); }
        }

    public void UserSetFingerMask(ushort devIx, uint userID, ushort fingerIx, ulong mask)
        {
        var usr = GetUser(userID);
        // An unknown user returns quietly, without logging or saving.
        if (usr == null) return;

        try
            {
            // devIx 0 sets the mask on every device, one SetFingerMask call per device, and then
            // saves once.
            doDevice(devIx, d => usr.SetFingerMask(d, fingerIx, mask), true, String.Format("UserSetFingerMask({0}, {1}, {2}, {3})", devIx, userID, fingerIx, mask));
            DB.Save();
            }
        catch (Exception e) { Utils.ErrorLogExceptionFormatted(e, "UserSetFingerMask({0}, {1}, {2}, {3})", devIx, userID, fingerIx, mask); }
        }

    public ulong UserGetFingerMask(ushort devIx, uint userID, ushort fingerIx)
        {
        try
            {
            var dev = Devices[devIx - 1];
            var usr = GetUser(userID);
            return usr.GetFingerMask(dev, fingerIx);
            }
        catch (Exception e) { Utils.ErrorLogExceptionFormatted(e, "UserGetFingerMask({0}, {1}, {2})", devIx, userID, fingerIx); }
        // Errors, such as an unknown user or index, give 0, the same as an empty mask.
        return 0;
        }

    public void UserSetSchedule(uint userID, ushort days, ushort fromHHSS, ushort toHHSS)
        {
        try
            {
            var usr = GetUser(userID);
            // The three values are written straight onto the user's model and saved.
            usr.Mod.DaysFlag = days;
            usr.Mod.FromHHMM = fromHHSS;
            usr.Mod.ToHHMM = toHHSS;
            DB.Save();
            }
        catch (Exception e) { Utils.ErrorLogExceptionFormatted(e, "UserSetSchedule({0}, {1}, {2}, {3})", userID, days, fromHHSS, toHHSS); }
        }

    public uint UserGetSchedule(uint userID)
        {
        try
            {
            var usr = GetUser(userID);
            // Packs days into bits 24 and up and each time into 12 bits. For example, days 3, from
            // 900 and to 1730 give (3<<24)|(900<<12)|1730 = 54019778. Times above 4095 lose their
            // high bits.
            return (uint)(((usr.Mod.DaysFlag & 0xff) << 24) | ((usr.Mod.FromHHMM & 0xfff) << 12) | (usr.Mod.ToHHMM & 0xfff));
            }
        catch (Exception e) { Utils.ErrorLogExceptionFormatted(e, "UserGetSchedule({0})", userID); }
        return 0;
        }

    public void Enter(CDevice dev, CUser usr, int fngIx, ulong mask)
        {
        // Runs _enter on the engine thread instead of the calling thread.
        EngineThread.Invoke(e => e._enter(dev, usr, fngIx, mask));
        }

    void _enter(CDevice dev, CUser usr, int fngIx, ulong mask)
        {
        var name = usr == null ? "UNKNOWN" : usr.Mod.Name;
        try
            {
            // Device and finger are reported 1-based; the mask is cut to its low 16 bits.
            CsLastScan((ushort)(dev.Model.DeviceIx + 1), (ushort)mask, name, (ushort)(fngIx + 1));

            // Door slots exist only for DeviceIx values below Doors64.Length, and empty slots are
            // skipped.
            var door = dev.Model.DeviceIx < Doors64.Length ? Doors64[dev.Model.DeviceIx] : null;
            if (door != null) door.OnLastScan(mask);
            }
        catch (Exception e) { Utils.ErrorLogException("Engine.Enter.CsLastScan", e); }

        try
            {
            var message = String.Format("***{0} Door[{1}] {2} User {3} Finger[{4}] Mask[{5}]",
                                        mask == 0 ? "LOCK!" : "ENTER",
                                        dev.Model.DeviceIx,
                                        dev.Model.Name,
                                        name,
                                        fngIx,
                                        mask);
            
            // A mask of 0 means refused: a red LED command is queued on the device and the line is
            // logged as an error; any other mask is logged as a warning.
            if (mask == 0)
                {
                dev.Enqueue(() =>
                    {
                    dev.SendSetLed(CDevice.LED_RED_RED, 0xc8);
                    });
                Utils.ErrorLogError(message);
                }
            else Utils.ErrorLogWarn(message);

            // The entry-log line is HTML-coloured, red for LOCK! and green for ENTER, with the
            // finger label added only when fngIx is inside CUser.FingerLbl.
            LogEntry(String.Format("***<FONT color=\"#{0}</FONT> Door {1} User {2} {3}",
                                            mask == 0 ? "ff0000\">LOCK!" : "80ff80\">ENTER",
                                            dev.Model.Name,
                                            usr == null ? "UNKNOWN" : ("<FONT color=\"#80ff80\">" + usr.Mod.Name + "</FONT>"),
                                            fngIx < 0 | fngIx >= CUser.FingerLbl.Length ? "" : CUser.FingerLbl[fngIx]));
            }
        catch (Exception e) { Utils.ErrorLogException("Engine.Enter", e); }
        }

    public void LogEntry(String msg)
        {

        // Runs on the engine thread and waits 2000 ms before appending, so each entry holds up
        // later engine-thread work by two seconds. CsLogEntry then gets the index of the last
        // entry.
        EngineThread.Invoke(e =>
                                {
                                CrestronEnvironment.Sleep(2000);
                                e.ELog.AddEntry(msg, true);
                                e.CsLogEntry(e.ELog.EntryLast());
                                });
        }

    public void SetRelayFB(ushort devIx, ushort active)
        {
        doCatch(() =>
            {
            var dev = Devices[devIx - 1];
            // active 0 turns the LEDs off; any other value queues a blink with 6000 as its time
            // value.
            dev.Enqueue(()=>dev.SendSetLed(active == 0 ? CDevice.LED_OFF_OFF : CDevice.LED_BLINK_BLINK, 6000));
            }, "Engine.SetRelayFB.SendSetLed({0}, {1})", devIx, active);
        }
    #endregion

    #region Static Methods
    public static DateTime Now
        {
        get
            {
            // Time is derived from the tick count elapsed since a stored DateTime snapshot. For
            // example, a snapshot at tick 1000 read again at tick 4500 gives the snapshot plus
            // 3500 ms. When the tick count is not greater than _tick0, as on first use or after
            // the counter wraps, a new snapshot is taken.
            if (CrestronEnvironment.TickCount > _tick0)
                {
                return _date0.AddMilliseconds(CrestronEnvironment.TickCount - _tick0);
                }
            _tick0 = CrestronEnvironment.TickCount;
            return _date0 = DateTime.Now;
            }
        }

    static DateTime _date0;
    /// <summary>
    /// Starting at int.MaxValue makes the first read of Now take a fresh snapshot.
    /// </summary>
    static int _tick0 = int.MaxValue;

    #endregion
    }
}
