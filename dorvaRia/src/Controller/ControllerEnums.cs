using System;

namespace dorvaRia.Controller {

	/// <summary>
	/// Block command bits
	/// </summary>
	[Flags]
	internal enum BlockCmds2 : byte {
		Default = 0x80,
		Alive = 0x40,
		Short = 0x20,
		Reset = 0x10,
		Identify = 0x08,
		NoAnswer = 0x04,
		Reboot = 0x02,
		IERead = 0x01,
		/// <summary>
		/// 0x1C is Reset | Identify | NoAnswer (0x10 + 0x08 + 0x04).
		/// </summary>
		StartIdentify = 0x1C
	}

	/// <summary>
	/// Result of an activity step
	/// </summary>
	public enum CActivityResult {
		/// <summary>
		/// ERR is the only negative value, so a result below zero means failure.
		/// </summary>
		ERR = -1,
		OK_Stay = 0,
		OK_Next = 1
	}
}
