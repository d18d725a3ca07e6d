/*
 * Defines byte and word codes for the reader protocol: finger slots, terminal-side and server-side
 * command codes, a register address, sub commands and block command bytes. The enums only hold
 * values; nothing here acts on them.
 */
using System;
using Crestron.SimplSharp;
using Crestron.SimplSharp.Cryptography;
using dorvaRia.Controller;


namespace dorvaRia.Protocol {
	/// <summary>
	/// Slots 0x00 to 0x09 run from the left little finger to the right little finger; 0x0A is RFID
	/// and 0xFF covers all.
	/// </summary>
	public enum FingerID : byte {
		LeftLittle = 0x00,
		LeftRing = 0x01,
		LeftMiddle = 0x02,
		LeftIndex = 0x03,
		LeftThumb = 0x04,
		RightThumb = 0x05,
		RightIndex = 0x06,
		RightMiddle = 0x07,
		RightRing = 0x08,
		RightLittle = 0x09,
		RFID = 0x0A,
		Undefined = 0x0B,
		All = 0xFF
	}

	public enum TerminalCmd : byte {
		Start = 0x80,
		Ready = 0x81,
		Enrolling = 0x82,
		Enrolled = 0x83,
		EnrollError = 0x84,
		Error = 0x85,
		LogCode = 0x86,
		History = 0x87,
		Enter = 0x88,
		BadFinger = 0x89,
		UserFingers = 0x8A,
		UserName = 0x8F,
		EnterNoOpen = 0x8B,
		SetRelay = 0x8C,
		FingerSize = 0x8D,
		FingerRecord = 0x8E,
		VersionModule = 0x91,
		Check = 0x9E,
		/// <summary>
		/// SDKMain shares the value 4 with ServerCmd.SDKMain, while every other terminal code is
		/// 0x80 or above.
		/// </summary>
		SDKMain = 0x04,
		IOState = 0x94,
		CheckFile = 0xA4,
		Service = 0xB8
	}

	public enum ServerCmd : byte {
		NOANSWER = 0x40,
		NewEncryption = 0x00,
		GetModuleVersion = 5,
		LED = 75,
		DatabaseCheck = 15,
		SyncTime = 33,
		GetState = 34,
		SetStateNormal = 35,
		SetStateReset = 100,
		DatabaseEmpty = 37,
		GetUserFingers = 38,
		GetUserName = 46,
		RemoveUser = 39,
		Enroll = 40,
		ModifyRelay = 41,
		SetRelay = 42,
		SetPreselection = 44,
		SetUserName = 45,
		AddFinger = 47,
		GetFingerSize = 48,
		GetFinger = 49,
		SetBaudrate = 50,
		SetModuleParm = 57,
		SetDeveloperID = 59,
		SDKMain = 4,
		GetModuleParam = 56,
		StartDownload = 23,
		WriteDownload = 24,
		CloseDownload = 25,
		CheckFile = 9, // [0x0009]
		Execute = 30, // [0x001E]
		DeviceBuzzerSet = 60,
	}

	/// <summary>
	/// Reader registers written with SetModuleParm.
	/// </summary>
	public enum RegistersAdr : uint {
		ConfContact = 0x124,
	}

	/// <summary>
	/// SubCmdSdkMain
	/// </summary>
	public enum SubCmdSdkMain : uint {
		GetRFID = 0x0000000000,
		SetRFID = 0x0000000001,
		EnrollRFID = 0x0000000002,
		RFIDOnOff = 0x0000000004,
	}

	public enum SubCmdEasemateTest : uint {
		GetImage = 0x00000000,
		Echo = 0x000000FE,
	}

	/// <summary>
	/// BlockCmd
	/// </summary>
	[Flags]
	public enum BlockCmd {
		Default = 0x80,
		/// <summary>
		/// Each value is Default 0x80 ORed with BlockCmds2 bits: Short 0xA0 = 0x80 | 0x20, Reset
		/// 0xB0 adds 0x10 to Short, and StartIdentify 0xBC = 0x80 | 0x20 | 0x1C.
		/// </summary>
		Short = 0xA0,
		Alive = 0xC0,
		Reset = 0xB0,
		Identify = 0xA8,
		NoAnswer = 0x84,
		Reboot = 0x82,
		IERead = 0x81,
		StartIdentify = 0xBC
	}
}
