using System;
using System.Collections.Generic;
using System.Reflection;
using Crestron.Logos.SplusObjects;

namespace Host
{
    /// <summary>
    /// Does the control system's part for one SIMPL+ module: creates its class, runs the init calls
    /// in the runtime's order, sets its inputs by their SIMPL+ names and reports its output changes.
    /// </summary>
    public class ModuleHost
    {
        public readonly SplusObject Module;
        /// <summary>
        /// The stand-in readers on the engine module's bus: TX$ goes to them, their frames come back on RX$.
        /// </summary>
        public readonly Readers.ReaderBus Bus;
        private readonly Dictionary<string, object> inputs = new Dictionary<string, object>();
        private readonly Dictionary<object, string> outputs = new Dictionary<object, string>();

        /// <summary>
        /// onOutput gets the output's SIMPL+ name (NAME or NAME[i]) and its new value.
        /// </summary>
        public ModuleHost(string module, IDictionary<string, ushort> parameters, Action<string, string> onOutput)
        {
            switch (module)
            {
                case "AMLISTUPDN":
                    Module = new UserModule_AMLISTUPDN.UserModuleClass_AMLISTUPDN(module, "1", CrestronStringEncoding.eEncodingASCII);
                    break;
                case "AMSPINNER2HHMM":
                    Module = new UserModule_AMSPINNER2HHMM.UserModuleClass_AMSPINNER2HHMM(module, "2", CrestronStringEncoding.eEncodingASCII);
                    break;
                case "EKEYENGINE":
                    Module = new UserModule_EKEYENGINE_V2_4_1.UserModuleClass_EKEYENGINE_V2_4_1(module, "3", CrestronStringEncoding.eEncodingASCII);
                    Bus = new Readers.ReaderBus(frame => Set("RX$", frame));
                    break;
                default:
                    throw new ArgumentException("Unknown module " + module + ": AMLISTUPDN, AMSPINNER2HHMM or EKEYENGINE");
            }
            Module.OutputChange = (signal, value) =>
            {
                if (Bus != null && outputs[signal] == "TX$") Bus.Receive(value);
                onOutput(outputs[signal], value);
            };
            Module.LogosSplusInitialize();

            var fieldParameters = new Dictionary<string, UShortParameter>();
            foreach (var f in Module.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                var name = f.Name.Replace("__DOLLAR__", "$");
                var value = f.GetValue(Module);
                if (value is UShortParameter) fieldParameters[name] = (UShortParameter)value;
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(InOutArray<>))
                {
                    var indexer = f.FieldType.GetProperty("Item");
                    var length = (int)f.FieldType.GetProperty("Length").GetValue(value);
                    for (uint i = 1; i <= length; i++) add(name + "[" + i + "]", indexer.GetValue(value, new object[] { i }));
                }
                else add(name, value);
            }
            foreach (var p in parameters)
            {
                if (!fieldParameters.ContainsKey(p.Key)) throw new ArgumentException("Unknown parameter " + p.Key);
                fieldParameters[p.Key].Value = p.Value;
            }

            Module.LogosSimplSharpInitialize();
            Module.FunctionMain(null);
        }

        private void add(string name, object signal)
        {
            if (signal is DigitalInput || signal is AnalogInput || signal is StringInput) inputs[name] = signal;
            else if (signal is DigitalOutput || signal is AnalogOutput || signal is StringOutput) outputs[signal] = name;
        }

        /// <summary>
        /// A digital takes 0 or 1, an analog a number, a serial the text as it is.
        /// </summary>
        public void Set(string name, string value)
        {
            object input;
            if (!inputs.TryGetValue(name, out input)) throw new ArgumentException("Unknown input " + name);
            if (input is DigitalInput) ((DigitalInput)input).Set(ushort.Parse(value));
            else if (input is AnalogInput) ((AnalogInput)input).Set(ushort.Parse(value));
            else ((StringInput)input).Set(value);
        }
    }
}
