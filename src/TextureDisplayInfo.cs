/*
 * Holds a fixed snapshot of one texture's name, width, height, bit depth and thumbnail for
 * display. It can optionally keep the TextureEntity the snapshot came from. ToString returns the
 * name, so any text rendering of the object shows just that name.
 */
namespace GTAStoriesTex
{
    using GTAStoriesTex.Chk;
    using System.Drawing;

    public class TextureDisplayInfo
    {
        private readonly int _bitsPerPixel;
        private readonly TextureEntity _entity;
        private readonly int _height;
        private readonly string _textureName;
        private readonly Image _thumbnail;
        private readonly int _width;

        /// <summary>
        /// Builds a snapshot from plain values and leaves Entity null.
        /// </summary>
        public TextureDisplayInfo(string textureName, int width, int height, int bpp, Image thumbnail)
        {
            this._textureName = textureName;
            this._width = width;
            this._height = height;
            this._bitsPerPixel = bpp;
            this._thumbnail = thumbnail;
            this._entity = null;
        }

        /// <summary>
        /// Copies the values out of the entity once, so later changes to its TextureInfo do not
        /// update Width, Height or BitsPerPixel here. A null entity or TextureInfo throws.
        /// </summary>
        public TextureDisplayInfo(TextureEntity entity, Image thumbnail)
        {
            this._textureName = entity.TextureName;
            this._width = entity.TextureInfo.Width;
            this._height = entity.TextureInfo.Height;
            this._bitsPerPixel = entity.TextureInfo.BitsPerPixel;
            this._thumbnail = thumbnail;
            this._entity = entity;
        }

        public int BitsPerPixel
        {
            get
            {
                return this._bitsPerPixel;
            }
        }

        /// <summary>
        /// Null when the object was built by the plain-value constructor, so callers must check
        /// before using it.
        /// </summary>
        public TextureEntity Entity
        {
            get
            {
                return this._entity;
            }
        }

        public int Height
        {
            get
            {
                return this._height;
            }
        }

        public string TextureName
        {
            get
            {
                return this._textureName;
            }
        }

        public Image Thumbnail
        {
            get
            {
                return this._thumbnail;
            }
        }

        public int Width
        {
            get
            {
                return this._width;
            }
        }

        public override string ToString()
        {
            return this._textureName;
        }
    }
}
