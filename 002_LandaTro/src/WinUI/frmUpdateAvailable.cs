/*
 * Holds the install flag and close callback stored by the update-notice constructor.
 */
using System;
using System.Windows.Forms;
using LandaTro.helpers;

namespace LandaTro.WinUI
{
    public partial class frmUpdateAvailable : Form
    {
        private readonly bool _canInstall;
        private readonly Action _onClosed;
    }
}
