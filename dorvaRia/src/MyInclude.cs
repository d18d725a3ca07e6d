/*
 * Holds device and user record structs plus the EncCmd codes.
 */
using System;
using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronSockets;
using dorvaRia.Controller;
using dorvaRia.Protocol;

namespace dorvaRia {
	/// <summary>
	/// Device
	/// </summary>
	public struct CsDevice {
		public string Ser;
		public string Name;
		public string License;
		public string Version;
	}

	/// <summary>
	/// User
	/// </summary>
	public struct CsUser {
		public uint UserID;
		public string Name;
	}

	/// <summary>
	/// Each EncCmd value sets only the top three bits of a 16-bit word: 0x2000 is 1 &lt;&lt; 13,
	/// 0xE000 is 7 &lt;&lt; 13.
	/// </summary>
	public enum EncCmd {
		ByteFrame = 0x2000,
		NibbleFrame = 0x4000,
		Add = 0x6000,
		Xor = 0x8000,
		Rotate = 0xA000,
		Swap = 0xC000,
		UseMethod = 0xE000
	}
}
