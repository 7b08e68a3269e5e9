namespace GTAStoriesTex.Chk.PSP
{
    using System;
    using System.IO;

    public class TextureDataPSP : TextureData
    {
        private byte[][] data;
        private TextureInfo info;
        private byte[] palette;

        public override TextureInfo TextureInfo
        {
            get
            {
                return this.info;
            }
            set
            {
                this.info = value;
            }
        }

        public override byte[] GetData(int mipMap)
        {
            return this.data[mipMap];
        }

        public override void SetData(int mipMap, byte[] newData)
        {
            this.data[mipMap] = newData;
        }

        public override byte[] GetPalette()
        {
            return this.palette;
        }

        public override void SetPalette(byte[] newPalette)
        {
            this.palette = newPalette;
        }

        /// <summary>
        /// Reads every mip level in turn, unswizzling each, and then the palette, so the reader
        /// must be at the first level's pixels; if the data runs out, it throws
        /// EndOfStreamException.
        /// </summary>
        public override void Read(BinaryReader br)
        {
            base.offset = (int) br.BaseStream.Position;
            // The palette holds 4 bytes per entry: 256 entries at 8 bpp, 16 at 4 bpp, and none at
            // other depths.
            int paletteSize = (this.info.BitsPerPixel == 8) ? 1024 : ((this.info.BitsPerPixel == 4) ? 0x40 : 0);
            int width = this.info.Width;
            int height = this.info.Height;
            int bitsPerPixel = this.info.BitsPerPixel;
            if ((width < 0) || (height < 0) || (bitsPerPixel < 0) || (this.info.MipMaps < 0))
            {
                throw new InvalidDataException("Invalid PSP texture header.");
            }
            this.data = new byte[this.info.MipMaps][];
            for (int i = 0; i < this.info.MipMaps; i++)
            {
                // A level is stored in tiles of 16 bytes x 8 rows, left to right, then top to
                // bottom, its rows padded to a multiple of 16 bytes and its height to 8 rows.
                int rowBytes = (int) ((((long) width) * bitsPerPixel) / 8);
                int paddedRowBytes = (rowBytes + 15) & ~15;
                int paddedHeight = (height + 7) & ~7;
                byte[] swizzled = br.ReadBytes(paddedRowBytes * paddedHeight);
                if (swizzled.Length != paddedRowBytes * paddedHeight)
                {
                    throw new EndOfStreamException("PSP texture data is truncated.");
                }
                this.data[i] = new byte[rowBytes * height];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < rowBytes; x++)
                    {
                        int index = ((((y / 8) * (paddedRowBytes / 16)) + (x / 16)) * 128) + ((y % 8) * 16) + (x % 16);
                        byte value = swizzled[index];
                        // The left pixel is stored in the low nibble, so the nibbles are swapped
                        // as in the PS2 data.
                        if (bitsPerPixel == 4)
                        {
                            value = (byte) ((value << 4) | (value >> 4));
                        }
                        this.data[i][(y * rowBytes) + x] = value;
                    }
                }
                width /= 2;
                height /= 2;
            }
            // PSP palettes are R, G, B, A with alpha running 0-0xff, so they are kept as read.
            this.palette = br.ReadBytes(paletteSize);
            if (this.palette.Length != paletteSize)
            {
                throw new EndOfStreamException("PSP texture palette is truncated.");
            }
        }

        public override void Write(BinaryWriter bw)
        {
            base.offset = (int) bw.BaseStream.Position;
            throw new NotSupportedException("Writing PSP texture data is not supported.");
        }
    }
}
