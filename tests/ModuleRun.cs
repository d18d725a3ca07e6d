using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A module loaded by the host program, with every output change recorded.
    /// </summary>
    public class ModuleRun
    {
        public readonly ModuleHost Host;
        private readonly List<KeyValuePair<string, string>> changes = new List<KeyValuePair<string, string>>();

        public ModuleRun(string module, IDictionary<string, ushort> parameters = null)
        {
            Host = new ModuleHost(module, parameters ?? new Dictionary<string, ushort>(), (name, value) =>
            {
                lock (changes) changes.Add(new KeyValuePair<string, string>(name, value));
            });
        }

        public void Set(string name, object value) { Host.Set(name, value.ToString()); }

        /// <summary>
        /// Every value the output took, in order.
        /// </summary>
        public List<string> Values(string name)
        {
            lock (changes) return changes.Where(c => c.Key == name).Select(c => c.Value).ToList();
        }

        public string Last(string name) { return Values(name).LastOrDefault(); }

        public void WaitFor(string name, object value, int seconds = 10)
        {
            waitUntil(() => Last(name) == value.ToString(), () => name + " = " + value + " (last " + Last(name) + ")", seconds);
        }

        public static void WaitFor(Func<bool> condition, string what, int seconds = 10)
        {
            waitUntil(condition, () => what, seconds);
        }

        private static void waitUntil(Func<bool> condition, Func<string> what, int seconds)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, "Timed out waiting for " + what());
                Thread.Sleep(20);
            }
        }
    }

    /// <summary>
    /// What goes to standard output (or error) while it lives.
    /// </summary>
    public sealed class ConsoleCapture : IDisposable
    {
        private readonly bool error;
        private readonly TextWriter old;
        private readonly StringWriter text = new StringWriter();
        private readonly TextWriter writer;

        public ConsoleCapture(bool error = false)
        {
            this.error = error;
            old = error ? Console.Error : Console.Out;
            writer = TextWriter.Synchronized(text);
            if (error) Console.SetError(writer);
            else Console.SetOut(writer);
        }

        public override string ToString()
        {
            lock (writer) return text.ToString();
        }

        public void WaitFor(string part, int seconds = 10)
        {
            ModuleRun.WaitFor(() => ToString().Contains(part), "'" + part + "' on the console", seconds);
        }

        public void Dispose()
        {
            if (error) Console.SetError(old);
            else Console.SetOut(old);
        }
    }
}
