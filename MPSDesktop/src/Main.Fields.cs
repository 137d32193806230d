using System.Configuration;
using System.Drawing;
using JalvaTec.Core.Globalization;

namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop
{
    /// <summary>
    /// Main Window partial class for fields and properties
    /// </summary>
    public partial class Main
    {
        /// <summary>
        /// URL where MPS is
        /// </summary>
        private string _url
        {
            get
            {
                // Read from configuration on every access and never cached, so a changed
                // MPSAddress shows up on the next read.
                return ConfigurationManager.AppSettings["MPSAddress"];
            }
        }

        /// <summary>
        /// The Tab page title when it is loading
        /// </summary>
        private string _loadingTabPageName
        {
            get
            {
                // The trailing spaces widen the tab so the close image drawn at its right edge
                // does not cover the text.
                return ResourceHelper.GetString("GPVLoading") + "    ";
            }
        }

        /// <summary>
        /// The X Image on the tab page
        /// The +5 is the height padding
        /// </summary>
        private Point _imageLocation = new Point(14, 5);

        /// <summary>
        /// The hit area of the image that you can press
        /// </summary>
        private Point _imgHitArea = new Point(14, 4);

        /// <summary>
        /// The close image that appears on the tab pages
        /// </summary>
        private Image _closeImage = Properties.Resources.closeButton;
    }
}
