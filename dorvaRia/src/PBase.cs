/*
 * Gives derived classes wrappers that run an action or function, log any exception with a
 * formatted message, and return false or default(T) instead of throwing. tryStringFormat keeps a
 * bad format string from causing a second exception while an error is being logged.
 */
using dorvaRia.Model;
using System;

namespace dorvaRia
{
    public class PBase
    {
        #region global constants

        protected const UInt16 u0 = 0;
        protected const UInt16 u1 = 1;

        #endregion

        #region utilities
        protected bool debugDoCatch(Action act, string msg, params object[] args)
        {
            // The debug message is logged only when the action succeeds, and it is written
            // unformatted.
            try { act(); Utils.LogDebug(msg); return true; } catch (Exception e) { Utils.ErrorLogException(tryStringFormat(msg, args), e); return false; }
        }

        protected bool doCatch(Action act, string msg, params object[] args)
        {
            try { act(); return true; } catch (Exception e) { Utils.ErrorLogException(tryStringFormat(msg, args), e); return false; }
        }

        protected T debugGetCatch<T>(Func<T> fun, string msg, params object[] args)
        {
            Utils.LogDebug(tryStringFormat(msg, args));
            // args are not passed on, so a failure message is built from msg alone.
            return getCatch<T>(fun, msg);
        }

        protected T getCatch<T>(Func<T> fun, string msg, params object[] args)
        {
            try { return fun(); } catch (Exception e) { Utils.ErrorLogException(tryStringFormat(msg, args), e); return default(T); }
        }

        protected string tryStringFormat(string format, params object[] args)
        {
            try
            {
                // string.Format throws if a placeholder has no matching argument or the format is
                // malformed, and the fallback below then handles it.
                return string.Format(format, args);
            }
            catch (Exception) { }

            if (args != null)
                for (int n = 0; n < args.Length; n++)
                {
                    var p = format.IndexOf("{" + n);
                    // Each argument is inserted in front of its placeholder, and the braces are
                    // then blanked. For example, "Load({0})" with "a.txt" gives "Load(a.txt_0_)".
                    if (p != -1) format = format.Insert(p, args[n] == null ? "null" : args[n].ToString());
                }

            format = format.Replace('{', '_').Replace('}', '_');
            return format;
        }
        #endregion




    }
}
