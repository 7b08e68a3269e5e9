/*
 * Reads a PS2 texture body from a stream using the width, height, bit depth and mip count already
 * held in TextureInfo, so TextureInfo must be assigned before Read is called. Read fills one pixel
 * array per mip level, with dimensions halving at each level, then reads the palette that follows,
 * reorders it and forces every alpha byte to opaque. GetData, SetData, GetPalette and SetPalette
 * hand out and replace those same array references. Write records the position and then always
 * throws.
 */
namespace GTAStoriesTex.Chk.PS2
{
    using System;
    using System.IO;

    public class TextureDataPS2 : TextureData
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
        /// Records the start position in the base offset before reading anything; a null
        /// TextureInfo makes the first BitsPerPixel access throw.
        /// </summary>
        public override void Read(BinaryReader br)
        {
            base.offset = (int) br.BaseStream.Position;
            int paletteSize = 0;
            // Palette entries are 4 bytes each, so 8 bpp gives 256 entries (1024 bytes) and 4 bpp
            // gives 16 entries (64 bytes); any other depth reads no palette.
            if (this.info.BitsPerPixel == 8)
            {
                paletteSize = 1024;
            }
            else if (this.info.BitsPerPixel == 4)
            {
                paletteSize = 0x40;
            }
            int width = this.info.Width;
            int height = this.info.Height;
            int bitsPerPixel = this.info.BitsPerPixel;
            int mipMaps = this.info.MipMaps;
            if ((width < 0) || (height < 0) || (bitsPerPixel < 0) || (mipMaps < 0))
            {
                throw new InvalidDataException("Invalid PS2 texture header.");
            }
            this.data = new byte[mipMaps][];
            this.palette = new byte[paletteSize];
            for (int i = 0; i < mipMaps; i++)
            {
                // Computed in long because a 65536 by 65536 texture at 8 bpp already overflows
                // int.
                long bitCount = (((long) width) * height) * bitsPerPixel;
                if ((bitCount / 8) > int.MaxValue)
                {
                    throw new InvalidDataException("Invalid PS2 texture dimensions.");
                }
                int count = (int) (bitCount / 8);
                // The length check only works on seekable streams; the ReadBytes length test below
                // catches short reads on the others.
                if (br.BaseStream.CanSeek && (count > (br.BaseStream.Length - br.BaseStream.Position)))
                {
                    throw new EndOfStreamException("PS2 texture data is truncated.");
                }
                this.data[i] = br.ReadBytes(count);
                if (this.data[i].Length != count)
                {
                    throw new EndOfStreamException("PS2 texture data is truncated.");
                }
                // Swaps the two pixels packed in each byte, so 0x3A becomes 0xA3.
                if (bitsPerPixel == 4)
                {
                    for (int j = 0; j < this.data[i].Length; j++)
                    {
                        byte highNibble = (byte) ((this.data[i][j] & 240) >> 4);
                        byte lowNibble = (byte) (this.data[i][j] & 15);
                        this.data[i][j] = (byte) ((lowNibble << 4) | highNibble);
                    }
                }
                // Integer halving means a 64 by 64 level is followed by 32 by 32; odd sizes round
                // down, and a side of 1 becomes 0, which gives empty later levels.
                width /= 2;
                height /= 2;
            }
            this.palette = br.ReadBytes(paletteSize);
            if (this.palette.Length != paletteSize)
            {
                throw new EndOfStreamException("PS2 texture palette is truncated.");
            }
            // Within each of the 8 blocks of 32 entries, swaps entries 8 to 15 with entries 16 to
            // 23. For example, block 0 exchanges bytes 32 to 63 with bytes 64 to 95, and block 1
            // exchanges bytes 160 to 191 with bytes 192 to 223.
            if (bitsPerPixel == 8)
            {
                for (int k = 0; k < 8; k++)
                {
                    for (int m = 0; m < 0x20; m++)
                    {
                        int index = ((8 + (k * 0x20)) * 4) + m;
                        int otherIndex = ((0x10 + (k * 0x20)) * 4) + m;
                        byte saved = this.palette[index];
                        this.palette[index] = this.palette[otherIndex];
                        this.palette[otherIndex] = saved;
                    }
                }
            }
            // Overwrites the fourth byte of every entry, so any alpha stored in the file is
            // discarded.
            for (int n = 0; n < paletteSize; n += 4)
            {
                this.palette[n + 3] = 0xff;
            }
        }

        /// <summary>
        /// Because the offset is set before the throw, it already points at the writer's position
        /// when the exception is raised.
        /// </summary>
        public override void Write(BinaryWriter bw)
        {
            base.offset = (int) bw.BaseStream.Position;
            throw new NotSupportedException("Writing PS2 texture data is not supported.");
        }
    }
}
