/*
 * Collects COM interface identifiers and command-group identifiers as static Guid fields that
 * other interop code reads by name. Most are parsed from literal strings when the class is first
 * used, and two are taken from managed interface types.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ElvaRia.Interop.Interfaces;
using ElvaRia.Interop.Structs;


namespace ElvaRia.Interop.Enums
{
    /// <summary>
    /// Defines the GUIDs of relevant unmanaged interfaces and classes. 
    /// </summary>
	public static class ExplorerGUIDs
	{
        #region Single Interface Definintions (IID)

        /// <summary>
        /// The Guid(string) constructor accepts this braced form; a malformed literal would throw
        /// during type initialization and leave the whole class unusable.
        /// </summary>
        public static Guid IID_IUnknown = new Guid("{00000000-0000-0000-C000-000000000046}");
        public static Guid IID_IDispatch = new Guid("{00020400-0000-0000-C000-000000000046}");
        public static Guid IID_IWebBrowser2 = new Guid("{D30C1661-CDAF-11D0-8A3E-00C04FC9E26E}");
        public static Guid IID_IWebBrowserApp = new Guid("{0002DF05-0000-0000-C000-000000000046}");
        public static Guid IID_IHTMLDocument2 = new Guid("{332C4425-26CB-11D0-B483-00C04FD90119}");

        public static Guid IID_IAccessible = new Guid("{618736E0-3C3D-11CF-810C-00AA00389B71}");

        public static Guid IID_IAuthenticate = new Guid("{79EAC9D0-BAF9-11CE-8C82-00AA004BA90B}");

        /// <summary>
        /// Type.GUID yields the GUID declared on the managed interface, so these two follow those
        /// declarations instead of repeating a literal.
        /// </summary>
        public static Guid IID_IOleCommandTarget = typeof(IOleCommandTarget).GUID;
        public static Guid IID_IOleWindow = typeof(IOleWindow).GUID;

        #endregion

        #region CGID

        // {f38bc242-b950-11d1-8918-00c04fc2c836}
        public static Guid CLSID_CGID_DocHostCommandHandler = new Guid("{F38BC242-B950-11D1-8918-00C04FC2C836}");

        // {000214d0-0000-0000-C000-000000000046}
        public static Guid CLSID_CGID_Explorer = new Guid("{000214D0-0000-0000-C000-000000000046}");

        // {000214d1-0000-0000-C000-000000000046}
        public static Guid CLSID_CGID_ShellDocView = new Guid("{000214D1-0000-0000-C000-000000000046}");

        // {000214E2-0000-0000-C000-000000000046}
        public static Guid SID_SShellBrowser = new Guid("{000214E2-0000-0000-C000-000000000046}");

        #endregion

	}

}
