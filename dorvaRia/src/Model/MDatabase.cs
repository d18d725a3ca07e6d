/*
 * Holds the whole persisted model: the device list, the user list and a ScanDevice value. It is
 * stored as one JSON file at Engine.FileDB. Load either creates and saves an empty database or
 * deserializes the file and then renumbers the devices through SortSave. Save writes the file
 * under dbLock.
 */
using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronIO;
using GlobalPin = System.UInt16;
using MACAdress = System.Int64;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

namespace dorvaRia.Model
{
    class MDatabase
    {
        /// <summary>
        /// The lock is excluded from the JSON so that only data gets serialized. It serializes
        /// concurrent Save calls.
        /// </summary>
        [JsonIgnore]
        public readonly CCriticalSection dbLock = new CCriticalSection();
        public ushort ScanDevice { get; set; }

        public List<MDevice> Devices = new List<MDevice>();

        public List<MUser> Users = new List<MUser>();

        #region load & save
        public void Save()
        {
            try
            {
                dbLock.Enter();
                Utils.ErrorLogNotice("Saving "+Engine.FileDB);
                var json = JsonConvert.SerializeObject(this);
                // The false argument overwrites the file instead of appending to it.
                using (StreamWriter outStr = new StreamWriter(Engine.FileDB, false))
                    outStr.Write(json);
            }
            catch (Exception exc)
            {
                Utils.ErrorLogException("Exception while saving model", exc);
            }
            finally
            {
                dbLock.Leave();
            }
        }

        /// <summary>
        /// Sorts by DeviceIx and then renumbers the devices to 0..n-1, saving only if an index
        /// changed. For example, indices 2, 5, 7 become 0, 1, 2 and the method returns true.
        /// </summary>
        public bool SortSave()
        {
            Devices.Sort((u1, u2) => u1.DeviceIx.CompareTo(u2.DeviceIx));
            var res = false;
            for (var i = 0; i < Devices.Count; i++)
                if (Devices[i].DeviceIx != i)
                {
                    res = true;
                    Devices[i].DeviceIx = i;
                }
            if (res) Save();
            return res;
        }

        public static MDatabase Load()
        {
            try
            {
                if (File.Exists(Engine.FileDB) == false)
                {
                    Utils.ErrorLogNotice("FileNot Found "+Engine.FileDB);
                    var db = new MDatabase();
                    // Saving the empty model right away creates the file for later loads.
                    db.Save();
                    return db;
                }
                Utils.ErrorLogNotice("Reading "+Engine.FileDB);
                string txt;
                using (var inpStr = new StreamReader(Engine.FileDB))
                    txt = inpStr.ReadToEnd();
	            var model = (MDatabase) JsonConvert.DeserializeObject(txt, typeof (MDatabase));
                Utils.ErrorLogNotice("Loaded "+model.ToString());
                model.SortSave();
                return model;
            }
            catch (Exception exc)
            {
                Utils.ErrorLogException("Exception while loading model", exc);
            }
            // Reached only after an exception, so callers must handle a null database.
            return null;
        }
        #endregion
    }
}
