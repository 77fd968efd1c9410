using System.Windows.Forms;
using LandaTro.helpers;

namespace LandaTro.WinUI
{
    public partial class frmErrors : Form
    {
    }
}
