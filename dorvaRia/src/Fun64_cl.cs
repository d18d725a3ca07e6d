/*
 * Passes a 64-bit per-finger function mask to a callback as two 32-bit halves. The object
 * registers itself with the engine in Init. It flips single mask bits of the selected finger, then
 * reports the new mask.
 */
namespace dorvaRia
{
    using System;
    using Crestron.SimplSharp;

    public class Fun64_cl
    {

        /// <summary>
        /// Event handler delegate method CSFingerFun64
        /// </summary>
        /// <param name="mask0">Function mask for finger, low 32 bits</param>
        /// <param name="mask1">Function mask for finger, high 32 bits</param>
        public delegate void CSFingerFun64_del(uint mask0, uint mask1);
        public CSFingerFun64_del CSFingerFun64 { get; set; }

        /// <summary>
        /// Mask 0x0000000100000002 gives mask0 2 and mask1 1.
        /// </summary>
        internal void OnFingerFun64(ulong mask) { CSFingerFun64.Invoke((uint)(mask), (uint)(mask >> 32)); }

        public Fun64_cl()
        {
            // An empty handler lets Invoke run before any handler is assigned.
            this.CSFingerFun64 = delegate(uint m0, uint m1) { };
        }

        public void Init()
        {
            try {
                Engine.eng.Fun64 = this;
            } catch (Exception e) { ErrorLog.Exception("Fun64.Init", e); }
        }

        public void TogFunctionMask(ushort tog)
        {
            try {
                CsUserData userData = CsUserData.Data;
                // FingerIx is 1-based, with 0 meaning no finger; tog is a 1-based bit number from
                // 1 to 64.
                if (userData.FingerIx == 0 | tog == 0 | tog > 64) { return; }
                var fr = userData.Fingers[userData.FingerIx - 1];
                // The shift binds tighter than the XOR, so tog 3 flips bit 2 (value 4).
                fr.FunctionMask64 = fr.FunctionMask64 ^ 1UL << tog - 1;
                this.OnFingerFun64(fr.FunctionMask64);
            } catch (Exception e) { Utils.ErrorLogException(this+".TogFunctionMask "+tog, e); }
        }
    }
}
