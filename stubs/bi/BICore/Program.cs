// Stand-in for the Evolution BI exporter (BICore.exe; the same program copied as BICEvolution.exe
// stands in for the older exporter), as BIReportManagement's "BIC Execution command" runs it:
//   BICore.exe <export file> [report name ...]
// It writes <export file> (the report row's Export Folder Name + Export File Name) as a small CSV
// with a header and one row naming the report (default: the file name without extension), and
// exits 0; without arguments it prints the usage and exits 1. With BICORE_CHATTER=n in its
// environment it first writes n progress lines to standard output, as a talkative exporter does.
using System;
using System.IO;
using System.Linq;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: BICore.exe <export file> [report name ...]");
            return 1;
        }
        int.TryParse(Environment.GetEnvironmentVariable("BICORE_CHATTER"), out int lines);
        for (int i = 1; i <= lines; i++) Console.WriteLine($"Exported row {i}");
        string file = args[0];
        string report = args.Length > 1 ? string.Join(" ", args.Skip(1)) : Path.GetFileNameWithoutExtension(file);
        string folder = Path.GetDirectoryName(Path.GetFullPath(file));
        Directory.CreateDirectory(folder);
        File.WriteAllText(file, "Report,Exported\r\n" + Csv(report) + "," + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n");
        Console.WriteLine($"Exported report [{report}] to [{file}]");
        return 0;
    }

    static string Csv(string value) =>
        value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
}
