namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Strongly-typed access to the images in Resources.resx
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("JalvaTec.tormeTro.Server.Tool.MPSDesktop.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static Bitmap closeButton
        {
            get { return (Bitmap)ResourceManager.GetObject("closeButton"); }
        }

        internal static Bitmap error_404
        {
            get { return (Bitmap)ResourceManager.GetObject("error_404"); }
        }

        internal static Bitmap tormeTro
        {
            get { return (Bitmap)ResourceManager.GetObject("tormeTro"); }
        }
    }
}
