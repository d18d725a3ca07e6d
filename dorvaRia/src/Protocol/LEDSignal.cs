/*
 * Defines the LED patterns a device can be told to show as one byte code for a left and a right
 * LED. The named instances cover codes 13 to 36. FromLEDStates maps a pair of LEDState values to
 * one of these codes.
 */
namespace dorvaRia.Protocol
{
	public struct LEDSignal
	{
		/// <summary>
		/// The raw code. The constructor accepts any byte, not only the named ones.
		/// </summary>
		public readonly byte Signal;

		public static readonly LEDSignal Off_Off = new LEDSignal(13); //0xD
		public static readonly LEDSignal Green_Off = new LEDSignal(14); //0xE
		public static readonly LEDSignal Off_Green = new LEDSignal(15); //0xF
		public static readonly LEDSignal Green_Green = new LEDSignal(16); //0x10
		public static readonly LEDSignal Blink_Off = new LEDSignal(17); //0x11
		public static readonly LEDSignal Blink_Green = new LEDSignal(18); //0x12
		public static readonly LEDSignal Off_Blink = new LEDSignal(19); //0x13
		public static readonly LEDSignal Green_Blink = new LEDSignal(20); //0x14
		public static readonly LEDSignal Blink_Blink = new LEDSignal(21); //0x15
		public static readonly LEDSignal Blink_Blink_Alternating = new LEDSignal(22); //0x16
		public static readonly LEDSignal DoubleBlink_Blink_Alternating = new LEDSignal(23); //0x17
		public static readonly LEDSignal Blink_DoubleBlink_Alternating = new LEDSignal(24); //0x18
		public static readonly LEDSignal Red_Off = new LEDSignal(25); //0x19
		public static readonly LEDSignal Off_Red = new LEDSignal(26); //0x1A
		public static readonly LEDSignal Red_Red = new LEDSignal(27); //0x1B
		public static readonly LEDSignal Yellow_Off = new LEDSignal(28); //0x1C
		public static readonly LEDSignal Off_Yellow = new LEDSignal(29); //0x1D
		public static readonly LEDSignal Yellow_Yellow = new LEDSignal(30); //0x1E
		public static readonly LEDSignal Green_Red = new LEDSignal(31); //0x1F
		public static readonly LEDSignal Green_Yellow = new LEDSignal(32); //0x20
		public static readonly LEDSignal Red_Green = new LEDSignal(33); //0x21
		public static readonly LEDSignal Yellow_Green = new LEDSignal(34); //0x22
		public static readonly LEDSignal Red_Yellow = new LEDSignal(35); //0x23
		public static readonly LEDSignal Yellow_Red = new LEDSignal(36); //0x24

		public LEDSignal(byte signal)
		{
			this.Signal = signal;
		}

		public static LEDSignal? FromLEDStates(LEDState left, LEDState right)
		{
			// The left state goes in the high nibble and the right state in the low nibble. For
			// example, a left value of 1 and a right value of 3 give 0x13 (19), which returns
			// Green_Red.
			switch (((byte) left << 4) | (byte) right)
			{
				case 0 :
					return Off_Off;
				case 1 :
					return Off_Green;
				case 2 :
					return Off_Yellow;
				case 3 :
					return Off_Red;
				case 4 :
					return Off_Blink;
				case 16 :
					return Green_Off;
				case 17 :
					return Green_Green;
				case 18 :
					return Green_Yellow;
				case 19 :
					return Green_Red;
				case 20 :
					return Green_Blink;
				case 32 :
					return Yellow_Off;
				case 33 :
					return Yellow_Green;
				case 34 :
					return Yellow_Yellow;
				case 35 :
					return Yellow_Red;
				case 48 :
					return Red_Off;
				case 49 :
					return Red_Green;
				case 50 :
					return Red_Yellow;
				case 51 :
					return Red_Red;
				// A left value of 4 has a case only with right values 0, 1, 4 and 5. For example,
				// left 4 with right 2 (66) falls through to null.
				case 64 :
					return Blink_Off;
				case 65 :
					return Blink_Green;
				// Pairs made only of the values 4 and 5 select the blinking patterns: 68 gives
				// Blink_Blink, 69 and 84 give the two double-blink alternations, and 85 gives
				// Blink_Blink_Alternating.
				case 68 :
					return Blink_Blink;
				case 69 :
					return Blink_DoubleBlink_Alternating;
				case 84 :
					return DoubleBlink_Blink_Alternating;
				case 85 :
					return Blink_Blink_Alternating;
				// Any combination without a case, including any state above 5, returns null rather
				// than a default signal. Callers must check for null.
				default :
					return null;
			}
		}
	}
}
