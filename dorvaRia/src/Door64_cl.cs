using System;

namespace dorvaRia
{
    public class Door64_cl
    {
        private Engine eng;

        public ushort ID { get; private set; }

        public delegate void DelegateLastScan(uint mask0, uint mask1);

        public Door64_cl.DelegateLastScan CsLastScan { get; set; }

        public Door64_cl()
        {
            this.CsLastScan = delegate (uint m0, uint m1)
            {
            };
        }

        public void Init(ushort id)
        {
            try
            {
                this.ID = id;
                Engine.eng.Doors64[id - 1] = this;
            }
            catch (System.Exception e)
            {
                Crestron.SimplSharp.ErrorLog.Exception(this + ".Init", e);
            }
        }

        public override string ToString()
        {
            return string.Format("Door64[{0}]", this.ID);
        }

        internal void OnLastScan(ulong mask)
        {
            this.CsLastScan((uint)mask, (uint)(mask >> 32));
        }
    }
}
