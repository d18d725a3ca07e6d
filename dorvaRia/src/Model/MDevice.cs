using System;

namespace dorvaRia.Model
{
    public class MDevice
    {

        public String Name { get; set; }

        public String Serial { get; set; }

        public Int32 DeviceIx { get; set; }

        public Int32 BusID { get; set; }

        public String Lic { get; set; } = String.Empty;
    }
}
