/*
 * Describes one access attempt reported by a device: success, time, and the user, finger, relay or
 * RFID involved. Test compares its coupling code and transaction ID with expected values and
 * records a mismatch message. Who and OK then report that message instead of the normal outcome.
 */
using System;
using Crestron.SimplSharp;
using GlobalPin = System.UInt16;
using MACAdress = System.Int64;

namespace dorvaRia.Protocol
{
	public class Attempt
	{
		/// <summary>
		/// Set only by Test. Once set, it overrides the output of both Who and OK.
		/// </summary>
		string errorMsg;

		public virtual bool Successful { get; private set; }
		public virtual DateTime? Time { get; private set; }
		public virtual uint? UserID { get; private set; }
		public virtual FingerID? Finger { get; private set; }
		public virtual byte? RelayID { get; private set; }
		public virtual ulong? RFID { get; private set; }
		public virtual uint? TransactionID { get; private set; }
		public virtual uint? CouplingCode { get; private set; }

		public Attempt(bool successful, DateTime? time)
			: this(successful, time, null, null, null, null, null, null)
		{
		}

		public Attempt(bool successful, DateTime? time, uint? userID, FingerID? finger, byte? relayID, ulong? rfid,
			uint? couplingCode, uint? transactionID)
		{
			Successful = successful;
			Time = time;
			RFID = rfid;
			UserID = userID;
			Finger = finger;
			RelayID = relayID;
			TransactionID = transactionID;
			CouplingCode = couplingCode;
		}

		public virtual string Who
		{
			get
			{
				if (errorMsg != null)
					return errorMsg;
				// RFID takes precedence and prints as 16 hex digits. Otherwise the user, finger
				// and relay are shown, and an attempt with neither gives an empty string.
				return RFID != null
					? $"{RFID:X16}"
					: UserID != null
						? "U=" + UserID + " F="+Finger+" R="+RelayID+""
						: "";
			}
		}
		public virtual string OK
		{
			get
			{
				return errorMsg != null ? "Error" : (Successful ? "OK" : "Bad");
			}
		}
		/// <summary>
		/// Each expectation passed as null counts as a match. Element 0 of the result is the
		/// coupling code check and element 1 is the transaction ID check.
		/// </summary>
		public virtual bool[] Test(uint? expactedCouplingCode, uint? expactedTransactionID)
		{
			bool[] res = new[] {false, false};

			if (expactedCouplingCode == null)
				res [0] = true;
			else
				res [0] = CouplingCode != null && expactedCouplingCode.Value == CouplingCode.Value;

			if (expactedTransactionID == null)
				res [1] = true;
			else
				res [1] = TransactionID != null && expactedTransactionID.Value == TransactionID.Value;
			if (res [0] == false && res [1] == false)
				errorMsg = "Wrong CC and TID";
			else if (res [0] == false)
				errorMsg = "Wrong Coupling Code";
			else if (res [1] == false)
				errorMsg = "Wrong TransactionID";
			return res;
		}
	}
}
