/*
 * Keeps the state of one user being edited: name, ID, device access, schedule fields and a list of
 * enrolled fingers and card, each with a 64-bit function mask. SetData loads a user by its 1-based
 * position in a CsData user list, and SetFingers rebuilds the finger list from that user's model.
 * Edits stay local until Save, SaveFinger, Delete or DeleteFinger write them to the engine's user
 * table and database. Several of these then call DeviceSync. FingerIx selects which Fingers entry
 * the function-mask methods act on.
 */
namespace dorvaRia {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Crestron.SimplSharp;
	using dorvaRia.Controller;
	/// <summary>
	/// One enrolled finger or card slot as shown for editing; FingerID is the slot number, 0 to 9
	/// for fingers and 10 for the card.
	/// </summary>
	public class CsFinger {
        const UInt64 MASK64_AND = 0xFFFFFFFFFFFF0000;
		public UInt16 FingerID;
        public UInt64 FunctionMask64;
        /// <summary>
        /// Exposes only the low 16 bits of FunctionMask64; the setter keeps the upper 48 bits, so a
        /// 16-bit edit never clears functions 17 to 64.
        /// </summary>
        public UInt16 FunctionMask {
            get { return (ushort)(FunctionMask64 & 0xFFFF);  }
            set { FunctionMask64 = (FunctionMask64 & MASK64_AND) | value; }
        }
		internal DateTime Reg;
        /// <summary>
        /// A DateFrmt of 0 gives day-first text and any other value gives month-first; if
        /// formatting throws, an empty string is returned.
        /// </summary>
        public string GetDate() {
            try {
            return Reg.ToString(Engine.eng.DateFrmt==0 ? "dd/MM/yy HH:mm" : "MM/dd/yy HH:mm");
            }catch (Exception) {
                return "";
            }
        }
	}
	public class CsUserData {
		protected const UInt16 u0 = 0;
		protected const UInt16 u1 = 1;
		/// <summary>
		/// Set by each constructor call, so it refers to the most recently created instance.
		/// </summary>
		internal static CsUserData Data;

		public CsUserData() {
			Data = this;
			Reset();
		}

		/// <summary>
		/// Is current user data valid.
		/// Trhe name needs to be valid (Not empty)
		/// and if the UserID == 0 name needs to be unique.
		/// In case of UseID != 0 there can be only one user associated with the given UserID
		/// </summary>
		/// <returns></returns>
		public UInt16 GetUserOK() {
			if (String.IsNullOrEmpty(Name)) 
				return 0;
			CUser cu = Engine.eng.Users.Values.FirstOrDefault(u=>u.Mod.Name==Name);
			if (cu != null && cu.Mod.UserID != UserID)
				return 0;
			return 1;				
		}

		public void Reset() {
			try {
			UserID = u0;
			curUser = null;
			FingerIx = u0;
			Name = string.Empty;
			Fingers = null;
			FingerMask = u0;
			// One bit per known device: with 3 devices, (1 << 3) - 1 = 7, so every device is
			// selected for a new user.
			DeviceMask = (ushort)((1 << Engine.eng.Devices.Count) - 1);
			// 127 sets the seven low bits.
			DaysFlag = 127;
			AllDay = 1;
			FromHHMM = 0;
			ToHHMM = 0;
			}catch (System.Exception ex) {
				Utils.ErrorLogException("CsUserData.Reset", ex);
				}
			}
		/// <summary>
		/// Bit i of FingerMask marks finger slot i; bit 10 marks the card, which is listed whenever
		/// RFID is nonzero, with a zero-mask placeholder if slot 10 has no record. Example: fingers
		/// 1 and 5 plus a card give a mask of 0x422 and three Fingers entries.
		/// </summary>
		public void SetFingers() {
			try {
			FingerIx = u0;
			int mask = 0;
			int ix = 0;
            // With no loaded user this returns early, and Fingers and FingerMask keep their
            // previous values.
            if (curUser == null) return;
            for (int i = 0; i < 10;i++ ) {
                var fng = curUser.Mod.Fingers[i];
                if (fng != null) {
                    mask |= 1 << i;
                    _fng[ix++] = new CsFinger() {
                        FingerID = (UInt16)i, FunctionMask64 = fng.FunctionMask64,
						Reg=fng.Saved
                    };
                }
            }
            if (curUser.Mod.RFID!=0) {
                mask |= (1 << 10);
                var fng = curUser.Mod.Fingers[10];
                if (fng != null) {
                    _fng[ix++] = new CsFinger() {
                        FingerID = (UInt16)(10),
                        FunctionMask64 = fng.FunctionMask64,
						Reg = fng.Saved
                    };
                } else {
                    _fng[ix++] = new CsFinger() {
                        FingerID = (UInt16)(10),
                        FunctionMask64 = 0,
						Reg = DateTime.MinValue
                    };
                }
            }
            // _fng is a shared scratch array, so it is copied out here; the CsFinger objects
            // themselves are new on each call.
            Fingers = ix > 0 ? _fng.Take(ix).ToArray() : null;
            FingerMask = (UInt16)mask;
			}catch (Exception ex) {
				Utils.ErrorLogException("CsUserData.SetFingers", ex);
				}
			}
		public UInt16 Count {
			get {	return (ushort)(Fingers==null ? 0: Fingers.Length); }
		}
		/// <summary>
		/// Static, so every instance fills the same 11-slot buffer, one slot per possible finger or
		/// card.
		/// </summary>
		static readonly CsFinger[] _fng = new CsFinger[11];

		#region Fields & Properties
		public UInt16 FingerMask,  DeviceMask;
		public UInt32 UserID { get; private set; }
		public string Name {
			get { return _name; }
			set { 
                _name = String.IsNullOrEmpty(value) ? String.Empty : value.ToUpper(); }
			}
        public UInt16 DaysFlag { get; set; }
        public UInt16 AllDay { get; set; }
        public UInt16 FromHHMM { get; set; }
        public UInt16 ToHHMM { get; set; }

        private CUser curUser;
        private UInt16 _fingerIx;
        /// <summary>
        /// curent fingerIx, 0-none, [1..Fingers.Length]
        /// </summary>
        public UInt16 FingerIx {
            get {return UserID != 0 && _fingerIx <= Count  ? _fingerIx : (_fingerIx = 0); }
            set { _fingerIx = UserID == 0 || value > Count ? (UInt16)0 : value;}
        }
        public CsFinger[] Fingers;

        /// <summary>
        /// Indexed by FingerID, so slot 10, the card, uses the last name.
        /// </summary>
        readonly static string[] frNames = new[]{"Left Little", "Left Ring", "Left Middle", "Left Index", "Left Thumb", 
            "Right Thumb", "Right Index", "Right Middle", "Right Ring", "Right Little","RFiD"};
        #endregion
        private string _name;

		#region Methods
		/// <summary>
		/// ix0 is 1-based into data.Users; 0 or a value past the end resets the editor and returns
		/// 0. On success it returns the loaded UserID; any exception is logged, followed by a reset
		/// and a return of 0.
		/// </summary>
		public uint SetData(ushort ix0,ref CsData data) {
			try {
				if (ix0 == 0 || ix0 > data.Users.Length) {
					Reset();
					return u0;
					}
				UserID = data.Users[ix0 - 1].UserID;
				curUser = data.Eng.GetUser(UserID);
				Name = curUser.Mod.Name;
				SetFingers();
				// Bit n is set when the user's device list holds the serial of the n-th device in
				// data.Devices.
				DeviceMask = (UInt16)data.Devices.Select((d, n) => curUser.Mod.Devices.Contains(d.Ser) ? 1 << n : 0).Aggregate(0, (s, m) => s |= m, r => (UInt16)r);
				DaysFlag = curUser.Mod.DaysFlag;
				AllDay = curUser.Mod.AllDay;
				FromHHMM = curUser.Mod.FromHHMM;
				ToHHMM = curUser.Mod.ToHHMM;
				return UserID;
				}catch (System.Exception ex) {
				Utils.ErrorLogException("CsUserData.SetData "+ix0, ex);
				}
			Reset();
			return u0;
			}

		public UInt16 SetName(string name) {
			try {
			Name = name;
			return GetUserOK();
			}catch (System.Exception ex) {
				Utils.ErrorLogException("CsUserData.SetName",ex);
				} 
			return 0;
			}


        /// <summary>
        /// A new user (UserID 0) gets the highest stored ID plus 1, or 1 when none exist, and is
        /// added to both the engine table and the database under lockUsers. A nonzero sync triggers
        /// a device sync after the database save.
        /// </summary>
        public void Save(ref CsData data,UInt16 sync) {
            try {
            if (GetUserOK() == 0) {
                Utils.ErrorLogErrorFormatted("CsUserData.Save Invalid data UserID {0}, Name {1}",UserID,Name);
                return;
            }
            CUser CurrentUser=null;
            if (UserID == 0) {
                UserID = data.Eng.DB.Users.Count == 0 ? 1 : data.Eng.DB.Users.Max(u => u.UserID) + 1;
                var upd = new dorvaRia.Model.MUser() { Name = Name, UserID = UserID };
                    CurrentUser = new CUser(upd);
                try {
                    data.Eng.lockUsers.Enter();
                    data.Eng.Users.Add(upd.UserID, CurrentUser);
                    data.Eng.DB.Users.Add(upd);
                } catch (Exception ex) {
                    Utils.ErrorLogException("CsUserData.Save.lockUsers", ex);
                } finally { data.Eng.lockUsers.Leave(); }
            }
            if (UserID == 0 || (CurrentUser = data.Eng.GetUser(UserID)) ==null) {
                Utils.ErrorLogError("CsUserData.Save invalid UserID " + UserID);
                return;
            }
            curUser = CurrentUser;
            CurrentUser.Mod.Name = Name;
            CurrentUser.Mod.DaysFlag = DaysFlag;
            CurrentUser.Mod.AllDay = AllDay;
            CurrentUser.Mod.FromHHMM = FromHHMM;
            CurrentUser.Mod.ToHHMM = ToHHMM;
            // Makes the user's device list match DeviceMask: with 3 devices and a mask of 5,
            // devices 0 and 2 are added if absent and device 1 is removed if present.
            int mask = DeviceMask;
            for (int i = 0; i < data.DeviceCount; i++) {
                var ser = data.Devices[i].Ser;
                var doUse = (mask & (1 << i)) != 0;
                if (doUse != CurrentUser.Mod.Devices.Contains(ser)) {
                    if (doUse) CurrentUser.Mod.Devices.Add(ser);
                    else CurrentUser.Mod.Devices.Remove(ser);
                }
            }
            data.Eng.DB.Save();
            if (sync != 0) Engine.eng.DeviceSync(0);
            }catch (Exception ex) {
                Utils.ErrorLogException("CsUserData.Save", ex);
                }
            }

        /// <summary>
        /// The device sync runs on the engine thread after a one-second sleep.
        /// </summary>
        public void Delete(ref CsData data) {
            try {
                if (UserID == 0) {
                    Utils.ErrorLogError("CsUserData.Delete invalid UserID " + UserID);
                    return;
                }
                data.Eng.UserDelete(UserID);
                Engine.eng.EngineThread.Invoke(eng => {
                    CrestronEnvironment.Sleep(1000);
                    eng.DeviceSync(0);
                });
            } catch (Exception ex) {
                Utils.ErrorLogException("CsUserData.Delete", ex);
            }
        }
        /// <summary>
        /// An unsaved user is saved first, without a sync, so enrolment has a real UserID.
        /// ScanDevice 0 means no device is chosen. Slot 10 enrols a card and slots 0 to 9 enrol
        /// fingers.
        /// </summary>
        public void EnrollFinger(ref CsData data,UInt16 fingerIx) {
            try {
                var devIx = Engine.eng.ScanDevice;
                if (UserID == 0) Save(ref data,0);
            if (UserID == 0 || fingerIx >= 11 || devIx == 0) {
                    Utils.ErrorLogErrorFormatted("CsUserData.EnrollFinger Cannor enroll with userid {0}, fingerIx {1}, devIx {2}", UserID, fingerIx, devIx);
                return;
                    }
            if (fingerIx == 10) Engine.eng.UserAddRFID(devIx, UserID);
            else Engine.eng.UserAddFinger(devIx, UserID, fingerIx);
            } catch (Exception ex) {
                Utils.ErrorLogException("CsUserData.EnrollFinger", ex);
            }
        }
        /// <summary>
        /// Changes only the local copy of the selected finger; SaveFinger writes it to the model.
        /// </summary>
        public void SetFunctionMask(UInt16 mask) {
            try {
                if (FingerIx == 0) return ;
                var fng = Fingers[FingerIx-1];
                fng.FunctionMask=mask;
            }catch (Exception ex) {
                Utils.ErrorLogException("CsUserData.SetFunctionMask", ex);
                }
            } 

        /// <summary>
        /// tog is a 1-based bit number from 1 to 64: tog 3 flips bit 2 (value 4).
        /// </summary>
        public void TogFunctionMask(UInt16 tog) {
            try {
                if (FingerIx==0 || tog==0 || tog>64) return ;
                Fingers[FingerIx-1].FunctionMask64 ^=(UInt64)1 << (int)( tog-1);
            }catch (Exception ex) {
                Utils.ErrorLogException("CsUserData.TogFunctionMask", ex);
                }
            } 
        /// <summary>
        /// Passes the full 64-bit mask to the Fun64 handler when one is set, but returns only the
        /// low 16 bits.
        /// </summary>
        public UInt16 GetFunctionMask() {
            try {
                if (FingerIx != 0) {
                    var fng = Fingers[FingerIx - 1];
                    if (Engine.eng.Fun64 != null) 
                        Engine.eng.Fun64.OnFingerFun64(fng.FunctionMask64);
                    return fng.FunctionMask;
                }
            } catch (Exception ex) {
                Utils.ErrorLogException("CsUserData.GetFunctionMask", ex);
            }
            return 0;
        }
        public string GetFingerName() {
            return FingerIx != 0 ? frNames[Fingers[FingerIx - 1].FingerID] : "";
        }
        /// <summary>
        /// Copies the selected entry's mask into the model; for a card slot without a record, a
        /// record stamped with the current time is created first.
        /// </summary>
        public void SaveFinger() {
            try {
            CUser user;
            if (FingerIx==0 || (user = Engine.eng.GetUser(UserID))==null) return;
            var fingerID = Fingers[FingerIx - 1].FingerID;
            var fng=user.Mod.Fingers[fingerID];
                if (fng == null) {
                    if (fingerID != 10) return;
                    fng = user.Mod.Fingers[fingerID] = new Model.MFinger() { Saved = Engine.Now };
                }
            UInt64 LastSaved=fng.FunctionMask64=Fingers[FingerIx-1].FunctionMask64;
            // & binds tighter than ^, so notSaved has every bit clear that is both set here and
            // unique. Example: unique mask 0x3 and saved mask 0x5 give ~0x1, so bit 0 is removed
            // from every other listed finger.
            var notSaved = UInt64.MaxValue ^ LastSaved &Engine.eng.FunctionUnique_mask;
            if ((notSaved != UInt64.MaxValue) & Fingers.Length >1) {
                //Not all bits saved, set to not saved all fingers
                for (int i = 0; i < Fingers.Length;i++ ) {
                    if (i == FingerIx-1) continue;
                    var mfn =user.Mod.Fingers[Fingers[i].FingerID];
                    var cfn =Fingers[i];
                    cfn.FunctionMask64 &=notSaved;
                    // A card listed with no stored record has no model entry to clear.
                    if (mfn != null) mfn.FunctionMask64 = cfn.FunctionMask64;
                    }
                }
            Engine.eng.DB.Save();
			}catch (Exception ex) {
				Utils.ErrorLogException("CsUserData.SaveFinger", ex);
				}
   
            }

        public void DeleteFinger() {
            try {
            CUser user;
            if (FingerIx == 0 || (user = Engine.eng.GetUser(UserID)) == null) return;
            Engine.eng.UserDeleteFinger(user.Mod.UserID, Fingers[FingerIx - 1].FingerID);
                Engine.eng.DeviceSync(0);
            }catch (Exception ex) {
                Utils.ErrorLogException("CsUserData.DeleteFinger", ex);
                }
            } 
		#endregion
		}
	}
