using Newtonsoft.Json;

namespace dorvaRia.Model
{
    internal class MUser
    {
        public string Name { get; set; }

        public uint UserID { get; set; }

        [JsonIgnore]
        public ulong RFID
        {
            get
            {
                return ((this.RFID1 & (ulong)uint.MaxValue) << 32) | (this.RFID2 & (ulong)uint.MaxValue);
            }
            set
            {
                this.RFID1 = (value >> 32) & (ulong)uint.MaxValue;
                this.RFID2 = value & (ulong)uint.MaxValue;
            }
        }

        public ulong RFID1 { get; set; }

        public ulong RFID2 { get; set; }

        public ushort DaysFlag { get; set; }

        public ushort AllDay { get; set; }

        public ushort FromHHMM { get; set; }

        public ushort ToHHMM { get; set; }

        public MFinger[] Fingers = new MFinger[11];

        public System.DateTime LastSaved { get; set; }

        public System.Collections.Generic.List<string> Devices = new System.Collections.Generic.List<string>();
    }
}
