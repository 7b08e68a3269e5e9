namespace GTAStoriesTex.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The images in Resources.resx. All of them are blank placeholders.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Resources are looked up by this class's full name, so the resource file must be embedded
        /// as GTAStoriesTex.Properties.Resources.
        /// </summary>
        private static readonly ResourceManager manager = new ResourceManager(typeof(Resources));

        internal static Bitmap DisplayAlpha
        {
            // GetObject returns null for an unknown name, so a renamed resource gives a null image
            // rather than an error.
            get { return (Bitmap) manager.GetObject("DisplayAlpha"); }
        }

        internal static Bitmap DisplayColor
        {
            get { return (Bitmap) manager.GetObject("DisplayColor"); }
        }

        internal static Bitmap DisplayMixed
        {
            get { return (Bitmap) manager.GetObject("DisplayMixed"); }
        }

        internal static Bitmap Open
        {
            get { return (Bitmap) manager.GetObject("Open"); }
        }

        internal static Bitmap PS2
        {
            get { return (Bitmap) manager.GetObject("PS2"); }
        }

        internal static Bitmap PSP
        {
            get { return (Bitmap) manager.GetObject("PSP"); }
        }

        internal static Bitmap TransparentBlock
        {
            get { return (Bitmap) manager.GetObject("TransparentBlock"); }
        }
    }
}
