// Replacement for the COM object WScript.Shell, over System.Diagnostics, with only the member the library calls.
using System;
using System.Diagnostics;

namespace WScript
{
    public class Shell
    {
        /// <summary>
        /// Starts the program (quoted, or up to the first space) with the rest of the command as its arguments, and
        /// returns 0 at once without waiting for it.
        /// </summary>
        public int Run(string command)
        {
            string program = command;
            string arguments = string.Empty;
            int end = command.StartsWith("\"") ? command.IndexOf('"', 1) : command.IndexOf(' ');
            if (end > 0)
            {
                program = command.Substring(0, end).Trim('"');
                arguments = command.Substring(end + 1).Trim();
            }
            Process.Start(Scripting.FileSystemObject.LocalPath(program), arguments).Dispose();
            return 0;
        }
    }
}
