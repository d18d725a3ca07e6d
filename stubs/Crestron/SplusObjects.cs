// Stand-in for the control-system runtime's SIMPL+ support (Crestron.Logos.SplusObjects and
// Crestron.Logos.SplusLibrary), with only the members the three modules call. The real runtime
// that loads a SIMPL+ module can't be had here; a host program drives the signals instead.
// Strings carry bytes as chars 0-255 unchanged.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Crestron.SimplSharp;

namespace Crestron.Logos.SplusObjects
{
    public enum CrestronStringEncoding
    {
        eEncodingASCII,
        eEncodingUTF16
    }

    public class SplusExecutionContext
    {
        public int SourceCodeLine;
    }

    public class SignalEventArgs : EventArgs
    {
        /// <summary>
        /// 1-based position of the changed input in its array, 0 for a single input.
        /// </summary>
        public readonly int ArrayIndex;

        public SignalEventArgs(int arrayIndex) { ArrayIndex = arrayIndex; }
    }

    public class InputChangeHandlerWrapper
    {
        internal readonly Func<object, object> Handler;

        public InputChangeHandlerWrapper(Func<object, object> handler, bool isAsync) { Handler = handler; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SplusStructAttribute : Attribute
    {
        public SplusStructAttribute(int id, bool isNVRAM, bool isGlobal) { }
    }

    public class SplusStructureBase
    {
        public SplusStructureBase(SplusObject caller) { }

        public void PopulateCustomAttributeList(bool isNVRAM) { }
    }

    public class SocketInfo
    {
        public SocketInfo(int count, SplusObject owner) { }

        public string ResolveHostName(string hostName)
        {
            return System.Net.Dns.GetHostAddresses(hostName).First().ToString();
        }
    }

    public static class InitialParametersClass
    {
        public static Func<string, string> ResolveHostName;
    }

    public class Wait
    {
        public readonly string Name;

        public Wait(string name) { Name = name; }

        public void RemoveFromList() { }
    }

    /// <summary>
    /// Base of a SIMPL+ module class. Input changes run their handlers on this object's own event
    /// thread, one change after another, never on the caller's thread; waits run there too.
    /// </summary>
    public abstract class SplusObject
    {
        public delegate void WaitFunction(object stateInfo);

        protected readonly Dictionary<uint, DigitalInput> m_DigitalInputList = new Dictionary<uint, DigitalInput>();
        protected readonly Dictionary<uint, DigitalOutput> m_DigitalOutputList = new Dictionary<uint, DigitalOutput>();
        protected readonly Dictionary<uint, AnalogInput> m_AnalogInputList = new Dictionary<uint, AnalogInput>();
        protected readonly Dictionary<uint, AnalogOutput> m_AnalogOutputList = new Dictionary<uint, AnalogOutput>();
        protected readonly Dictionary<uint, StringInput> m_StringInputList = new Dictionary<uint, StringInput>();
        protected readonly Dictionary<uint, StringOutput> m_StringOutputList = new Dictionary<uint, StringOutput>();
        protected readonly Dictionary<uint, UShortParameter> m_ParameterList = new Dictionary<uint, UShortParameter>();

        public readonly string InstanceName;

        /// <summary>
        /// Called with the output and its new value on every output change, from whatever thread
        /// made it.
        /// </summary>
        public Action<object, string> OutputChange = delegate { };

        private readonly BlockingCollection<Action> events = new BlockingCollection<Action>();
        private Thread eventThread;

        protected SplusObject(string instanceName, string referenceID, CrestronStringEncoding encoding)
        {
            InstanceName = instanceName;
        }

        public SplusStructureBase NVRAM { get; protected set; }

        public virtual void LogosSplusInitialize() { }

        public virtual void LogosSimplSharpInitialize() { }

        public virtual object FunctionMain(object obj) { return obj; }

        protected SplusObject __SPLS_PropertyThisInst__ { get { return this; } }

        public string GetSymbolInstanceName() { return InstanceName; }

        internal void Post(Action act)
        {
            lock (events)
                if (eventThread == null)
                {
                    eventThread = new Thread(() =>
                    {
                        foreach (var a in events.GetConsumingEnumerable())
                            try { a(); }
                            catch (Exception e) { ObjectCatchHandler(e); }
                    }) { IsBackground = true, Name = InstanceName + " events" };
                    eventThread.Start();
                }
            events.Add(act);
        }

        internal static void Raise(List<InputChangeHandlerWrapper> handlers, int arrayIndex)
        {
            foreach (var h in handlers.ToArray()) h.Handler(new SignalEventArgs(arrayIndex));
        }

        protected SplusExecutionContext SplusThreadStartCode(SignalEventArgs args) { return new SplusExecutionContext(); }

        protected SplusExecutionContext SplusThreadStartCode(Wait wait) { return new SplusExecutionContext(); }

        protected SplusExecutionContext SplusFunctionMainStartCode() { return new SplusExecutionContext(); }

        protected SplusExecutionContext SplusSimplSharpDelegateThreadStartCode() { return new SplusExecutionContext(); }

        protected void ObjectCatchHandler(Exception e)
        {
            ErrorLog.Exception(InstanceName, e);
        }

        protected void ObjectFinallyHandler() { }

        protected void ObjectFinallyHandler(object eventInfo) { }

        protected void Trace(string format, params object[] args)
        {
            CrestronConsole.PrintLine(format, args);
        }

        protected void GenerateUserWarning(string format, params object[] args)
        {
            ErrorLog.Warn(string.Format(format, args));
        }

        protected void MakeString(StringOutput output, string format, params object[] args)
        {
            output.UpdateValue(string.Format(format, args));
        }

        protected int Mod(int value, int divisor) { return value % divisor; }

        /// <summary>
        /// Runs the callback on the event thread after the given hundredths of a second.
        /// </summary>
        protected void CreateWait(string name, int hundredths, WaitFunction callback)
        {
            Task.Delay(hundredths * 10).ContinueWith(t => Post(() => callback(new Wait(name))));
        }
    }

    public class DigitalInput
    {
        private readonly SplusObject owner;
        private readonly int arrayIndex;

        public readonly List<InputChangeHandlerWrapper> OnDigitalPush = new List<InputChangeHandlerWrapper>();
        public readonly List<InputChangeHandlerWrapper> OnDigitalRelease = new List<InputChangeHandlerWrapper>();
        public readonly List<InputChangeHandlerWrapper> OnDigitalChange = new List<InputChangeHandlerWrapper>();

        public DigitalInput(uint index, SplusObject owner) { this.owner = owner; }

        public DigitalInput(uint index, uint arrayBase, SplusObject owner)
        {
            this.owner = owner;
            arrayIndex = (int)(index - arrayBase + 1);
        }

        public ushort Value { get; private set; }

        /// <summary>
        /// Host side: drives the input to 0 or 1; push runs on 0 to 1, release on 1 to 0, change on both.
        /// </summary>
        public void Set(ushort value)
        {
            owner.Post(() =>
            {
                var level = (ushort)(value != 0 ? 1 : 0);
                if (level == Value) return;
                Value = level;
                SplusObject.Raise(level == 1 ? OnDigitalPush : OnDigitalRelease, arrayIndex);
                SplusObject.Raise(OnDigitalChange, arrayIndex);
            });
        }
    }

    public class AnalogInput
    {
        private readonly SplusObject owner;

        public readonly List<InputChangeHandlerWrapper> OnAnalogChange = new List<InputChangeHandlerWrapper>();

        public AnalogInput(uint index, SplusObject owner) { this.owner = owner; }

        public ushort UshortValue { get; private set; }

        /// <summary>
        /// Host side: a new value runs the change handlers.
        /// </summary>
        public void Set(ushort value)
        {
            owner.Post(() =>
            {
                if (value == UshortValue) return;
                UshortValue = value;
                SplusObject.Raise(OnAnalogChange, 0);
            });
        }
    }

    public class StringInput
    {
        private readonly SplusObject owner;
        private string value = string.Empty;

        public readonly List<InputChangeHandlerWrapper> OnSerialChange = new List<InputChangeHandlerWrapper>();

        public StringInput(uint index, int maxLength, SplusObject owner) { this.owner = owner; }

        /// <summary>
        /// Host side: every string that arrives runs the change handlers.
        /// </summary>
        public void Set(string str)
        {
            owner.Post(() =>
            {
                value = str;
                SplusObject.Raise(OnSerialChange, 0);
            });
        }

        public override string ToString() { return value; }
    }

    public class DigitalOutput
    {
        private readonly SplusObject owner;
        private ushort value;

        public DigitalOutput(uint index, SplusObject owner) { this.owner = owner; }

        public ushort Value
        {
            get { return value; }
            set
            {
                var level = (ushort)(value != 0 ? 1 : 0);
                if (level == this.value) return;
                this.value = level;
                owner.OutputChange(this, level.ToString());
            }
        }
    }

    public class AnalogOutput
    {
        private readonly SplusObject owner;
        private ushort value;

        public AnalogOutput(uint index, SplusObject owner) { this.owner = owner; }

        public ushort Value
        {
            get { return value; }
            set
            {
                if (value == this.value) return;
                this.value = value;
                owner.OutputChange(this, value.ToString());
            }
        }
    }

    public class StringOutput
    {
        private readonly SplusObject owner;

        public StringOutput(uint index, SplusObject owner) { this.owner = owner; }

        public void UpdateValue(string str) { owner.OutputChange(this, str); }

        public void UpdateValue(CrestronString str) { UpdateValue(str.ToString()); }
    }

    public class UShortParameter
    {
        public UShortParameter(uint index, SplusObject owner) { }

        /// <summary>
        /// Set by the host before FunctionMain.
        /// </summary>
        public ushort Value { get; set; }
    }

    /// <summary>
    /// 1-based array of signals.
    /// </summary>
    public class InOutArray<T>
    {
        private readonly T[] items;

        public InOutArray(int size, SplusObject owner) { items = new T[size]; }

        public int Length { get { return items.Length; } }

        public T this[uint ix]
        {
            get { return items[ix - 1]; }
            set { items[ix - 1] = value; }
        }
    }

    public class CrestronString
    {
        private string value = string.Empty;

        public CrestronString(CrestronStringEncoding encoding, int capacity, SplusObject owner) { }

        private CrestronString(string value) { this.value = value; }

        public static explicit operator CrestronString(string str) { return new CrestronString(str ?? string.Empty); }

        public void UpdateValue(string str) { value = str ?? string.Empty; }

        public void UpdateValue(StringInput input) { UpdateValue(input.ToString()); }

        public override string ToString() { return value; }
    }
}

namespace Crestron.Logos.SplusLibrary
{
    using Crestron.Logos.SplusObjects;

    public static class Functions
    {
        public static bool TestForTrue(int value) { return value != 0; }

        public static int BoolToInt(bool value) { return value ? 1 : 0; }

        public static int Not(int value) { return value == 0 ? 1 : 0; }

        public static int Min(int a, int b) { return Math.Min(a, b); }

        public static int Length(CrestronString str) { return str.ToString().Length; }

        /// <summary>
        /// count characters from the 1-based position start.
        /// </summary>
        public static string Mid(CrestronString str, int start, int count)
        {
            var s = str.ToString();
            if (start < 1 || start > s.Length) return string.Empty;
            return s.Substring(start - 1, Math.Min(count, s.Length - start + 1));
        }

        public static ushort RotateLeft(ushort value, ushort bits)
        {
            bits %= 16;
            return (ushort)((value << bits) | (value >> (16 - bits)));
        }

        public static ushort RotateRight(ushort value, ushort bits)
        {
            bits %= 16;
            return (ushort)((value >> bits) | (value << (16 - bits)));
        }

        /// <summary>
        /// Lets other threads run before the module goes on.
        /// </summary>
        public static void ProcessLogic() { System.Threading.Thread.Yield(); }

        public static int GetLastModifiedArrayIndex(SignalEventArgs args) { return args.ArrayIndex; }

        public static ushort ToUShortValue(int value) { return (ushort)value; }

        /// <summary>
        /// Remainder of a by b; b = 0 gives a.
        /// </summary>
        public static int GetMOD(short a, short b) { return b == 0 ? a : a % b; }
    }
}
