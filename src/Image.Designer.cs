namespace CALBETEC.Mercury.Common
{
    /// <summary>
    ///   A strongly-typed resource class for the images in Image.resx.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Image
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Image()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("CALBETEC.Mercury.Common.Image", typeof(Image).Assembly);
                }

                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap LogIn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("LogIn"); }
        }

        internal static global::System.Drawing.Bitmap Focus_Small
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Focus_Small"); }
        }

        internal static global::System.Drawing.Bitmap Disabled_Small
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Disabled_Small"); }
        }

        internal static global::System.Drawing.Bitmap Close_Escape_Small
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Close_Escape_Small"); }
        }

        internal static global::System.Drawing.Bitmap Press_Small
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Press_Small"); }
        }
    }
}
