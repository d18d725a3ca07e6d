/*
 * Records an input event as an Attempt that always succeeds and carries no user, finger, relay,
 * RFID, transaction or coupling code. It keeps only the input mask, which serves as Who.
 */
using System;

namespace dorvaRia.Protocol {
    public class IOAttempt : Attempt {
        public override bool Successful { get { return true; } }
        public override uint? UserID { get { return null; } }
        public override FingerID? Finger { get { return null; } }
        public override byte? RelayID { get { return null; } }
        public override ulong? RFID { get { return null; } }
        public override uint? TransactionID { get { return null; } }
        public override uint? CouplingCode { get { return null; } }
        public uint InputMask { get; private set; }

        public override string OK { get { return "IO"; } }
        /// <summary>
        /// Shown in binary, so a mask of 5 gives "101".
        /// </summary>
        public override string Who { get { return Convert.ToString(InputMask, 2); } }
        public IOAttempt(uint inputMask, DateTime? time) : base(true, time) { InputMask = inputMask; }
        /// <summary>
        /// Both checks pass whatever values are expected.
        /// </summary>
        public override bool[] Test(uint? expactedCouplingCode, uint? expactedTransactionID) { return new bool[] { true, true }; } 
} }
