/*
 * Shared helpers for bit and hex text, big-endian conversion, and logging. Each log level writes
 * to the Crestron error log and to AMConsolePrintLine, a replaceable console hook. The catch
 * wrappers run an action or function, log any exception and return false or default.
 * TryStringFormat keeps a malformed format string from throwing inside logging.
 */
using System;
using System.Linq;
using System.Text;
using Crestron.SimplSharp;
using dorvaRia.Controller;
using Newtonsoft.Json;

namespace dorvaRia {
	public static class Utils {

		/// <summary>
		/// Shared buffer for GetBitStr; 64 bits plus 15 spaces need 79 characters.
		/// </summary>
		static char[] tmpBit = new char[80];

		/// <summary>
		/// Convert UInt64 to a string of 0s with a space between segments.
		///  Usefull to see active bits
		/// </summary>
		/// <param name="l"></param>
		/// <returns></returns>
		public static string GetBitStr(UInt64 l) {
			int k = tmpBit.Length - 1;
			int i = 0;
			do {
				if ((i % 4) == 0 && i != 0) tmpBit[k--] = ' ';
				tmpBit[k--] = (char)('0' + (l & 1));
				l >>= 1;
				i++;

			} while (l > 0);
			k++;
			return new string(tmpBit, k, tmpBit.Length - k);
		}

        /// <summary>
        /// Combile items into CSV item1, item2, ...
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static string ToCSV(bool first,params object[] items) {
            if (items == null || items.Length == 0) return string.Empty;
            var sb = new StringBuilder();
            if (!first) sb.Append(",");
            sb.Append(items[0]);
            for (int i = 1; i < items.Length; i++)
                sb.AppendFormat(",{0}", items[i]);

            return sb.ToString();
        }


		public static string ToHex(params byte[] buf) {
			return ToHex(0, buf == null ? 0 : buf.Length, buf);
		}

		/// <summary>
		/// The count is clipped at the buffer end and each byte is written as width-3 hex: ToHex(1,
		/// 5, {0x0A, 0x1B, 0x2C}) gives "[2] 1B 2C".
		/// </summary>
		public static string ToHex(int ix, int len, byte[] buf) {
			if ((len == 0) | (buf == null) || (ix >= buf.Length)) {
				return "[0]";
			}
			int toLen = Math.Min(buf.Length, ix + len);
			var sb = new StringBuilder();
			sb.AppendFormat("[{0}]", toLen - ix);
			for (; ix < toLen; ix++)
				sb.AppendFormat("{0,3:X2}", buf[ix]);
			return sb.ToString();
		}


		/// <summary>
		/// Get UInt64 from 8 bytes in Big endian order. Avalibre (3.03.09) does'n have this
		/// </summary>
		/// <param name="ix"></param>
		/// <param name="buf"></param>
		/// <returns></returns>
		public static UInt64 ToUInt64Big(int ix, params byte[] buf) {
			UInt64 res = 0;
			for (int i = 0; (i < 8) && (ix < buf.Length); i++) {
				res = (res << 8) | buf[ix++];
				}
			return res;
			}


		/// <summary>
		/// Convert UInt64 to Big endian byte aray
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static byte[] ToBytesBig(UInt64 val) {
			// Needed because the loop below only stops on a nonzero byte; other values drop
			// leading zero bytes, so 0x0102 gives {0x01, 0x02}.
			if (val == 0) {
				return new byte[] {0};
				}
			int n = 8;
			for (UInt64 mask = 0xFF00000000000000; (val & mask) == 0; mask >>= 8)
                n--;
			var buf = new byte[n--];
			for (; n >= 0; n--,val >>=8) {
				buf[n] = (byte)(val & 0xFF);
				}
			return buf;
			}

        public static bool LogDebugOn;

        /// <summary>
        /// The flag is checked before formatting so disabled debug messages cost no formatting.
        /// </summary>
        public static void LogDebugFormatted(string format, params object[] args) {
            if (LogDebugOn) LogDebug(TryStringFormat(format, args));
        }
        public static void ErrorLogNoticeFormatted(string format, params object[] args) {
            ErrorLogNotice(TryStringFormat(format, args));
        }
        public static void ErrorLogWarnFormatted(string format, params object[] args) {
            ErrorLogWarn(TryStringFormat(format, args));
        }
        public static void ErrorLogErrorFormatted(string format, params object[] args) {
            ErrorLogError(TryStringFormat(format, args));
        }
        public static void ErrorLogExceptionFormatted(Exception ex, string format, params object[] args) {
            ErrorLogException(TryStringFormat(format, args),ex);
        }

        public static void LogDebug(string msg) {
            if (LogDebugOn) ErrorLogNotice("***Debug: " + msg);
		}

        public static void ErrorLogNotice(string msg) {
            ErrorLog.Notice(msg);
            AMConsolePrintLine(msg);
        }

        public static void ErrorLogWarn(string msg) {
            ErrorLog.Warn(msg);
            AMConsolePrintLine(msg);
        }

        public static void ErrorLogError(string msg) {
            ErrorLog.Error(msg);
            AMConsolePrintLine(msg);
        }

        public static void ErrorLogException(object calling,string method,Exception ex) {
            ErrorLogException(calling.GetType().Name+"."+method,ex);
        }

        public static Action<string> AMConsolePrintLine = msg => CrestronConsole.PrintLine(msg);

        /// <summary>
        /// Also logs the inner exception, and swallows any failure of the logging itself.
        /// </summary>
        public static void ErrorLogException(string msg, Exception ex) {
            try {
                ErrorLog.Exception(msg, ex);
                AMConsolePrintLine(msg+" exception "+ex.Message);
                if (ex.InnerException != null) {
                    msg += " inner exception ";
                    ErrorLog.Exception(msg, ex.InnerException);
                    AMConsolePrintLine(msg+ex.InnerException.Message);
                }}
            catch (Exception) {
            }
        }

        /// <summary>
        /// The debug message is logged only when the action succeeds.
        /// </summary>
        public static bool DebugDoCatch(Action act, string msg) {
            try {
            act();
            LogDebug(msg);
            return true;
            }catch (Exception ex) {
                ErrorLogException(msg, ex);
                return false;
            }
        }

        public static bool DoCatch(Action act, string msg) {
            try {
                act();
                return true;
            } catch (Exception ex) {
                ErrorLogException(msg, ex);
                return false;
            }
        }

        public static T DebugGetCatch<T>(Func<T> fun, string msg) {
            LogDebug(msg);
            return GetCatch(fun, msg);
        }

        public static T GetCatch<T>(Func<T> fun, string msg) {
            try {
                return fun();
            } catch (Exception ex) {
                ErrorLogException(msg, ex);
                return default(T);
            }
        }

        /// <summary>
        /// Returns low when val is at or below it, high when val is at or above it, and val
        /// otherwise.
        /// </summary>
        public static int Clamp(this int val,int lowIncluded,int highIncluded) {
            if (val <= lowIncluded) return lowIncluded;
            return val < highIncluded ? val : highIncluded;
        }

        public static string TryStringFormat(string format, params object[] args) {
            if (args!=null && args.Length > 0) {
				try {
					return string.Format(format, args);
				}
				catch (Exception) {
				}
				// When formatting fails, each argument's text is inserted before the first "{i"
				// for its index.
				format = "Format Error: " + format;
				for (int i = 0; i < args.Length;i++ ) {
					var ii=format.IndexOf("{"+i);
					if (ii != -1) 
						format = format.Insert(ii,args.Length<=i || args[i]==null ? "null" : args[i].ToString());
				}
			}
            // Braces are always turned into underscores: "a {0} {x" with argument 5 ends as
            // "Format Error: a 5_0_ _x".
            format = format.Replace('{', '_').Replace('}', '_');
			return format;
        }

	}
	}
