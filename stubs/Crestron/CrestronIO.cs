// Stand-in for the control-system runtime's Crestron.SimplSharp.CrestronIO: hands on to System.IO,
// reading '\' in a path as '/'. The real runtime can't be had here.
using System;
using System.Linq;

namespace Crestron.SimplSharp.CrestronIO
{
    public static class File
    {
        public static bool Exists(string path) { return System.IO.File.Exists(Directory.Local(path)); }

        public static void Delete(string path) { System.IO.File.Delete(Directory.Local(path)); }
    }

    public static class Directory
    {
        /// <summary>
        /// Names the program's root folder: the folder CRESTRON_APP_ROOT names, else the working folder.
        /// </summary>
        public const string RootSetting = "CRESTRON_APP_ROOT";

        internal static string Local(string path) { return path.Replace('\\', '/'); }

        public static string GetApplicationRootDirectory()
        {
            var root = Environment.GetEnvironmentVariable(RootSetting);
            return string.IsNullOrEmpty(root) ? System.IO.Directory.GetCurrentDirectory() : root;
        }

        public static bool Exists(string path) { return System.IO.Directory.Exists(Local(path)); }

        public static void CreateDirectory(string path) { System.IO.Directory.CreateDirectory(Local(path)); }

        /// <summary>
        /// Each path is the folder as given followed by the file name.
        /// </summary>
        public static string[] GetFiles(string path, string searchPattern)
        {
            return System.IO.Directory.GetFiles(Local(path), searchPattern)
                .Select(f => path + System.IO.Path.GetFileName(f)).ToArray();
        }
    }

    public class StreamReader : System.IO.StreamReader
    {
        public StreamReader(string path) : base(Directory.Local(path)) { }
    }

    public class StreamWriter : System.IO.StreamWriter
    {
        public StreamWriter(string path, bool append) : base(Directory.Local(path), append) { }
    }

    public class BinaryReader : System.IO.BinaryReader
    {
        public BinaryReader(string path) : base(System.IO.File.OpenRead(Directory.Local(path))) { }
    }

    public class BinaryWriter : System.IO.BinaryWriter
    {
        public BinaryWriter(string path) : base(System.IO.File.Create(Directory.Local(path))) { }
    }
}
