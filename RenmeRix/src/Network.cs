/*
 * Returns MAC addresses that identify the machine the app runs from. When the app runs from a UNC
 * path or a mapped network drive, the server's IPv4 address is taken from that path and its MAC
 * read from the arp table; otherwise the addresses of local adapters whose PnP instance ID starts
 * with "PCI" are returned, falling back to the first adapter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace RenmeRix
{
    public static class Network
    {
        public static List<string> GetMacAddresses()
        {
            var macAddresses = new List<string>();

            var pathToCheck = AppDomain.CurrentDomain.BaseDirectory;
            var driveLetter = pathToCheck.First();

            // A base directory that does not start with a letter is treated as a UNC path; only a
            // numeric IPv4 host in it is matched.
            if (!char.IsLetter(driveLetter))
            {
                var regEx = new Regex(@"(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})");
                var ip = regEx.Match(pathToCheck).Value;
                macAddresses.Add(GetMacAddress(ip));
            }
            else
            {
                var drive = new DriveInfo(driveLetter.ToString());
                if (drive.DriveType == DriveType.Network)
                {
                    var hddInfo = new NetworkHDDInfo();

                    var drives = hddInfo.hardDrives;

                    // The mapped drive is found by a caption that starts with the upper-case drive
                    // letter.
                    var networkDrive = drives.FirstOrDefault(hdd => hdd.Caption.StartsWith(driveLetter.ToString().ToUpper()));
                    macAddresses.Add(GetMacAddress(networkDrive));
                }
                else
                {
                    var nics = NetworkInterface.GetAllNetworkInterfaces();
                    foreach (NetworkInterface adapter in nics)
                    {
                        // Each adapter's Connection registry key holds its PnpInstanceID; adapters
                        // without that key or with an ID not starting with "PCI" are skipped.
                        string KeyName = "SYSTEM\\CurrentControlSet\\Control\\Network\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\" + adapter.Id + "\\Connection";
                        Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(KeyName, false);
                        if (rk != null)
                        {
                            string PnpInstanceID = rk.GetValue("PnpInstanceID", "").ToString();
                            if (PnpInstanceID.Length > 3 && PnpInstanceID.Substring(0, 3) == "PCI")
                            {
                                PhysicalAddress address = adapter.GetPhysicalAddress();
                                // PhysicalAddress.ToString gives twelve hex digits without
                                // separators, unlike the dashed form from GetMacAddress(string).
                                macAddresses.Add(address.ToString());
                            }
                        }
                    }

                    if (macAddresses.Count() == 0)
                    {
                        var firstAdaptorAddress = nics.FirstOrDefault().GetPhysicalAddress();
                        macAddresses.Add(firstAdaptorAddress.ToString());
                    }
                }
            }

            return macAddresses;
        }

        public static string GetMacAddress(NetworkHardDrive drive)
        {
            var regEx = new Regex(@"(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})");
            var ip = regEx.Match(drive.NetworkPath).Value;
            return GetMacAddress(ip);
        }

        public static string GetMacAddress(string ipAddress)
        {
            // Empty text or text that is not an IP address returns "not found" without starting arp.
            if (string.IsNullOrEmpty(ipAddress) || !IPAddress.TryParse(ipAddress, out _))
                return "not found";

            System.Diagnostics.Process pProcess = new System.Diagnostics.Process();
            pProcess.StartInfo.FileName = "arp";
            pProcess.StartInfo.Arguments = "-a " + ipAddress;
            pProcess.StartInfo.UseShellExecute = false;
            pProcess.StartInfo.RedirectStandardOutput = true;
            pProcess.StartInfo.CreateNoWindow = true;
            pProcess.Start();
            string strOutput = pProcess.StandardOutput.ReadToEnd();
            // arp's Interface header holds "---", which yields the first three pieces; pieces 3 to
            // 8 then carry the MAC, e.g. "...00", "1a", "2b", "3c", "4d", "5e dynamic" give
            // 00-1A-2B-3C-4D-5E.
            var strings = strOutput.Split('-');
            if (strings.Length >= 9)
            {
                var macAddress = strings[3].Substring(Math.Max(0, strings[3].Length - 2))
                         + "-" + strings[4] + "-" + strings[5] + "-" + strings[6] + "-" + strings[7]
                         + "-" + strings[8].Substring(0, 2);

                return macAddress.ToUpper();
            }
            else
            {
                return "not found";
            }
        }
    }
}
