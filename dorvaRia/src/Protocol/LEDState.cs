/*
 * Names LED display states as codes 0x00 to 0x05.
 */
using System;

namespace dorvaRia.Protocol {

	/// <summary>
	/// LED
	/// </summary>
	[Flags]
	public enum LEDState {
		Off = 0x00,
		Green = 0x01,
		Yellow = 0x02,
		Red = 0x03,
		Blink = 0x04,
		BlinkDouble = 0x05
	}
}
