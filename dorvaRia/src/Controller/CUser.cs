/*
 * Keeps one user's enrolled fingers, the user's RFID and the user's device links in sync with the
 * files that hold the finger templates. SaveFingerData writes a file named from GetUFR and records
 * its length in Mod.Fingers. GetFingerData later reads exactly that many bytes back. Any failed
 * read or write empties the finger slot, so a null entry in Mod.Fingers means there is no usable
 * template. Slot 10 holds the RFID rather than a file. The function masks and CanEnter work on the
 * shared MUser model in place.
 */
using Crestron.SimplSharp.CrestronIO;
using System.Text;
using dorvaRia.Model;
using Crestron.SimplSharp;
using System.Collections.Generic;
using System;
using System.Linq;

namespace dorvaRia.Controller
{
	public class CUser
	{
		/// <summary>
		/// Indexed by finger slot. The eleven entries match the slots 0 to 10 that ToString walks.
		/// </summary>
		public static readonly string[] FingerLbl = new[]
		{
			"LL", // 000
			"LR", // 001
			"LM", // 010
			"LI", // 011
			"LT", // 100
			"RT", // 101
			"RI", // 110
			"RM", // 111
			"RR", //1000
			"RL", //1001
			"RF", //1010
		};
		protected const ushort u0 = 0;
		protected const ushort u1 = 1;
		internal readonly MUser Mod;

		internal CUser(MUser mod)
		{
			Mod = mod;
		}

		/// <summary>
		/// UserFingerdRef connecting with the finger data file
		/// </summary>
		/// <param name="fingerIx"></param>
		/// <returns></returns>
		public uint GetUFR(uint fingerIx)
		{
			// The user ID goes above bit 8 and the finger slot into bits 4 to 7. For example,
			// UserID 3 and slot 2 give 0x300 | 0x20 = 0x320 (800). Slots stay distinct only while
			// fingerIx is below 16; higher values reach into the user ID bits.
			return (Mod.UserID << 8) | (fingerIx << 4);
		}

		public string GetFingerDataFileName(uint fingerIx)
		{
			// Masking off the low nibble leaves the GetUFR value unchanged, so user 3, slot 2
			// becomes Engine.DIR + "-800.dat".
			return Engine.DIR + string.Format("-{0}.dat", GetUFR(fingerIx) & 0xFFFFFFF0);
		}

		/// <summary>
		/// saves finger data into FS
		/// </summary>
		/// <param name="fingerIx">ix = rFinger or lFinger</param>
		/// <param name="data">finger data</param>
		public bool SaveFingerData(uint fingerIx, byte[] data)
		{
			try
			{
                // The file is written before the model entry is created, so a failed write never
                // leaves a slot that claims data.
                using (var outFile = new BinaryWriter(GetFingerDataFileName(fingerIx)))
					outFile.Write(data);
                // DataLength is what GetFingerData later uses to size its read buffer. CRC is
                // stored as 0.
                Mod.Fingers[fingerIx] = new MFinger()
				{
					DataLength = data.Length,
					CRC = 0,
					Saved = Engine.Now,
				};
				return true;
			}
			catch(Exception exc)
			{
				Utils.ErrorLogException("CUser.SaveFingerData", exc);
				// Clearing the slot on failure keeps later reads from looking for a file that may
				// be missing or partial.
				Mod.Fingers[fingerIx] = null;
				return false;
			}
		}

		public void DeleteFingerData(uint fingerIx)
		{
			Utils.ErrorLogNoticeFormatted("Deleting FingerData {0}", new UFR { Raw = GetUFR(fingerIx) });
			Mod.Fingers[fingerIx] = null;
			// Slot 10 is the RFID slot. It unregisters the card from the engine's RFID table and
			// zeroes it on the user, then returns before any file handling.
			if (fingerIx == 10)
			{
				if (Mod.RFID != 0)
					Engine.eng.RFIDs.Remove(Mod.RFID);
				Mod.RFID = 0;
				return;	// RFID itself is no file
			}
			try
			{
				var fileName = GetFingerDataFileName(fingerIx);
				if (File.Exists(fileName))
					File.Delete(fileName);
			}
			catch (Exception exc)
			{
				Utils.ErrorLogException("CUser.DeleteFingerData", exc);
			}
		}

		public void DeleteDeviceData(string ser)
		{
			// Only the first matching serial is removed, so a duplicated entry leaves its other
			// copies in the list.
			string serFound = Mod.Devices.FirstOrDefault(d => d == ser);

			if (serFound != null)
				Mod.Devices.Remove(serFound);
		}

		public ulong GetFingerMask(CDevice dev, int fingerIx)
		{				
			// The mask is stored on the finger itself, not per device. The device only decides
			// whether the value is visible: 0 is returned when it is not linked to this user.
			if (Mod.Fingers[fingerIx] == null || !Mod.Devices.Contains(dev.Model.Serial))
				return 0;
			return Mod.Fingers[fingerIx].FunctionMask64;
		}

		public void SetFingerMask(CDevice dev, int fingerIx, ulong mask)
		{
			// Like GetFingerMask, this silently does nothing for an empty slot or an unlinked
			// device.
			if (Mod.Fingers[fingerIx] == null || !Mod.Devices.Contains(dev.Model.Serial))
				return;
			Mod.Fingers[fingerIx].FunctionMask64 = mask;
		}
		public byte[] GetFingerData(uint fingerIx)
		{
			var fing = Mod.Fingers[fingerIx];
			if (fing == null)
				return errFData(fingerIx, "CUser.GetFingerData null finger " + fingerIx);
			var fileName = GetFingerDataFileName(fingerIx);
			if (File.Exists(fileName) == false)
				return errFData(fingerIx, "CUser.GetFingerData file not found " + fileName);
			// The buffer length comes from the stored DataLength, not from the file size. A file
			// shorter than recorded fails the length check below.
			var res = new byte[fing.DataLength];
			int len = 0;

			Utils.LogDebugFormatted("Reading {0} bytes from {1}", res.Length, fileName);
            using (var inp = new BinaryReader(fileName))
				len = inp.Read(res, 0, res.Length);
			if (len != res.Length)
				return errFData(fingerIx, string.Format("FingerData read {0} expected {1}", len, res.Length));
			return res;
		}

		/// <summary>
		/// Logs the message, empties the finger slot so the failure is not retried, and returns
		/// null for the caller to test.
		/// </summary>
		private byte[] errFData(uint fingerIx, string msg)
		{
			Utils.ErrorLogError(msg);
			Mod.Fingers[fingerIx] = null;
			return null;
		}

		#region IDbIO Members

		public bool CanEnter(DateTime dt)
		{
			// DaysFlag holds one bit per DayOfWeek, with Sunday as bit 0. Monday needs bit 1
			// (value 2) to be set.
			if ((Mod.DaysFlag & (1 << (int)dt.DayOfWeek)) == 0)
				return false;
			// The time becomes an HHMM integer, so 21:59 gives 2159 and 00:01 gives 1.
			int nowMin = dt.Hour * 100 + dt.Minute;
			if (Mod.AllDay == 0) {
				// A window that wraps past midnight, such as 2159 to 1, admits times at or after
				// From or at or before To.
				if (Mod.FromHHMM > Mod.ToHHMM)		// [21:59 - 00:01]
					return Mod.FromHHMM <= nowMin || Mod.ToHHMM >= nowMin;
				else if (Mod.FromHHMM == Mod.ToHHMM) // [12:00 - 12:00] -> allways true
					return true;
				else
					return Mod.FromHHMM <= nowMin && Mod.ToHHMM >= nowMin;	// [02:30 - 03:30]
			}
			// A nonzero AllDay admits any time on an allowed day.
			return true;
		}

		#endregion
		#region object overrides
		/// <summary>
		/// ToString
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			// The device list prints 1 or 0 for each engine device, in engine order, marking
			// whether this user is linked to it.
			sb.AppendFormat("{0} id[{1}] dev[{2}] RFID[{3}]", Mod.Name, Mod.UserID,
				Utils.ToCSV(true, Engine.eng.Devices.Select(d => (object)(!Mod.Devices.Contains(d.Model.Serial)?0:1)).ToArray()),
				Mod.RFID);
			for (int i = 0; i < 11; i++)
				if (Mod.Fingers[i] != null)
				{
					sb.AppendFormat(", {0}{1}[{2}]", FingerLbl[i], i,
						Mod.Fingers[i].FunctionMask64
	                   );
           }
            return sb.ToString();
        }
		#endregion
	}
}
