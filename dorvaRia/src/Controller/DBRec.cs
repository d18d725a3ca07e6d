/*
 * Builds a record from buf at offset ix, with UFR read at ix, Time at ix + 4 and a 32-bit CRC at
 * ix + 8, and formats the three for display.
 */
using System;

namespace dorvaRia.Controller
{
    public class DBRec
    {
        public UInt32 CRC;
        public UFR UFR;
        public RawTime Time;

        public DBRec(byte[] buf, int ix)
        {
            UFR.FromBytes(buf, ix);
            Time.FromBytes(buf, ix + 4);
            CRC = BitConverter.ToUInt32(buf, ix + 8);
        }

        public override string ToString()
        {
            return string.Format("UFR:{0}, Time:{1}, CRC:0x{2:X}", UFR, Time, CRC);
        }
    }
}
