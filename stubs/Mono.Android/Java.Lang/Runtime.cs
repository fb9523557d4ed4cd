// Stand-in for the Android host (Mono.Android): Java.Lang.Runtime and Process, running the command as a real process.
using System.Diagnostics;

namespace Java.Lang
{
    public class Runtime : Object
    {
        private static readonly Runtime _runtime = new Runtime();

        public static Runtime GetRuntime() { return _runtime; }

        // Like Java, a single command string is split on white space.
        public Process Exec(string command)
        {
            return Exec(command.Split(new[] { ' ', '\t', '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
        }

        public Process Exec(string[] cmdarray)
        {
            var info = new ProcessStartInfo(cmdarray[0]) { UseShellExecute = false };
            for (int i = 1; i < cmdarray.Length; i++)
                info.ArgumentList.Add(cmdarray[i]);
            return new Process(System.Diagnostics.Process.Start(info));
        }
    }

    public class Process : Object
    {
        private readonly System.Diagnostics.Process _processo;

        internal Process(System.Diagnostics.Process processo) { _processo = processo; }

        public int WaitFor()
        {
            _processo.WaitForExit();
            return _processo.ExitCode;
        }
    }
}
