/*
 * Rescales a form and its direct child controls when Windows reports a DPI change. A HandleCreated
 * handler records the window's starting DPI. WndProc catches WM_DPICHANGED, moves the recorded DPI
 * to old and reads the new one from wParam. Only if the horizontal value changed does it size the
 * form to the suggested rectangle and multiply each child's bounds and font size by new/old.
 */
namespace SharedModule
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class DpiAwareWindowsForm : Form
    {
        SizeF m_newDpi = SizeF.Empty, m_oldDpi = SizeF.Empty;
        public DpiAwareWindowsForm()
        {
            this.HandleCreated += (object sender, EventArgs args) => {
                m_oldDpi = m_newDpi = DPIHelper.GetDpiForWindowSizeF(Handle);
            };
        }

        public void OnDpiChangedEvent(RECT newRect)
        {
            SuspendLayout();
            this.Width = newRect.Width;
            this.Height = newRect.Height;
            ScaleAllChildControls(Controls, m_oldDpi.Width, m_newDpi.Width);
            ResumeLayout(true);
        }

        void ScaleAllChildControls(Control.ControlCollection controls, float oldDpi, float newDpi)
        {
            // Bounds scale by this ratio with truncating casts: 96 to 120 gives 1.25, turning a
            // Left of 10 into 12.
            var ratio = newDpi / oldDpi;
            foreach (Control childControl in controls)
            {
                childControl.Top = (int)(childControl.Top * ratio);
                childControl.Left = (int)(childControl.Left * ratio);
                childControl.Width = (int)(childControl.Width * ratio);
                childControl.Height = (int)(childControl.Height * ratio);
                childControl.Font = ScaleFont(childControl.Font, oldDpi, newDpi);
            }
        }
        Font ScaleFont(Font font, float oldDpi, float newDpi)
        {
            float newFontSize = 0;
            // Algebraically this reduces to size × new / old, so a 9 pt font going from 96 to 144
            // DPI becomes 13.5 pt.
            newFontSize = font.SizeInPoints / 72 * oldDpi * (newDpi / oldDpi) * 72 / oldDpi;

            return new Font(font.Name, newFontSize, font.Style, GraphicsUnit.Point);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == (int)DPIHelper.WindowsMessage.WM_DPICHANGED)
            {
                var lParam = (RECT)Marshal.PtrToStructure(m.LParam, typeof(RECT));
                m_oldDpi = m_newDpi;

                // High and low 16-bit words of wParam; 0x00900090 yields 144 for both.
                m_newDpi.Width = (m.WParam.ToInt32() >> 16);
                m_newDpi.Height = (m.WParam.ToInt32() & 0xffff);

                // Rescale only when the resolution actually changed
                if (m_oldDpi.Width != m_newDpi.Width)
                {
                    OnDpiChangedEvent(lParam);
                }

                DefWndProc(ref m);
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }
}
