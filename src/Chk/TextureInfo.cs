namespace GTAStoriesTex.Chk
{
    /// <summary>
    /// The size, depth and number of mip levels (the base level included) of one texture.
    /// </summary>
    public class TextureInfo
    {
        public TextureInfo(int width, int height, int bitsPerPixel, int mipMaps)
        {
            this.Width = width;
            this.Height = height;
            this.BitsPerPixel = bitsPerPixel;
            this.MipMaps = mipMaps;
        }

        public int BitsPerPixel { get; private set; }

        public int Height { get; private set; }

        public int MipMaps { get; private set; }

        public int Width { get; private set; }
    }
}
