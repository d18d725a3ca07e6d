/*
 * Copies the engine's users and devices into arrays for a caller that uses 1-based indices, and
 * marks the licensed devices in a bit mask. CsDeviceData edits one device: SetData loads it from a
 * CsData snapshot, or SetNew starts a blank one. SetName and SetSer check input against the live
 * engine and set validity flags. Save adds a new device or updates an existing one in the engine
 * and its DB, and Delete and ResetDevice find the device by serial. Every public method catches
 * and logs its own exceptions.
 */
using dorvaRia.Controller;
using dorvaRia.Model;
using System;
using System.Linq;

namespace dorvaRia
{
    public class CsData
    {
        #region global constants

        protected const UInt16 u0 = 0;
        protected const UInt16 u1 = 1;

        #endregion

        public CsUser[] Users;

        public CsDevice[] Devices;

        /// <summary>
        /// Reads 0 until SetData has filled the arrays.
        /// </summary>
        public UInt16 UserCount { get { return (UInt16)(Users == null ? 0 : Users.Length); } }
        public UInt16 DeviceCount { get { return (UInt16)(Devices == null ? 0 : Devices.Length); } }

        public UInt16 LicMask;

        public Engine Eng;

        public void SetData(ref Engine eng)
        {
            try
            {
                Eng = eng;
                // The arrays are snapshots, so later engine changes show up only after SetData is
                // called again.
                Users = eng.Users.Values.Select(u => new CsUser() { UserID = (UInt16)u.Mod.UserID, Name = u.Mod.Name }).ToArray();
                // The " v" version suffix appears only when DeviceFail equals DateTime.MaxValue.
                Devices = eng.Devices.Select(d => new CsDevice() { Ser = d.Model.Serial, Name = d.Model.Name, License = d.Model.Lic
                    , Version = d.DeviceFail == DateTime.MaxValue ? " v" + d.Version : "" }
                ).ToArray();
                // Device n sets bit n+1 when its DeviceFail is MaxValue; other devices set bit 0,
                // which the final shift drops. For example, with the first and third devices
                // marked the bits 1, 0 and 3 give 0b1011, and the shift leaves 0b101. The UInt16
                // cast keeps only the first 16 devices.
                LicMask = eng.Devices.Select((d, n) => d.DeviceFail == DateTime.MaxValue ? n + 1 : 0).Aggregate(0, (s, n) => s|= 1 << n, n => (UInt16)(n >> 1));
            }
            catch (Exception e)
            {
                Utils.ErrorLogException("CsData.SetData", e);
            }
        }

        public void DeviceNewIx(UInt16 oldIx, UInt16 newIx)
        {
            try
            {
                // Both indices are 1-based. The old index is resolved to a device through the
                // snapshot's serial, the new one is passed 0-based, and nothing moves with fewer
                // than two devices.
                if (Devices.Length > 1) Eng.DeviceNewIx(Eng.GetDevice(Devices[oldIx - 1].Ser), newIx - 1);
            }
            catch (Exception e)
            {
                Utils.ErrorLogException("CsData.DeviceNewIx " + oldIx + " " + newIx, e);
            }
        }
    }

    public class CsDeviceData
    {
        #region global constants

        protected const UInt16 u0 = 0;
        protected const UInt16 u1 = 1;

        #endregion

        public UInt16 DeviceIx;
        public CDevice Device;

        /// <summary>
        /// Bit DeviceIx-1 of CsData.LicMask, as 0 or 1.
        /// </summary>
        public UInt16 LicOK;

        public UInt16 IsNew;

        internal bool IsValidName, IsValidSer;

        /// <summary>
        /// 1 only when both the name and the serial have passed validation.
        /// </summary>
        public UInt16 IsValidDevice
        {
            get
            {
                return (UInt16)(IsValidName && IsValidSer ? 1 : 0);
            }
        }

        internal void Reset()
        {
            DeviceIx = u0;
            Device = null;
            Name = Ser = Lic = string.Empty;
            LicOK = 0;
            IsNew = u0;
            IsValidName = IsValidSer = false;
        }

        public void SetNew()
        {
            Reset();
            IsNew = u1;
        }

        /// <summary>
        /// 1 valid
        /// </summary>
        /// <param name="ix">1 based</param>
        public UInt16 SetData(UInt16 ix, ref CsData data)
        {
            try
            {
                // Index 0 or past the end clears the editor and returns 0. A null Devices array
                // throws, and the catch also resets.
                if (ix == 0 | ix > data.Devices.Length)
                {
                    Reset();
                    return u0;
                }

                DeviceIx = ix;
                var dev = data.Devices[DeviceIx - 1];
                Name = dev.Name;
                Ser = dev.Ser;
                Lic = dev.License;
                // For example, with LicMask 0b101 and ix 2 this gives (5 >> 1) & 1 = 0.
                LicOK = (UInt16)((data.LicMask >> (DeviceIx - 1)) & 1);
                IsNew = 0;
                // A device loaded from the snapshot counts as valid without running SetName or
                // SetSer again.
                IsValidName = IsValidSer = true;
                return u1;
            }
            catch (Exception e)
            {
                Utils.ErrorLogException("CsDeviceData.SetData", e);
                Reset();
                return 0;
            }
        }

        public string Name = string.Empty;
        public string Ser = string.Empty;
        public string Lic = string.Empty;

        /// <summary>
        /// 1 valid
        /// </summary>
        public UInt16 SetName(string name)
        {
            try
            {
                IsValidName = false;
                var sn = name.ToUpper();

                // Names are compared case-insensitively against every engine device except the one
                // with the current Ser, so a device can keep its own name. A null name throws in
                // ToUpper and returns 0 from the catch.
                if (string.IsNullOrEmpty(name) || Engine.eng.Devices.Any((d) => (d.Model.Serial != Ser) && (d.Model.Name.ToUpper() == sn))) return 0;
                IsValidName = true;

                Name = name;
                // Still 0 until the serial is valid as well.
                return IsValidDevice;
            }
            catch (Exception e)
            {
                Utils.ErrorLogException("CsDeviceData.SetName", e);
            }
            return 0;
        }

        public UInt16 SetSer(string ser)
        {
            try
            {
                IsValidSer = false;
                // The serial must be well-formed and must not belong to any engine device,
                // including the one being edited.
                if (CDevice.IsValidSerial(ser) && !Engine.eng.Devices.Any(d => d.Model.Serial == ser)) { }
                else
                {
                    return 0;
                }

                IsValidSer = true;

                Ser = ser;
                return IsValidDevice;
            }
            catch (Exception e)
            {
                Utils.ErrorLogException("CsDeviceData.SetSer", e);
            }
            return 0;
        }

        public void Save(ref CsData data)
        {
            try
            {
                // A new device gets bus 0, is added to the engine and the DB, and is then
                // commissioned by its 1-based position, which is the new count.
                if (IsNew != 0)
                {
                    MDevice mdev = new MDevice() { BusID = 0, Serial = Ser, Name = Name, Lic = Lic };
                    data.Eng._deviceAdd(mdev);
                    data.Eng.DB.Devices.Add(mdev);
                    data.Eng.DB.Save();
                    data.Eng.DeviceCommission((UInt16)data.Eng.Devices.Count);
                    IsNew = 0;
                }
                else
                {
                    if (IsValidDevice == 0) throw new Exception("Save with invalid device");

                    // Matches on Ser. If no device matches, dev is null, and the exception is
                    // logged with nothing saved.
                    CDevice dev = data.Eng.Devices.FirstOrDefault(d => d.Model.Serial == Ser);
                    dev.Model.Name = Name;

                    // SetLic runs only when DeviceFail is not MaxValue, the new licence has 16
                    // characters and differs from the stored one. Non-short-circuit & evaluates
                    // all three tests.
                    if (dev.DeviceFail != DateTime.MaxValue & Lic.Length == 16 & dev.Model.Lic != Lic)
                        dev.SetLic(Lic);

                    data.Eng.DB.Save();
                }
            }
            catch (Exception e)
            {
                Utils.ErrorLogException("CsDeviceData.Save", e);
            }
        }

        public void Delete(ref CsData data)
        {
            try
            {
                for (int n = 0; n < data.Eng.Devices.Count; n++)
                {
                    if (data.Eng.Devices[n].Model.Serial == Ser)
                    {
                        // DeviceDelete takes the 1-based position of the device whose serial
                        // matches.
                        data.Eng.DeviceDelete((UInt16)(n + 1));
                        return;
                    }
                }
                Utils.ErrorLogError("CsDeviceData.Delete invalid Serial " + Ser);
            }
            catch (Exception e)
            {
                Utils.ErrorLogException("CsDeviceData.Delete", e);
            }
        }

        public void ResetDevice()
        {
            try
            {
                // Looks the device up in the global Engine.eng, not in a CsData snapshot.
                var dev = Engine.eng.GetDevice(Ser);
                dev.DoReset();
            }
            catch (Exception e)
            {
                Utils.ErrorLogException("CsDeviceData.Reset", e);
            }
        }
    }
}
