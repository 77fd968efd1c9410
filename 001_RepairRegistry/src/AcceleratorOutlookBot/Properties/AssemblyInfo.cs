using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("CRM Together Support Bot")]
[assembly: AssemblyDescription("Diagnoses and repairs the CRM Together Outlook add-in")]
[assembly: AssemblyCompany("CRM Together")]
[assembly: AssemblyProduct("CRM Together Support Bot")]
[assembly: ComVisible(false)]

// The Guid picks the edition (Utils.GetAcceleratorType): the edition Guids are in AppConstants,
// any other Guid, like this one, means the default edition.
[assembly: Guid("59CFEF91-2105-4CC9-8684-1CFD33663C68")]

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
