/*
 * Extensions members the programs call: process state and ending a process with its children,
 * adding working days that skip given week days and the public holidays of "za" or "nz",
 * and the English suffix of a day number.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PublicHoliday;

namespace RenmeRix
{
    public static partial class Extensions
    {
        /// <summary>True once the process has ended, or when its state can't be read.</summary>
        public static bool HasExited(Process process)
        {
            try { return process.HasExited; }
            catch (Exception) { return true; }
        }

        /// <summary>The exit code, or -1 when it can't be read.</summary>
        public static int ExitCode(Process process)
        {
            try { return process.ExitCode; }
            catch (Exception) { return -1; }
        }

        /// <summary>Ends the process and every process it started, children first.</summary>
        public static void KillProcess(this Process process)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                var psi = new ProcessStartInfo("taskkill", "/T /F /PID " + process.Id) { CreateNoWindow = true, UseShellExecute = false };
                using (Process taskkill = Process.Start(psi)) taskkill.WaitForExit();
                return;
            }
            foreach (int childId in ChildProcessIds(process.Id))
            {
                try { Process.GetProcessById(childId).KillProcess(); }
                catch (Exception) { }
            }
            try { process.Kill(); }
            catch (Exception) { }
        }

        /// <summary>The children of a process, from the parent id in /proc/[pid]/stat.</summary>
        private static List<int> ChildProcessIds(int parentId)
        {
            var children = new List<int>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                if (!int.TryParse(Path.GetFileName(dir), out int pid)) continue;
                try
                {
                    string stat = System.IO.File.ReadAllText(Path.Combine(dir, "stat"));
                    string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                    if (int.Parse(fields[1]) == parentId) children.Add(pid);
                }
                catch (Exception) { }
            }
            return children;
        }

        /// <summary>Moves by the given number of working days (backwards when negative),
        /// skipping the listed week days and the public holidays of "za" or "nz".</summary>
        public static DateTime AddWorkingDays(this DateTime date, int days, List<DayOfWeek> nonWorkingDays, string countryCode)
        {
            IPublicHolidays holidays;
            switch ((countryCode ?? "").ToLowerInvariant())
            {
                case "za": holidays = new SouthAfricaPublicHoliday(); break;
                case "nz": holidays = new NewZealandPublicHoliday(); break;
                default: throw new ArgumentException("No public holidays known for country code [" + countryCode + "]", nameof(countryCode));
            }
            int step = Math.Sign(days);
            DateTime result = date;
            for (int left = Math.Abs(days); left > 0;)
            {
                result = result.AddDays(step);
                if (!nonWorkingDays.Contains(result.DayOfWeek) && !holidays.IsPublicHoliday(result)) left--;
            }
            return result;
        }

        /// <summary>"st", "nd", "rd" or "th" for a day number: 1st, 2nd, 3rd, 11th, 22nd.</summary>
        public static string GetDaySuffix(this int day)
        {
            if (day % 100 >= 11 && day % 100 <= 13) return "th";
            switch (day % 10)
            {
                case 1: return "st";
                case 2: return "nd";
                case 3: return "rd";
                default: return "th";
            }
        }
    }
}
