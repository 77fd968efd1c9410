/*
 * Declares the COM collection of Office add-ins, letting callers fetch one entry by index or name
 * and walk every entry with foreach.
 */
using System.Collections;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    [ComImport, DefaultMember("Item"), Guid("000C0339-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface COMAddIns : _IMsoDispObj, IEnumerable
    {
        /// <summary>
        /// Index is marshaled as a VARIANT, so one object argument can carry either a position or
        /// an add-in name.
        /// </summary>
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        COMAddIn Item([In, MarshalAs(UnmanagedType.Struct)] ref object Index);
        /// <summary>
        /// Dispatch ID -4 is the standard enumerator slot; the custom marshaler wraps the returned
        /// IEnumVARIANT as an IEnumerator, which is what lets foreach run over the collection.
        /// </summary>
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", MarshalCookie="")]
        IEnumerator GetEnumerator();
    }
}
