// Stand-in for the control-system runtime's Crestron.SimplSharp namespaces (and Amib.Threading),
// with only the members the modules and the engine library call. The real runtime can't be had here.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Crestron.SimplSharp
{
    /// <summary>
    /// Re-entrant lock that knows its owner; Leave by a thread that does not hold it does nothing.
    /// </summary>
    public class CCriticalSection
    {
        private readonly object sync = new object();

        public void Enter() { Monitor.Enter(sync); }

        public bool TryEnter() { return Monitor.TryEnter(sync); }

        public void Leave()
        {
            if (Monitor.IsEntered(sync)) Monitor.Exit(sync);
        }
    }

    public class CrestronQueue<T>
    {
        private readonly Queue<T> items = new Queue<T>();

        public CrestronQueue() { }

        public CrestronQueue(int capacity) { }

        public bool IsEmpty { get { lock (items) return items.Count == 0; } }

        public void Enqueue(T item)
        {
            lock (items)
            {
                items.Enqueue(item);
                Monitor.PulseAll(items);
            }
        }

        /// <summary>
        /// Waits until an item arrives.
        /// </summary>
        public T Dequeue()
        {
            lock (items)
            {
                while (items.Count == 0) Monitor.Wait(items);
                return items.Dequeue();
            }
        }

        /// <summary>
        /// Waits at most ms milliseconds; gives default(T) on time-out.
        /// </summary>
        public T Dequeue(uint ms)
        {
            var until = DateTime.UtcNow.AddMilliseconds(ms);
            lock (items)
            {
                while (items.Count == 0)
                {
                    var left = until - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(items, left)) break;
                }
                return items.Count == 0 ? default(T) : items.Dequeue();
            }
        }

        public bool TryToDequeue(out T item)
        {
            lock (items)
            {
                var any = items.Count != 0;
                item = any ? items.Dequeue() : default(T);
                return any;
            }
        }

        public void Clear()
        {
            lock (items) items.Clear();
        }
    }

    public delegate void CrestronSharpThreadCallback(object userSpecific);

    public static class CrestronInvoke
    {
        /// <summary>
        /// Runs the callback on a new background thread; the loops it starts never return, so the
        /// thread pool is not used.
        /// </summary>
        public static void BeginInvoke(CrestronSharpThreadCallback callback, object state)
        {
            new Thread(() => callback(state)) { IsBackground = true }.Start();
        }
    }

    public enum eDevicePlatform
    {
        Appliance,
        Server
    }

    public static class CrestronEnvironment
    {
        public static eDevicePlatform DevicePlatform { get { return eDevicePlatform.Server; } }

        public static int TickCount { get { return Environment.TickCount; } }

        public static void Sleep(int ms) { Thread.Sleep(ms); }
    }

    public static class CrestronConsole
    {
        public static void PrintLine(string format, params object[] args)
        {
            Console.WriteLine(args.Length == 0 ? format : string.Format(format, args));
        }

        public static void ConsoleCommandResponse(string format, params object[] args)
        {
            Console.Write(args.Length == 0 ? format : string.Format(format, args));
        }

        /// <summary>
        /// There is no control system to run the command: it is printed.
        /// </summary>
        public static bool SendControlSystemCommand(string command, ref string response)
        {
            Console.WriteLine("Control system command: " + command);
            response = string.Empty;
            return true;
        }
    }

    public static class ErrorLog
    {
        public static void Notice(string msg) { Console.Error.WriteLine("Notice: " + msg); }

        public static void Warn(string msg) { Console.Error.WriteLine("Warning: " + msg); }

        public static void Error(string msg) { Console.Error.WriteLine("Error: " + msg); }

        public static void Exception(string msg, Exception ex) { Console.Error.WriteLine("Exception: " + msg + " " + ex); }
    }

    public class SimplSharpString
    {
        private readonly string value;

        public SimplSharpString(string value) { this.value = value ?? string.Empty; }

        public static implicit operator SimplSharpString(string value) { return new SimplSharpString(value); }

        public static implicit operator string(SimplSharpString str) { return str == null ? null : str.value; }

        public override string ToString() { return value; }
    }

    public class CEvent
    {
        private readonly AutoResetEvent ev = new AutoResetEvent(false);

        public void Close() { ev.Close(); }

        public bool Reset() { return ev.Reset(); }

        public bool Set() { return ev.Set(); }

        public bool Wait(int timeOutInMs) { return ev.WaitOne(timeOutInMs); }
    }

    public class CMutex
    {
        private readonly SemaphoreSlim sem = new SemaphoreSlim(1, 1);

        public void Close() { sem.Dispose(); }

        public void ReleaseMutex() { sem.Release(); }

        public bool WaitForMutex() { sem.Wait(); return true; }
    }
}

namespace Crestron.SimplSharp.Reflection
{
    public static class Assembly
    {
        /// <summary>
        /// The assembly of the caller, as the runtime would see it from inside that library.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Reflection.Assembly GetExecutingAssembly()
        {
            return System.Reflection.Assembly.GetCallingAssembly();
        }
    }
}

namespace Crestron.SimplSharp.Cryptography
{
    public class RSACryptoServiceProvider : IDisposable
    {
        private readonly System.Security.Cryptography.RSACryptoServiceProvider rsa;

        public RSACryptoServiceProvider(int keySize)
        {
            rsa = new System.Security.Cryptography.RSACryptoServiceProvider(keySize);
        }

        public void ImportCspBlob(byte[] keyBlob) { rsa.ImportCspBlob(keyBlob); }

        public byte[] SignData(byte[] buffer, string hashAlgorithm) { return rsa.SignData(buffer, hashAlgorithm); }

        public void Dispose() { rsa.Dispose(); }
    }
}

namespace Crestron.SimplSharp.CrestronSockets
{
    /// <summary>
    /// The engine names this namespace; none of its members are called.
    /// </summary>
    public enum SocketStatus
    {
    }
}

namespace Amib.Threading
{
    /// <summary>
    /// The spinner module names this namespace; none of its members are called.
    /// </summary>
    public enum WorkItemPriority
    {
    }
}
