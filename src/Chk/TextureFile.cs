namespace GTAStoriesTex.Chk
{
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// A whole .chk texture archive, read from a file: its platform and its textures in list order.
    /// </summary>
    public class TextureFile
    {
        private const int ListHead = 0x28;

        private readonly string path;
        private readonly List<TextureEntity> textures = new List<TextureEntity>();

        /// <summary>
        /// Reads the archive at path. A file that is not a texture archive throws
        /// InvalidDataException, and one that is cut short throws EndOfStreamException.
        /// </summary>
        public TextureFile(string path)
        {
            this.path = path;
            using (var br = new BinaryReader(File.OpenRead(path)))
            {
                if (br.ReadUInt32() != 0x00746578)
                {
                    throw new InvalidDataException("The file is not a texture archive.");
                }
                br.BaseStream.Position = 0x21;
                byte type = br.ReadByte();
                br.BaseStream.Position = ListHead;
                int link = br.ReadInt32();
                // 0x01 is PSP and 0x86 is PS2; for any other value, a PSP texture header starts
                // with 0 and a PS2 one with its raster offset.
                if (type == 0x86)
                {
                    this.Platform = Platform.PS2;
                }
                else if ((type != 0x01) && (link != ListHead))
                {
                    br.BaseStream.Position = link - 8;
                    br.BaseStream.Position = br.ReadInt32();
                    this.Platform = (br.ReadInt32() == 0) ? Platform.PSP : Platform.PS2;
                }
                // Each link points 8 bytes into an entry, and the list ends at the head again.
                while (link != ListHead)
                {
                    br.BaseStream.Position = link - 8;
                    var entity = new TextureEntity();
                    entity.Read(br, this.Platform);
                    this.textures.Add(entity);
                    br.BaseStream.Position = link;
                    link = br.ReadInt32();
                }
            }
        }

        public Platform Platform { get; private set; }

        public IList<TextureEntity> Textures
        {
            get
            {
                return this.textures;
            }
        }

        public string GetFileTitle()
        {
            return Path.GetFileName(this.path);
        }
    }
}
