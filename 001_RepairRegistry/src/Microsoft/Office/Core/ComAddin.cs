/*
 * Declares an embedded COM interface for one Office add-in entry, exposing its description and its
 * connected flag as dispatch properties that the runtime forwards straight to the COM object.
 */
namespace Microsoft.Office.Core
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, DefaultMember("Description"), Guid("000C033A-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface COMAddIn : _IMsoDispObj
    {
        /// <summary>
        /// Dispatch ID 0 is the default member, so a late-bound read of the object itself yields
        /// the description, matching DefaultMember.
        /// </summary>
        [DispId(0)]
        string Description { [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Writing Connect through dispatch ID 6 has the host load or unload the add-in, and
        /// reading it reports the current state.
        /// </summary>
        [DispId(6)]
        bool Connect { [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }
    }
}
