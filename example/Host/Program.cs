using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;

namespace Host
{
    /// <summary>
    /// The start: loads one module, reads signal lines from standard input and prints every output
    /// change. Usage: Host MODULE [NAME=value ...] [--reader SERIAL ...]
    /// </summary>
    public static class Program
    {
        private static readonly object consoleLock = new object();

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: Host AMLISTUPDN|AMSPINNER2HHMM|EKEYENGINE [NAME=value ...] [--reader SERIAL ...]");
                return 2;
            }
            var parameters = new Dictionary<string, ushort>();
            var readers = new List<string>();
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--reader") { readers.Add(args[++i]); continue; }
                var kv = args[i].Split('=');
                parameters[kv[0]] = ushort.Parse(kv[1]);
            }

            var host = new ModuleHost(args[0], parameters, (name, value) => print(name + " = " + printable(value)));

            dorvaRia.Fun64_cl fun64 = null;
            if (args[0] == "EKEYENGINE")
            {
                // What another module using the engine library's Door64_cl and Fun64_cl would do.
                var door64 = new dorvaRia.Door64_cl();
                door64.CsLastScan = (m0, m1) => print("Door64_cl.CsLastScan = " + m0 + " " + m1);
                door64.Init(1);
                fun64 = new dorvaRia.Fun64_cl();
                fun64.CSFingerFun64 = (m0, m1) => print("Fun64_cl.CSFingerFun64 = " + m0 + " " + m1);
                fun64.Init();
                foreach (var serial in readers) host.Bus.Add(serial);
            }

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                var sp = line.IndexOf(' ');
                var name = sp < 0 ? line : line.Substring(0, sp);
                var value = sp < 0 ? string.Empty : line.Substring(sp + 1);
                try
                {
                    if (name == "wait") Thread.Sleep((int)(double.Parse(value, CultureInfo.InvariantCulture) * 1000));
                    else if (name == "fun64" && fun64 != null) fun64.TogFunctionMask(ushort.Parse(value));
                    else if (name == "reader" && host.Bus != null) reader(host.Bus, value);
                    else host.Set(name, value);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(line + ": " + e.Message);
                }
            }
            return 0;
        }

        /// <summary>
        /// add SERIAL; N finger TEXT (a finger placed on reader N); N card NUMBER (a card shown).
        /// </summary>
        private static void reader(Readers.ReaderBus bus, string line)
        {
            var w = line.Split(new[] { ' ' }, 3);
            if (w[0] == "add") bus.Add(w[1]);
            else if (w[1] == "finger") bus.Readers[int.Parse(w[0]) - 1].Finger(w[2]);
            else if (w[1] == "card") bus.Readers[int.Parse(w[0]) - 1].Card(ulong.Parse(w[2]));
            else throw new ArgumentException("reader add SERIAL | reader N finger TEXT | reader N card NUMBER");
        }

        private static void print(string text)
        {
            lock (consoleLock) Console.WriteLine(text);
        }

        /// <summary>
        /// Bytes outside printable ASCII (the readers' frames on TX$) are shown as \xNN.
        /// </summary>
        private static string printable(string value)
        {
            var sb = new StringBuilder();
            foreach (var c in value)
                if (c >= ' ' && c < 127) sb.Append(c);
                else sb.AppendFormat("\\x{0:X2}", (int)c);
            return sb.ToString();
        }
    }
}
