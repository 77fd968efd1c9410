using System.Drawing;
using System.Windows.Forms;
using stdole;

namespace LandaTro.Helpers
{
    /// <summary>
    /// Turns images into the OLE picture objects the ribbon image callbacks return. AxHost exposes
    /// the conversion only to derived classes, hence the subclass; it is never instantiated.
    /// </summary>
    internal class PictureDispConverter : AxHost
    {
        private PictureDispConverter() : base(string.Empty)
        {
        }

        public static IPictureDisp ToIPictureDisp(Image image)
        {
            return (IPictureDisp)GetIPictureDispFromPicture(image);
        }
    }
}
