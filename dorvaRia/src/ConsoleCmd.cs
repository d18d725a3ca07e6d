/*
 * Routes one console command line to a registered handler. Add stores each handler under its
 * lower-cased name. Act trims the line, takes the first word as the command and passes the rest,
 * with its case kept, to the matching handler. Help prints the main entry first and then every
 * registered entry sorted by name. Exceptions thrown by a handler are caught and logged with the
 * raw input, so they never reach the console caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.SimplSharp;

namespace dorvaRia
{
    public class ConsoleCmd
    {
        private readonly string[] arg0 = new string[0];
        /// <summary>
        /// Keys are lower-cased command names, while each value keeps the name as it was
        /// registered, which is what Help prints.
        /// </summary>
        public readonly Dictionary<string, CmdHlpAct> Cmds = new Dictionary<string, CmdHlpAct>();

        /// <summary>
        /// The main entry: its action runs on an empty line, and its name and help text head the
        /// Help listing.
        /// </summary>
        public readonly CmdHlpAct Cmd1;

        public ConsoleCmd(string cmd1, string hlp1, Action<string> act1)
        {
            Cmd1 = new CmdHlpAct(cmd1, hlp1, act1);
        }

        public void Act(string args)
        {
            try
            {
                // Input is lower-cased before lookup, matching the lower-cased keys stored by Add;
                // the argument keeps its case.
                string line = string.IsNullOrEmpty(args) ? string.Empty : args.Trim();
                string cmd = line.ToLower();
                if (string.IsNullOrEmpty(cmd))
                {
                    if (Cmd1.Act != null) Cmd1.Act(string.Empty);
                    else Help();
                }
                else
                {
                    // The command word ends at the first space; for example "Show Foo" gives cm
                    // "show" and the argument "Foo".
                    int n = cmd.IndexOf(' ');
                    string cm = cmd.Substring(0, n == -1 ? cmd.Length : n);

                    CmdHlpAct hlpAct;
                    // The argument is cut from the case-preserving line at the same offset, since
                    // lower-casing does not change the length here. An unknown word prints help.
                    if (Cmds.TryGetValue(cm, out hlpAct)) hlpAct.Act(n == -1 ? string.Empty : line.Substring(n + 1).Trim());
                    else Help();
                }
            }
            catch (Exception e)
            {
                Utils.ErrorLogException("ConsoleCmd(" + args + ")", e);
            }
        }

        public void Help()
        {
            CrestronConsole.ConsoleCommandResponse("{0}: {1}\r\n", Cmd1.Cmd, Cmd1.Hlp);
            CrestronConsole.ConsoleCommandResponse(
                new string('-', 80)
                + "\r\n");

            foreach (var c1 in Cmds.Values.OrderBy(c1 => c1.Cmd))
                CrestronConsole.ConsoleCommandResponse("{0}: {1}\r\n", c1.Cmd, c1.Hlp);
        }

        public void Add(string cmd, string hlp, Action<string> act)
        {
            // Dictionary.Add throws on a duplicate key, so two names that differ only in case
            // cannot both be registered.
            Cmds.Add(cmd.ToLower(), new CmdHlpAct(cmd, hlp, act));
        }


        public struct CmdHlpAct
        {
            public readonly string Cmd;
            public readonly string Hlp;
            public readonly Action<string> Act;

            public CmdHlpAct(string cmd, string hlp, Action<string> act)
            {
                Cmd = cmd;
                Hlp = hlp;
                Act = act;
            }
        }
    }
}
