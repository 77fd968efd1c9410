namespace SharedModule
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Per-monitor DPI support for the add-in's forms (Windows 10 1607 and later).
    /// </summary>
    internal static class DPIHelper
    {
        /// <summary>
        /// DPI awareness context handles; the named values are the pseudo handles Windows defines.
        /// A context returned by Windows may be any other handle value.
        /// </summary>
        public enum DPI_AWARENESS_CONTEXT : long
        {
            DPI_AWARENESS_CONTEXT_UNAWARE = -1,
            DPI_AWARENESS_CONTEXT_SYSTEM_AWARE = -2,
            DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE = -3,
            DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 = -4,
            DPI_AWARENESS_CONTEXT_UNAWARE_GDISCALED = -5
        }

        public enum WindowsMessage
        {
            WM_DPICHANGED = 0x02E0
        }

        [DllImport("user32.dll", EntryPoint = "SetThreadDpiAwarenessContext")]
        private static extern IntPtr NativeSetThreadDpiAwarenessContext(IntPtr dpiContext);

        [DllImport("user32.dll")]
        private static extern uint GetDpiForWindow(IntPtr hWnd);

        /// <summary>
        /// Sets the calling thread's DPI awareness and returns the context it had before.
        /// </summary>
        public static DPI_AWARENESS_CONTEXT SetThreadDpiAwarenessContext(DPI_AWARENESS_CONTEXT dpiContext)
        {
            return (DPI_AWARENESS_CONTEXT)NativeSetThreadDpiAwarenessContext(new IntPtr((long)dpiContext)).ToInt64();
        }

        /// <summary>
        /// The window's DPI as width and height. Where user32 has no GetDpiForWindow (Windows
        /// before 10 1607) the DPI of the window's device context is used.
        /// </summary>
        public static SizeF GetDpiForWindowSizeF(IntPtr hWnd)
        {
            try
            {
                float dpi = GetDpiForWindow(hWnd);
                return new SizeF(dpi, dpi);
            }
            catch (TypeLoadException)
            {
                using (Graphics g = Graphics.FromHwnd(hWnd))
                {
                    return new SizeF(g.DpiX, g.DpiY);
                }
            }
        }
    }

    /// <summary>
    /// Win32 RECT, e.g. the suggested window rectangle WM_DPICHANGED passes in lParam.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public int Width { get { return Right - Left; } }
        public int Height { get { return Bottom - Top; } }
    }
}
