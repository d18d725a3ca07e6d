/*
 * Holds stored finger metadata for JSON serialization. The 64-bit function mask is kept as four
 * 16-bit properties, FunctionMask for bits 0-15 up to FunctionMask3 for bits 48-63, and
 * FunctionMask64 is excluded from JSON because it only combines and splits them.
 */
using Newtonsoft.Json;
using System;

namespace dorvaRia.Model
{
    class MFinger
    {
        [JsonIgnore]
        public UInt64 FunctionMask64
        {
            // For example, FunctionMask 0x0001 and FunctionMask2 0x0002 give 0x0000000200000001,
            // and the setter splits such a value back into the same four parts.
            get { return FunctionMask | ((UInt64)FunctionMask1 << 16) | ((UInt64)FunctionMask2 << 32) | ((UInt64)FunctionMask3 << 48); }
            set { FunctionMask = (UInt16)value; FunctionMask1 = (UInt16)(value >> 16); FunctionMask2 = (UInt16)(value >> 32); FunctionMask3 = (UInt16)(value >> 48); }
        }

        public UInt16 FunctionMask { get; set; }
        public UInt16 FunctionMask1 { get; set; }
        public UInt16 FunctionMask2 { get; set; }
        public UInt16 FunctionMask3 { get; set; }

        public Int32 DataLength { get; set; }

        public DateTime Saved { get; set; }

        public UInt32 CRC { get; set; }
    }
}
