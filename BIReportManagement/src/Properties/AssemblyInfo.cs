using System.Reflection;

// The version here is what the main window shows in its title (Application.ProductVersion).
[assembly: AssemblyTitle("BI Report Management")]
[assembly: AssemblyProduct("BI Report Management")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]

// frmMain.cs imports this namespace.
namespace BI_Report_Management.Properties { }
