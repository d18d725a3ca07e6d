/*
 * Two 32-bit packed values read from byte buffers and serialized to JSON through Raw only. UFR
 * packs a user ID in bits 8 to 31, a finger ID in bits 4 to 7 and a relay ID in bits 0 to 3.
 * RawTime packs a date and a time of day.
 */
using System;
using Newtonsoft.Json;

namespace dorvaRia {
	public struct UFR {
		public UInt32 Raw { get; set; }
		/// <summary>
		/// Ordered User Finger Relay
		/// </summary>
		[JsonIgnore]
		public UInt32 UserUFR { get { return (UInt32)(Raw | 0xF0); } }
		[JsonIgnore]
		public UInt32 UserID {
			get { return (UInt32)(Raw >> 8); }
			// value is shifted left 8 bits, so only its low 24 bits fit; the low byte of Raw is
			// kept.
			set { Raw = (UInt32)((Raw & 0xFF) | (value << 8)); }
		}
		[JsonIgnore]
		public int FingerID {
			get { return (int)(Raw >> 4) & 0x0F; }
			set { Raw = (Raw & 0xFFFFFF0F) | (UInt32)((value << 4)); }
		}
		[JsonIgnore]
		public int RelayID {
			get { return (int)Raw & 0x0F; }
			set { Raw = (Raw & 0xFFFFFFF0) | (UInt32)(value); }
		}
		public void FromBytes(byte[] buf, int ix) {
			Raw = BitConverter.ToUInt32(buf, ix);
		}
		public override String ToString() {
			return String.Format("UFR[{0}]U[{1}]F[{2}]R[{3}]", Raw, UserID, FingerID, RelayID);
			}
		}
	public struct RawTime {
		public UInt32 Raw { get; set; }
		[JsonIgnore]
		public DateTime? Time {
			get { 
				if (Raw==0) return null;
				try {
				// Bits 26 to 31 are years after 2000, bits 22 to 25 the month, bits 17 to 21 the
				// day, and the low 17 bits seconds of the day: 3661 gives 01:01:01. Field values
				// that DateTime rejects give null.
				return new DateTime(((int)(Raw >> 26) & 0x3F) + 2000, (int)(Raw >> 22) & 0x0F, (int)(Raw >> 17) & 0x1F,
							(int)(Raw & 0x1FFFF) / 3600, (int)(Raw & 0x1FFFF) / 60 % 60, (int)(Raw & 0x1FFFF) % 60);
				}catch (ArgumentOutOfRangeException) {
					return null;}
				} 
		}
		public void FromBytes(byte[] buf, int ix) {
			Raw = BitConverter.ToUInt32(buf, ix);
		}
		public override String ToString() {
			var t = Time;
			return t != null ? Time.Value.ToString() : "null";
			}
		}
	}
