// Stand-in for Windows' command processor (C:\Windows\System32\cmd.exe) as BIReportManagement
// runs it: "cmd.exe /C <program> <arguments>". It undoes cmd's caret escapes (^> ^< ^&), starts
// the program with the remaining arguments and exits with the program's exit code.
// A program path like C:\BI\BICore.exe is taken as the relative path C:/BI/BICore.exe under the
// working folder, as Mono does for cmd.exe itself; an absolute path is taken as it is.
// Mono splits the command line with shell rules, so unquoted backslashes in the arguments are
// lost before this program sees them: give argument paths with forward slashes.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 2 || !args[0].Equals("/C", StringComparison.OrdinalIgnoreCase))
        {
            Console.Error.WriteLine("usage: cmd.exe /C <program> [arguments]");
            return 1;
        }
        string[] line = args.Skip(1).Select(a => Regex.Replace(a, @"\^(.)", "$1")).ToArray();
        string program = Path.GetFullPath(line[0].Trim('"').Replace('\\', '/'));
        if (!File.Exists(program))
        {
            Console.Error.WriteLine($"'{line[0]}' is not recognized as an internal or external command, operable program or batch file.");
            return 1;
        }
        // Quoted for Mono's own split of the Arguments string: inside quotes only \ and " need a backslash.
        string arguments = string.Join(" ", line.Skip(1).Select(a => "\"" + a.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""));
        using (Process p = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }))
        {
            p.WaitForExit();
            return p.ExitCode;
        }
    }
}
