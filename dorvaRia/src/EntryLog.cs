/*
 * Keeps a fixed-size ring of log lines and a scrolling page window over it. AddEntry writes at
 * CurEntry and wraps, so the oldest line is lost once the ring is full. When saved, a line is
 * timestamped and appended to a monthly file. Load rebuilds the ring from the newest monthly
 * files, placing older lines behind newer ones and deleting files that no longer fit. The
 * navigation methods move PageTop and return HasPrevNext flags, and GetLine reads line by line
 * within the window.
 */
using Crestron.SimplSharp.CrestronIO;
using System;
using System.Linq;

namespace dorvaRia
{
    public class EntryLog : PBase
    {
        public const UInt16 MAX_HISTORY = 200;
        public readonly UInt16 TOT_PAGE;
        public readonly string[] Entries;

        public UInt16 MaxEntries { get { return (UInt16)Entries.Length; } }
        public UInt16 TotEntries { get; private set; }
        public UInt16 CurEntry { get; private set; }
        public UInt16 PageTop { get; private set; }

        public UInt16 HasPrevNext()
        {
            // Bit 2 means earlier lines exist above the page, and bit 1 means later lines exist
            // below it. TotEntries - TOT_PAGE is int arithmetic, so it goes negative when there is
            // less than a page.
            return (UInt16)((PageTop > 0 ? 2 : 0) | (PageTop < TotEntries - TOT_PAGE ? 1 : 0));
        }

        public UInt16 EntryPrev()
        {
            PageTop = (UInt16)Math.Max(0, PageTop - 1);
            return HasPrevNext();
        }

        public UInt16 EntryNext()
        {
            // Clamped so the page never runs past the last full page, and to 0 when there is less
            // than a page.
            PageTop = (UInt16)Math.Max(0, Math.Min(TotEntries - TOT_PAGE, PageTop + 1));
            return HasPrevNext();
        }

        public UInt16 EntryFirst()
        {
            PageTop = 0;
            return HasPrevNext();
        }

        public UInt16 EntryLast()
        {
            PageTop = (UInt16)Math.Max(0, TotEntries - TOT_PAGE);
            return HasPrevNext();
        }


        public string GetLine(UInt16 ix)
        {
            if (ix > 0 && ix <= Math.Min(TOT_PAGE, TotEntries))
                return Entries[AddRoll(CurEntry, PageTop - TotEntries + ix - 1)];
            else
                return string.Empty;
        }

        public int AddRoll(int i1, int i2)
        {
            // Wraps an offset into the ring, which also works for negative i2 down to -Length -
            // i1. For example, with Length 200, i1 5 and i2 -10 the result is 195.
            return (Entries.Length + i1 + i2) % Entries.Length;
        }

        public EntryLog(UInt16 max, UInt16 totPage)
        {
            Entries = new string[max];
            TOT_PAGE = totPage;
        }

        public UInt16 AddEntry(string msg, bool save)
        {
            return getCatch<UInt16>(() =>
            {
                if (save)
                {
                    var now = DateTime.Now;
                    // A DateFrmt of 0 gives day-first dates, and any other value gives
                    // month-first.
                    msg = now.ToString(Engine.eng.DateFrmt == 0 ? "dd/MM/yy HH:mm:ss " : "MM/dd/yy HH:mm:ss ") + msg;
                }

                Entries[CurEntry] = msg;
                CurEntry = (UInt16)AddRoll(CurEntry, 1);

                // Saturates at capacity, after which each new line overwrites the oldest.
                TotEntries = (UInt16)Math.Min(Entries.Length, TotEntries + 1);
                if (save) doCatch(() =>
                {
                    // The file is picked by the month of Engine.Now, and each line is appended to
                    // it.
                    using (var sw = new StreamWriter(Engine.DIR + GetFileName(Engine.Now), true))
                        sw.WriteLine(msg);
                }, "AddEntry {0}", msg);

                return HasPrevNext();
            }, "EntryLog.AddEntry");
        }

        public void Load()
        {
            doCatch(() =>
            {
                TotEntries = 0;
                CurEntry = 0;

                // Points at the four yyMM digits that follow the 8-character "EntryLog" prefix,
                // which assumes the returned paths start with DIR.
                int ix = Engine.DIR.Length+8;

                Func<string, bool> checkYYMM = s =>
                {
                    for (int n = ix; n < ix + 4; n++)
                        if (!char.IsNumber(s, n)) return false;
                    return true;
                };

                var fnames = Directory.GetFiles(Engine.DIR, "EntryLog????.txt").Where(s => checkYYMM(s)).ToArray();
                if (fnames.Length == 0) return;

                // Descending order, so the newest month comes first.
                Array.Sort(fnames, (o1, o2) => o2.CompareTo(o1));

                int ix2 = 0;
                Load(fnames[ix2++]);
                while (TotEntries < Entries.Length & ix2 < fnames.Length)
                {
                    // A scratch log sized to the slots still free, with TOT_PAGE 0 because it is
                    // never paged.
                    var el = new EntryLog((UInt16)(Entries.Length - TotEntries), 0);
                    el.Load(fnames[ix2++]);

                    for (int n = 1; TotEntries < Entries.Length & n <= el.TotEntries; n++)
                    {
                        TotEntries++;
                        // Older lines fill the slots behind the oldest line already held, reading
                        // the scratch log backward from its newest line. For example, with
                        // CurEntry 30 and TotEntries reaching 31, the line goes to slot Length-1.
                        Entries[AddRoll(CurEntry, -TotEntries)] = el.Entries[el.AddRoll(el.CurEntry, -n)];
                    }
                }
                // Opens on the last page, which holds the newest lines.
                EntryLast();

                // Months older than those that fit are deleted from disk.
                while(ix2 < fnames.Length)
                {
                    try
                    {
                        // final cleanup no more used log file
                        File.Delete(fnames[ix2]);
                    }
                    catch (Exception e)
                    {
                        Utils.ErrorLogException("EntryLog.Load.File.Delete " + fnames[ix2], e);
                    }
                    ix2++;
                }
            }, "EntryLog.Load");
        }

        public void Load(string fname)
        {
            doCatch(() =>
            {
                using (var sr = new StreamReader(fname))
                    while (!sr.EndOfStream) AddEntry(sr.ReadLine(), false);
            }, "Load({0})", fname);
        }

        public static string GetFileName(DateTime dt)
        {
            return string.Format("EntryLog{0:yyMM}.txt", dt);
        }
    }
}
