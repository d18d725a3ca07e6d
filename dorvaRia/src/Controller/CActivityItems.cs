/*
 * Builds ordered scripts of device steps for a fingerprint and card terminal. Each step pairs a
 * send function with an optional handler for the device's reply. In the steps shown, a handler
 * returns OK_Stay after sending a further request or while waiting for a final reply, OK_Next to
 * move on and ERR to fail. Steps share per-device state through CDevice, mainly buffer, bufferIx
 * and DBRecs, so a database check has to run before any step that reads DBRecs. Enrollment steps
 * update the user model and RFID map on Engine.eng, save it and then start a device sync.
 */
using dorvaRia.Model;
using dorvaRia.Protocol;
using Crestron.SimplSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace dorvaRia.Controller
{
    /// <summary>
    /// A list subclass, so builder calls can be chained on one instance and the result handed to a
    /// device with ToArray. The constructor fixes the addressing used for blocks built by getBlock.
    /// </summary>
    public class CActivityItems : List<CActivityItem>
    {
        /// <summary>
        /// Pairs a user with a slot index. In the card list of a sync the index is only a flag: 10
        /// sets the user's RFID and 0 clears it.
        /// </summary>
        private struct usrFinger {
            public CUser usr;
            public uint fingerIx;
        }

        private const uint ENROLL_SINGLE = 32u;
        private const uint ENROLL_TRIPLE = 0x10000021u;

        protected const ushort u0 = 0;
        protected const ushort u1 = 1;

        /// <summary>
        /// One-byte payload for commands that carry no data. getBlock recognises it by reference
        /// and shares it instead of copying it.
        /// </summary>
        private static readonly byte[] ZERO_BUF = new byte[1];
        private readonly uint FSID;
        private readonly uint MasterID;

        /// <summary>
        /// Takes the terminal's FSID and its bus master ID, so blocks built by this list are
        /// addressed to that device.
        /// </summary>
        public CActivityItems(CDevice dev) : this(dev.FSID, dev.Bus.MasterID) { }

        public CActivityItems(uint fsid, uint busid)
        {
            FSID = fsid;
            MasterID = busid;
        }

        /// <summary>
        /// The send function runs first, and replies then go to doResult when one is given.
        /// </summary>
        public void Add(Func<CDevice, CActivityResult> sendCmd, Func<CommunicationBlock, CDevice, CActivityResult> doResult)
        {
            Add(new CActivityItem(sendCmd, doResult));
        }
        /// <summary>
        /// Without a handler, the step's outcome is whatever the send function returns, as in the
        /// LED and reboot steps.
        /// </summary>
        public void Add(Func<CDevice, CActivityResult> sendCmd)
        {
            Add(new CActivityItem(sendCmd, null));
        }

        /// <summary>
        /// The block is built once here, not when the step runs, so the same bytes are sent each
        /// time this step executes. The step reports OK_Stay only when a handler exists to consume
        /// the reply; otherwise it advances straight after sending.
        /// </summary>
        public void Add(ServerCmd scmd, uint data1, uint data2, byte[] buf, Func<CommunicationBlock, CDevice, CActivityResult> doResult)
        {
            CommunicationBlock blk = getBlock(scmd, data1, data2, buf);
            Add(new CActivityItem((CDevice d) => { d.Send(blk); return doResult != null ? CActivityResult.OK_Stay : CActivityResult.OK_Next; }, doResult));
        }

        /// <summary>
        /// Writes an RFID value for the user as eight big-endian bytes, and device sync passes 0 to
        /// clear a card. With stopOnErr false, a reply that is not ready is logged and the script
        /// continues.
        /// </summary>
        public void AddSetRFID(CUser usr, ulong rfid, bool stopOnErr)
        {
            uint ufr = usr.GetUFR(13u);
            byte[] buf = Utils.ToBytesBig(rfid);
            Add(ServerCmd.SDKMain, (uint)SubCmdSdkMain.SetRFID, ufr, buf, (blk, d) => {
                if (blk.IsTReady() == CActivityResult.ERR)
                {
                    Utils.ErrorLogError("CActivityItems.AddSetRFID unexpected response from device!!!");
                    return stopOnErr ? CActivityResult.ERR : CActivityResult.OK_Next;
                }
                return CActivityResult.OK_Next;
            });
        }

        /// <summary>
        /// Has the device read a card, then records it in the user model and the global RFID map.
        /// Slot 10 of the user's finger array marks that a card is present. The err path rolls back
        /// the user's card completely: it drops the map entry, zeroes RFID and clears slot 10, then
        /// reports the enrollment as failed.
        /// </summary>
        public void AddRFID(CUser usr)
        {
            uint ufr = usr.GetUFR(13u);
            Func<CActivityResult> err = () => {
                Engine.eng.RFIDs.Remove(usr.Mod.RFID);
                usr.Mod.RFID = 0;
                usr.Mod.Fingers[10] = null;
                Engine.eng.OnEnrollChange(false, false, false);
                return CActivityResult.ERR;
            };  //no RFID!!!
            // The terminal is put into the normal state, with the LED switched off, before the
            // card read is requested.
            AddSetStateNormal();
            Add((CDevice d) => {
                Engine.eng.OnEnrollChange(true, false, false);
                // The two-byte value is passed as the card-read timeout in milliseconds.
                return d.Send(ServerCmd.SDKMain, (uint)SubCmdSdkMain.EnrollRFID, ufr, BitConverter.GetBytes(Engine.DEFAULT_ENROLL_TIMEOUT_MS));
            }, (blk, d) => { //RFIDInfoRequest
                // A reply naming a different record means the device is not answering this
                // request, so the enrollment is abandoned.
                if (ufr != blk.Data1)
                {
                    Utils.ErrorLogErrorFormatted("!!!Wrong ufr received {0:X} expected {1:X}", blk.Data1, ufr);
                    return err();
                }
                switch (blk.TCmd.Value)
                {
                    // Enrolling is an interim progress reply: polling is enabled and the step
                    // keeps waiting for Enrolled.
                    case TerminalCmd.Enrolling: d.CanPoll = true; Engine.eng.OnEnrollChange(true, false, true); return CActivityResult.OK_Stay;
                    case TerminalCmd.Enrolled:
                        // The card number is read as a big-endian 64-bit value from the start of
                        // the payload. A zero value is not entered in the map but is still stored
                        // as the user's RFID.
                        ulong rfid = blk.ToUInt64Big(0, blk.Buffer);
                        if (rfid != 0)
                        {
                            // One card may belong to only one user; another user's card is logged
                            // and the enrollment rolled back. The user's own card may be shown again.
                            if (Engine.eng.RFIDs.ContainsKey(rfid) && Engine.eng.RFIDs[rfid] != usr.Mod)
                            {
                                MUser u2 = Engine.eng.RFIDs[rfid];
                                string m = string.Format("*** RFID {0} already assigned to user {1}", rfid, u2 == null ? "null" : u2.Name);
                                Utils.ErrorLogError("!!!CActivityItem.AddRFID " + m);
                                Engine.eng.LogEntry(m);
                                return err();
                            }
                            Engine.eng.RFIDs[rfid] = usr.Mod;
                        }
                        // The card the user held before, if another, is no longer theirs.
                        if (usr.Mod.RFID != rfid) Engine.eng.RFIDs.Remove(usr.Mod.RFID);
                        usr.Mod.RFID = rfid;
                        // A FunctionMask64 of 1 marks the card slot as active, and device sync
                        // only pushes a user's RFID while this mask is non-zero.
                        usr.Mod.Fingers[10] = new MFinger() { FunctionMask64 = 1ul, Saved=Engine.Now };
                        CrestronConsole.PrintLine("!!!RFID!!!" + usr.Mod.RFID);
                        Engine.eng.DB.Save();
                        Engine.eng.OnEnrollChange(false, true, true);
                        Engine.eng.DeviceSync(0);
                        return CActivityResult.OK_Next;
                    default: return err();
                }
            });
        }

        /// <summary>
        /// Downloads the device's record table into d.DBRecs in two steps. The first announces the
        /// chunk size and learns the record count; the second fetches the table block by block.
        /// DBRecs is cleared at the start, so a failed check leaves it empty rather than holding
        /// old records.
        /// </summary>
        public void AddDatabaseCheck()
        {
            Add((CDevice d) => {
                d.buffer = null; d.bufferIx = 0; d.DBRecs.Clear();
                return d.Send(BlockCmd.Default, ServerCmd.SetStateNormal, Engine.BUFFER_SIZE, 0, ZERO_BUF);
            }, (blk, d) => {
                if (blk.IsTReady() != CActivityResult.OK_Next)
                    return CActivityResult.ERR;
                // Each record takes 12 bytes and the two data words are summed as the record
                // count. For example, Data1 3 and Data2 2 give 5 records and a 60-byte buffer.
                // Sizes beyond int.MaxValue are refused because no array can be that large.
                ulong dbSize = 12ul * ((ulong)blk.Data1 + blk.Data2);
                if (dbSize > int.MaxValue)
                {
                    Utils.ErrorLogErrorFormatted("CActivityItems.AddDatabaseCheck !!!Invalid record count {0} {1}", blk.Data1, blk.Data2);
                    return CActivityResult.ERR;
                }
                d.buffer = new byte[dbSize];
                d.bufferIx = 0;
                return CActivityResult.OK_Next;
            });
            // The transfer step gets a 5-second timeout, and an empty table skips the transfer and
            // leaves DBRecs empty.
            Add((CDevice d) => {
                d.SetNextTimeoutActivity(5000);
                if (d.buffer == null || d.buffer.Length == 0)
                    return CActivityResult.OK_Next;
                // The block index sent is the byte offset divided by BUFFER_SIZE (204), the chunk
                // size announced with SetStateNormal, so offset 408 requests block 2.
                return d.Send(ServerCmd.DatabaseCheck, 0, (uint)d.bufferIx / Engine.BUFFER_SIZE, ZERO_BUF);
            }, (blk, d) => {
                // After an accepted block is stored, the next block is requested and the step
                // keeps waiting while bufferIx is still below the buffer length.
                if (blk.CheckTCmdErr(TerminalCmd.Check) && d.NewBufferRecord((int)blk.Data2, blk.Buffer))
                {
                    if (d.bufferIx < d.buffer.Length)
                    {
                        d.Send(ServerCmd.DatabaseCheck, 0, (uint)d.bufferIx / Engine.BUFFER_SIZE, ZERO_BUF);
                        return CActivityResult.OK_Stay;
                    }
                    // Reading past the announced size means the data does not match the record
                    // count, so the check fails.
                    if (d.bufferIx > d.buffer.Length)
                        return CActivityResult.ERR;
                    // The complete buffer is split into 12-byte DBRec records in device order.
                    d.DBRecs.Clear();
                    for (int i = 0; i < d.buffer.Length; i += 12)
                    {
                        DBRec rec = new DBRec(d.buffer, i);
                        d.DBRecs.Add(rec);
                        Utils.LogDebugFormatted("[{0}] {1}", i / 12, rec);
                    }
                    return CActivityResult.OK_Next;
                }
                else
                {
                    // A rejected block is requested again as long as the transfer is unfinished.
                    if (d.bufferIx < d.buffer.Length)
                    {
                        d.ReSend();
                        return CActivityResult.OK_Stay;
                    }
                    return CActivityResult.ERR;
                }
            });
        }

        /// <summary>
        /// Reconciles a device's stored records with the user model. It downloads the device table,
        /// works out what to delete, upload and set, and enqueues those actions as a second script
        /// on the same device. SyncState is set in the first step and cleared by the last enqueued
        /// action, or cleared at once when there is nothing to do.
        /// </summary>
        public void AddDeviceSync()
        {
            Add((CDevice dd) => { dd.SyncState = true;
                Utils.ErrorLogNotice("*** calleRio Device Sync Started");
                return CActivityResult.OK_Next; });

            AddDatabaseCheck();

            Add((CDevice d) =>
            {
                List<usrFinger> uploads = new List<usrFinger>();
                List<usrFinger> cardSets = new List<usrFinger>();
                CActivityItems actions = new CActivityItems(d);
                // Records are keyed by raw UFR. Each record matched to the model is removed from
                // this map, so whatever remains is deleted from the device. ToDictionary throws if
                // two records share a UFR.
                Dictionary<uint, DBRec> ufrs = d.DBRecs.ToDictionary(r => r.UFR.Raw);

                bool save = false;
                int totalFingers = 0;
                foreach (CUser usr in Engine.eng.Users.Values)
                {
                    bool saveFing = true;
                    ulong rfid = 0;
                    // Keeps the card slot consistent with the RFID: slot 10 is filled when a card
                    // number exists and emptied when it is zero. The change is saved after the
                    // loop.
                    if ((usr.Mod.RFID == 0) ^ (usr.Mod.Fingers[10] == null))
                    {
                        usr.Mod.Fingers[10] = usr.Mod.RFID == 0 ? null : new MFinger();
                        save = true;
                    }
                    //fingers
                    if (usr.Mod.Devices.Contains(d.Model.Serial))
                    {
                        // Fingers and card are handled only for users listed for this device's
                        // serial; other users keep rfid 0 and saveFing true. Only slots 0 to 9
                        // hold fingers. Because totalFingers is shared across users, this loop
                        // runs for no later user once the template limit is reached.
                        for (int i = 0; i < 10 & totalFingers < Engine.MAX_FINGER_TEMPLATES; i++)
                        {
                            MFinger fng = usr.Mod.Fingers[i];
                            if (fng != null && fng.FunctionMask64 != 0)
                            {
                                totalFingers++;
                                if (totalFingers >= Engine.MAX_FINGER_TEMPLATES)
                                {
                                    Utils.ErrorLogError("!!!ABORTING DEVICE SYNC. MAX FINGERS REACHED!!! " + totalFingers);
                                    break;
                                }
                                // A device record with the same UFR and CRC means the template is
                                // already there, so the record is kept and the user counts as
                                // having a finger on the device. Otherwise the finger is queued
                                // for upload, and any outdated record under that UFR is taken out
                                // of the deletion map.
                                if (ufrs.TryGetValue(usr.GetUFR((uint)i), out DBRec rec) && rec.CRC == fng.CRC)
                                {
                                    saveFing = false;
                                    ufrs.Remove(rec.UFR.Raw);
                                }
                                else
                                {
                                    uploads.Add(new usrFinger() { usr = usr, fingerIx = (uint)i });
                                    if (rec != null)
                                    {
                                        ufrs.Remove(rec.UFR.Raw);
                                    }
                                }
                            }
                        }

                        // The card is pushed only when slot 10 is active, as set by card
                        // enrollment.
                        rfid = usr.Mod.Fingers[10] == null || usr.Mod.Fingers[10].FunctionMask64 == 0 ? 0 : usr.Mod.RFID;
                    }
                    // A card entry is queued when the user has an active card or at least one
                    // matching finger. As a result, a user with a matching finger but no active
                    // card gets an explicit zero.
                    if (rfid != 0 || !saveFing)
                        cardSets.Add(new usrFinger() { usr = usr, fingerIx = (uint)(rfid == 0 ? 0 : 10)});
                    // The user-level record stays on the device only while at least one of the
                    // user's fingers matched. Otherwise it remains in the map and is deleted.
                    uint userUfr = usr.GetUFR(15u);
                    if (!saveFing && ufrs.ContainsKey(userUfr))
                        ufrs.Remove(userUfr);
                }
                if (save)
                    Engine.eng.DB.Save();

                Utils.LogDebug("Handling deletions");
                foreach (DBRec rec in ufrs.Values)
                {
                    // A record whose raw UFR equals its UserUFR is the user's own record and is
                    // deleted directly.
                    uint myufr = rec.UFR.UserUFR;
                    if (rec.UFR.Raw == myufr)
                    {
                        Utils.LogDebug(string.Concat("Deleting ", rec.UFR));
                        actions.Add(ServerCmd.RemoveUser, rec.UFR.Raw, 0, ZERO_BUF,
                            (blk, d0) => { return CActivityResult.OK_Next; }
                        );
                    }
                    else if (ufrs.ContainsKey(myufr))
                    {
                        // A finger record whose user record is also being deleted gets no separate
                        // delete.
                        Utils.LogDebug(string.Concat("Ignoring, will delete user ", rec.UFR));
                    }
                    else
                    {
                        // Any other leftover finger record is deleted on its own.
                        actions.Add(ServerCmd.RemoveUser, rec.UFR.Raw, 0, ZERO_BUF,
                            (blk, d0) => { return CActivityResult.OK_Next; }
                        );
                        Utils.LogDebug(string.Concat("Deleting ", rec.UFR));
                    }
                }
                // Actions are queued in this order: deletions, then uploads, then card settings.
                // All use stopOnErr false, so one failed upload or card write does not stop the
                // rest.
                Utils.LogDebug("Handling finger additions");
                foreach (usrFinger uf in uploads)
                {
                    Utils.LogDebugFormatted("Loading User {0} finger {1}", uf.usr.Mod.Name, uf.fingerIx);
                    actions.AddDeviceAddFinger(uf.usr, (ushort)uf.fingerIx, false);
                }
                foreach (usrFinger uf in cardSets)
                {
                    ulong rfid = uf.fingerIx == 0 ? 0 : uf.usr.Mod.RFID;
                    Utils.LogDebugFormatted("Setting RFID to {0} for user {1}", rfid, uf.usr.Mod.Name);
                    actions.AddSetRFID(uf.usr, rfid, false);
                }
                if (actions.Count > 0)
                {
                    Utils.LogDebugFormatted("Enqueueing {0} FS actions", actions.Count);
                    // Placed last, so SyncState is cleared after the other queued actions.
                    actions.Add(new CActivityItem((CDevice d0) => { d0.SyncState = false; return CActivityResult.OK_Next; }));
                    d.Enqueue(actions.ToArray());
                }
                else
                {
                    Utils.LogDebug("No FS actions to enqueue");
                    d.SyncState = false;
                }
                return CActivityResult.OK_Next;
            });
        }

        /// <summary>
        /// Uploads a stored template from the model to the device. The first step loads the
        /// template into d.buffer and announces the chunk size; each ready reply then sends the
        /// next part with SendAddFinger until bufferIx reaches the buffer length. Slots 10 and
        /// above are rejected because only slots 0 to 9 hold templates.
        /// </summary>
        public void AddDeviceAddFinger(CUser usr, ushort finger, bool stopOnErr)
        {
            Add((CDevice d) => {
                d.buffer = finger >= 10 || usr.Mod.Fingers[finger] == null ? null : usr.GetFingerData(finger);
                if (d.buffer == null || d.buffer.Length == 0)
                {
                    Utils.ErrorLogErrorFormatted("CActivityItems.AddDeviceAddFinger {0} Finger data {1}!", finger >= 10 ? "Invalid" : "null", finger);
                    return stopOnErr ? CActivityResult.ERR : CActivityResult.OK_Next;
                }
                Utils.LogDebug("Sending finger template to device bytes " + d.buffer.Length);
                d.bufferIx = 0;
                return d.Send(BlockCmd.Default, ServerCmd.SetStateNormal, Engine.BUFFER_SIZE, 0, ZERO_BUF);
            }, (blk, d) => {
                if (blk.IsTReady() == CActivityResult.ERR)
                    return stopOnErr ? CActivityResult.ERR : CActivityResult.OK_Next;
                // This check runs on every ready reply, including the one after the last chunk,
                // which ends the step.
                if (d.bufferIx >= d.buffer.Length)
                {
                    Utils.LogDebug("Finished Uploading Finger");
                    return CActivityResult.OK_Next;//finished
                }
                d.SendAddFinger(usr.GetUFR(finger));
                return CActivityResult.OK_Stay;
            });
        }

        /// <summary>
        /// Enrolls a new finger and downloads its template into the model. It then rereads the
        /// device table to learn the stored CRC and starts a device sync. The slot must be empty; a
        /// used or out-of-range slot logs an error and adds no steps. The err path frees the slot
        /// again and signals a failed enrollment.
        /// </summary>
        public void AddUserAddfinger(CUser usr, ushort finger)
        {
            if (finger >= 10 || usr.Mod.Fingers[finger] != null)
            {
                Utils.ErrorLogErrorFormatted("CActivityItems.AddUserAddfinger {0} Finger {1}!", finger >= 10 ? "Invalid" : "Existing", finger);
                return;
            }
            uint ufr = usr.GetUFR(finger);
            Func<CActivityResult> err = () => {
                usr.Mod.Fingers[finger] = null;
                Engine.eng.OnEnrollChange(false, false, false);
                return CActivityResult.ERR;
            };
            Add((CDevice d) => {
                // The second data word selects triple or single enrollment from the engine's
                // TripleEnroll setting.
                return d.Send(BlockCmd.Default, ServerCmd.SetStateNormal, Engine.BUFFER_SIZE, Engine.eng.TripleEnroll != 0 ? ENROLL_TRIPLE : ENROLL_SINGLE, ZERO_BUF);
            }, (blk, d) => {
                return blk.IsTReady();
            });
            Add((CDevice d) => {
                Engine.eng.OnEnrollChange(true, false, false);
                // The step timeout of 30 seconds covers the wait for a finger, while the device
                // gets EnrollTimeoutMS as its own limit.
                d.SetNextTimeoutActivity(30000);
                return d.Send(BlockCmd.Default, ServerCmd.Enroll, ufr, (uint)Engine.eng.EnrollTimeoutMS, ZERO_BUF);
            }, (blk, d) => {
                if (ufr != blk.Data1)
                {
                    Utils.ErrorLogErrorFormatted("CActivityItems.AddUserAddfinger !!!Wrong ufr received {0:X} expected {1:X}", blk.Data1, ufr);
                    return err();
                }
                switch (blk.TCmd.Value)
                {
                    case TerminalCmd.Enrolling: d.CanPoll = true; Engine.eng.OnEnrollChange(true, false, true); return CActivityResult.OK_Stay;
                    case TerminalCmd.Enrolled: return CActivityResult.OK_Next;
                    default: return err();
                }
            });
            Add((CDevice d) => {
                return d.Send(BlockCmd.Default, ServerCmd.GetFingerSize, ufr, 0, ZERO_BUF);
            }, (blk, d) => { //FPScanWithInfo
                // The size reply sets the template buffer length. A zero size, or one beyond
                // int.MaxValue, cannot be allocated and fails the enrollment.
                if (blk.TCmd.Value != TerminalCmd.FingerSize)
                    return err();
                Utils.LogDebug("Finger Size is " + blk.Data2);
                if (!(ufr == blk.Data1) | blk.Data2 == 0 | blk.Data2 > int.MaxValue)
                {
                    Utils.ErrorLogErrorFormatted("CActivityItems.AddUserAddfinger !!!FingerSize {0} and/or wrong ufr received {1:X} expected {2:X}", blk.Data2, blk.Data1, ufr);
                    return err();
                }
                d.buffer = new byte[blk.Data2];
                d.bufferIx = 0;
                return CActivityResult.OK_Next;
            });
            Add((CDevice d) => {
                return d.Send(ServerCmd.GetFinger, ufr, (uint)d.bufferIx / Engine.BUFFER_SIZE, ZERO_BUF);
            }, (blk, d) => {
                // Uses the same block transfer as the database check, with each block requested by
                // UFR and block index. The full template is stored with SaveFingerData, and a
                // failed save rolls the enrollment back.
                if (blk.CheckTCmdErr(TerminalCmd.FingerRecord) && d.NewBufferRecord((int)blk.Data2, blk.Buffer))
                {
                    if (d.bufferIx < d.buffer.Length)
                    {
                        d.Send(ServerCmd.GetFinger, ufr, (uint)d.bufferIx / Engine.BUFFER_SIZE, ZERO_BUF);
                        return CActivityResult.OK_Stay;
                    }
                    return usr.SaveFingerData(finger, d.buffer) ? CActivityResult.OK_Next : err();
                }
                else
                {
                    if (d.bufferIx < d.buffer.Length)
                    {
                        d.ReSend();
                        return CActivityResult.OK_Stay;
                    }
                    return err();
                }
            });

            // The device table is read again so the new finger's CRC can be taken from the device.
            AddDatabaseCheck();

            //Finished, so update Database
            Add((CDevice d) => {
                // The CRC stored here is what device sync compares later, so a device already
                // holding this template is not sent it again. Without a record for this UFR, the
                // enrollment is rolled back.
                foreach (DBRec r in d.DBRecs)
                    if (r.UFR.Raw == ufr)
                    {
                        usr.Mod.Fingers[finger].FunctionMask64 = 1ul;
                        usr.Mod.Fingers[finger].CRC = r.CRC;
                        Utils.ErrorLogNoticeFormatted("UserAddFinger {0} Saving Database", r);
                        Engine.eng.DB.Save();
                        Engine.eng.OnEnrollChange(false, true, true);
                        Engine.eng.DeviceSync(0);
                        return CActivityResult.OK_Next;
                    }
                return err();
            });
        }

        /// <summary>
        /// Reads the module version and serial. The step always advances, so a bad reply does not
        /// stop a script such as commissioning.
        /// </summary>
        public void AddDeviceVersion()
        {
            Add(ServerCmd.GetModuleVersion, 0xFFFF0000, 0, ZERO_BUF,
                (blk, d) => {
                    if (blk.CheckTCmdErr(TerminalCmd.VersionModule))
                    {
                        d.Version = string.Format("{0}.{1:00}.{2:00}.{3:00}", blk.Data1 / 1000000, (blk.Data1 / 10000) % 100, (blk.Data1 / 100) % 100, blk.Data1 % 100);
                        // The serial is the ASCII text up to the first zero byte, or up to the end
                        // of the payload.
                        int l = 0;
                        while (l < blk.Buffer.Length && blk.Buffer[l] != 0) l++;
                        d.Ser = Encoding.ASCII.GetString(blk.Buffer, 0, l);
                        Utils.ErrorLogNoticeFormatted("*** calleRio Serial {0} Version {1}", d.Ser, d.Version);
                    }
                    return CActivityResult.OK_Next;
                });
        }

        /// <summary>
        /// Writes the ConfContact register with CDevice.CC, reboots, and sends NewEncryption with
        /// ID 0. When ENCRYPT is on, it then sends one NewEncryption per registered method, reads
        /// the version and finally sends DeviceBuzzerSet. Each reply-checked step passes the
        /// reply's ready state back as its result.
        /// </summary>
        public void AddDeviceCommission()
        {
            Add(ServerCmd.SetModuleParm, (uint)RegistersAdr.ConfContact, 0, CDevice.CC,
                (blk, d) => { return blk.IsTReady(); });
            Add((CDevice d) => { return d.SendReboot(); }, null);
            Add(ServerCmd.NewEncryption, 0u, 0, ZERO_BUF,
                (blk, d) => { return blk.IsTReady(); });
            if (Engine.eng.ENCRYPT)
                foreach (Encryption c in Encryption.Encryptions)
                    Add(ServerCmd.NewEncryption, c.ID, 0, c.GetMethod(),
                        (blk, d) => { return blk.IsTReady(); });
            AddDeviceVersion();
            Add(ServerCmd.DeviceBuzzerSet, 0, 0, ZERO_BUF,
                (blk, d) => {
                    return blk.IsTReady();
                });
        }

        /// <summary>
        /// Puts the device in the normal state with the standard chunk size, then turns the LED off
        /// in a step that has no handler.
        /// </summary>
        public void AddSetStateNormal()
        {
            Add((CDevice d) => {
                return d.Send(BlockCmd.Default, ServerCmd.SetStateNormal, Engine.BUFFER_SIZE, 0, ZERO_BUF);
            }, (blk, d) => {
                return blk.IsTReady();
            });
            Add((CDevice d) => {
                return d.SendSetLed(CDevice.LED_OFF_OFF, 0u);
            });
        }

        /// <summary>
        /// Copies the payload so later changes to the caller's array cannot alter a queued block.
        /// The shared ZERO_BUF is passed through as it is.
        /// </summary>
        private CommunicationBlock getBlock(ServerCmd scmd, uint data1, uint data2, byte[] buf)
        {
            byte[] b;
            if (buf == ZERO_BUF) b = ZERO_BUF;
            else { b = new byte[buf.Length]; buf.CopyTo(b, 0); }
            return new CommunicationBlock(BlockCmd.Default, 0, FSID, MasterID, scmd, data1, data2, b);
        }
    }
}
