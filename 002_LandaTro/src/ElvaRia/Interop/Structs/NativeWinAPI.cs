/*
 * Declares user32 window-long getter and setter imports, plus the extended-style index and
 * composited-style flag used with them.
 */
using System;
using System.Runtime.InteropServices;
using ElvaRia.Interop.Enums;
using System.Diagnostics.CodeAnalysis;

namespace ElvaRia.Interop.Structs
{
    internal static class NativeWinAPI
    {
        [DllImport("user32")]
        internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32")]
        internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Passed as nIndex to select the extended style word.
        /// </summary>
        internal static readonly int GWL_EXSTYLE = -20;
        internal static readonly int WS_EX_COMPOSITED = 0x2000000;
    }
}
