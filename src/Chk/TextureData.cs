namespace GTAStoriesTex.Chk
{
    using System.IO;

    /// <summary>
    /// One texture's pixels, every mip level, and its palette. After Read, a 4 bpp byte holds the
    /// left pixel in its high nibble and the palette holds R, G, B, A bytes.
    /// </summary>
    public abstract class TextureData
    {
        protected int offset;

        public abstract TextureInfo TextureInfo { get; set; }

        public abstract byte[] GetData(int mipMap);

        public abstract void SetData(int mipMap, byte[] newData);

        public abstract byte[] GetPalette();

        public abstract void SetPalette(byte[] newPalette);

        public abstract void Read(BinaryReader br);

        public abstract void Write(BinaryWriter bw);
    }
}
