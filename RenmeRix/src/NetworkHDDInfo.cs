/*
 * The mapped network drives of this machine: "Z:" and, where Windows records it under
 * HKCU\Network\<letter>, the \\host\share it maps.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace RenmeRix
{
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
