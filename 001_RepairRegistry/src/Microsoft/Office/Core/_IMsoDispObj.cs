namespace Microsoft.Office.Core
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Base dispatch interface of the Office objects, embedded as a local type beside COMAddIn and
    /// COMAddIns; none of its members are called, so none are embedded.
    /// </summary>
    [ComImport, Guid("000C0300-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface _IMsoDispObj
    {
    }
}
