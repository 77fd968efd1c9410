using System;
using System.Runtime.InteropServices;

namespace ElvaRia.Interop.Interfaces
{
    /// <summary>
    /// OLE IOleCommandTarget; only its interface identifier is used (ExplorerGUIDs).
    /// </summary>
    [ComImport, Guid("B722BCCB-4E68-101B-A2BC-00AA00404770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleCommandTarget
    {
    }

    /// <summary>
    /// OLE IOleWindow; only its interface identifier is used (ExplorerGUIDs).
    /// </summary>
    [ComImport, Guid("00000114-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleWindow
    {
    }
}
