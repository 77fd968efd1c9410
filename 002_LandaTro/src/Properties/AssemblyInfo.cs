using System.Reflection;
using System.Runtime.InteropServices;

// General information about the add-in assembly.
[assembly: AssemblyTitle("LandaTro")]
[assembly: AssemblyDescription("ZalnoFen Outlook add-in")]
[assembly: AssemblyCompany("CRM Together")]
[assembly: AssemblyProduct("ZalnoFen")]
[assembly: AssemblyCopyright("Copyright © CRM Together")]

[assembly: ComVisible(false)]

// Utils.GetAcceleratorType picks the edition from this Guid; any Guid other than the Plus, Lite
// and Sage300 ones gives the default edition (AcceleratorType.Current).
[assembly: Guid("BBC2D445-8ADE-47A1-8A03-A5C1D5108B7D")]

// Utils.CurrentVersion reads AssemblyVersion and compares it with the version in the update
// server's index file.
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
