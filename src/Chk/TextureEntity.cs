namespace GTAStoriesTex.Chk
{
    using GTAStoriesTex.Chk.PS2;
    using GTAStoriesTex.Chk.PSP;
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// One texture of an archive: its entry, its header and its raster data.
    /// </summary>
    public class TextureEntity
    {
        public TextureData TextureData { get; private set; }

        public TextureInfo TextureInfo
        {
            get
            {
                return this.TextureData.TextureInfo;
            }
        }

        public string TextureName { get; private set; }

        /// <summary>
        /// Reads the entry that starts at the reader's position, then its header and raster data.
        /// </summary>
        public void Read(BinaryReader br, Platform platform)
        {
            int headerOffset = br.ReadInt32();
            br.BaseStream.Seek(12, SeekOrigin.Current);
            byte[] name = br.ReadBytes(32);
            int length = Array.IndexOf(name, (byte) 0);
            this.TextureName = Encoding.ASCII.GetString(name, 0, (length < 0) ? name.Length : length);
            br.BaseStream.Position = headerOffset;
            int rasterOffset;
            TextureInfo info;
            if (platform == Platform.PSP)
            {
                // Skips the leading 0 and, after the raster offset, the row width in bytes.
                br.ReadInt32();
                rasterOffset = br.ReadInt32();
                br.ReadInt16();
                info = new TextureInfo(1 << br.ReadByte(), 1 << br.ReadByte(), br.ReadByte(), br.ReadByte());
                this.TextureData = new TextureDataPSP();
            }
            else
            {
                rasterOffset = br.ReadInt32();
                int bits = br.ReadInt32();
                info = new TextureInfo(1 << (bits & 0x3f), 1 << ((bits >> 6) & 0x3f), (bits >> 12) & 0xff, (bits >> 20) & 15);
                this.TextureData = new TextureDataPS2();
            }
            this.TextureData.TextureInfo = info;
            br.BaseStream.Position = rasterOffset;
            this.TextureData.Read(br);
        }
    }
}
