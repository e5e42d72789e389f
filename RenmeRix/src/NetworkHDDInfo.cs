/*
 * The mapped network drives of this machine: "Z:" and, where Windows records it under
 * HKCU\Network\<letter>, the \\host\share it maps; NetworkHardDrive holds one drive's caption and
 * network path.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace RenmeRix
{
    /// <summary>
    /// A plain data holder with no behaviour; both properties may be null until set.
    /// </summary>
    public class NetworkHardDrive
    {
        public string Caption { get; set; }
        public string NetworkPath { get; set; }
    }

    public class NetworkHDDInfo
    {
        public List<NetworkHardDrive> hardDrives { get; } = DriveInfo.GetDrives()
            .Where(d => d.DriveType == DriveType.Network)
            .Select(d => new NetworkHardDrive
            {
                Caption = d.Name.TrimEnd('\\', '/'),
                NetworkPath = Registry.CurrentUser.OpenSubKey("Network\\" + d.Name.Substring(0, 1))?.GetValue("RemotePath") as string
            })
            .ToList();
    }
}
