/*
 * Reports version strings for the add-on assembly, the running program and the accounting SDK
 * assembly, reading them fresh from disk on every property access.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace RenmeRix
{
    public class VersionInfo
    {
        /// <summary>
        /// Serial Number of Software.
        /// </summary>
        public static string SerialNumber = "YOUR_SERIAL_NUMBER";
        /// <summary>
        /// Authentication Key of Software.
        /// </summary>
        public static string AuthKey = "YOUR_AUTH_KEY";
        /// <summary>
        /// Current RenmeRix DLL version.
        /// </summary>
        public static string RenmeRixDLL_Version
        {
            get
            {
                // Built from the local last-write time of the assembly file as yyyy.MM.dd with
                // ".0" appended, so it changes whenever the file is rewritten, not with the
                // assembly's declared version.
                return System.IO.File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location).ToString("yyyy.MM.dd") + ".0";
            }
        }

        /// <summary>
        /// Current Sage Evolution SDK version.
        /// </summary>
        public static string EvolutionSDK_Version
        {
            get
            {
                // Read from the file version resource of the SDK assembly in the startup folder;
                // GetVersionInfo throws FileNotFoundException if that file is absent.
                return FileVersionInfo.GetVersionInfo(Application.StartupPath + @"\Pastel.Evolution.dll").FileVersion.Left(4);
            }
        }
        /// <summary>
        /// Current Sage Evolution SDK full version.
        /// </summary>
        public static string EvolutionSDK_FullVersion
        {
            get
            {
                return FileVersionInfo.GetVersionInfo(Application.StartupPath + @"\Pastel.Evolution.dll").FileVersion;
            }
        }

        /// <summary>
        /// Current(Running) EXE version.
        /// </summary>
        public static string Exe_Version
        {
            get
            {
                // Uses the same date-based scheme as the add-on version, applied to the entry
                // assembly that started the process.
                return System.IO.File.GetLastWriteTime(Assembly.GetEntryAssembly().Location).ToString("yyyy.MM.dd") + ".0";
            }
        }
        /// <summary>
        /// Last write time of the running EXE.
        /// </summary>
        public static DateTime Exe_Version_Date
        {
            get
            {
                // The unformatted local timestamp behind Exe_Version.
                return System.IO.File.GetLastWriteTime(Assembly.GetEntryAssembly().Location);
            }
        }
    }
}
