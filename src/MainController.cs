using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GTAStoriesTex.Chk;

namespace GTAStoriesTex
{
	public class MainController
	{
		/// <summary>
		/// Thumbnails are scaled to fit a square of this many pixels, so a 64 x 16 texture becomes
		/// 32 x 8.
		/// </summary>
		private const int ThumbnailSize = 32;

		// ExportAll(i) and the export dialog's filter index both count in this order.
		private static readonly string[] ExportFormatNames = { "PNG", "BMP" };
		/// <summary>
		/// Must keep the same length and order as ExportFormatNames, because both arrays are
		/// indexed by the same format number.
		/// </summary>
		private static readonly ImageFormat[] ExportFormats = { ImageFormat.Png, ImageFormat.Bmp };

		private readonly MainForm _form;
		private TextureFile _file;
		private string _filePath;
		private TextureDisplayInfo _selected;
		private TextureDisplayMode _displayMode = TextureDisplayMode.Mixed;

		public MainController()
		{
			ZoomFactor = 1;
			_form = new MainForm(this);
			_form.SetNoFileLoaded();
			_form.SetExportAllFormats(ExportFormatNames);
			_form.SetDisplayMode(_displayMode);
		}

		public MainForm Form
		{
			get { return _form; }
		}

		public float ZoomFactor { get; private set; }

		#region File

		public void OpenFile()
		{
			using (var dialog = new OpenFileDialog())
			{
				dialog.Filter = "Texture archives (*.chk)|*.chk|All files (*.*)|*.*";
				if (dialog.ShowDialog(_form) != DialogResult.OK)
				{
					return;
				}
				try
				{
					OpenFile(dialog.FileName);
				}
				catch (Exception e)
				{
					// A read error is shown as a message instead of ending the program, and the
					// window keeps the file it had.
					MessageBox.Show(_form, e.Message, _form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Reads the archive before the form is touched, so a file that fails to read throws and
		/// leaves the window as it was.
		/// </summary>
		public void OpenFile(string path)
		{
			var file = new TextureFile(path);
			_file = file;
			_filePath = path;
			_selected = null;

			_form.SetNoFileLoaded();
			_form.SetLoadedFile(file);
			_form.TextureListBeginUpdate();
			foreach (TextureEntity entity in file.Textures)
			{
				_form.TextureListAdd(new TextureDisplayInfo(entity,
					CreateThumbnail(CreateImage(entity.TextureData, TextureDisplayMode.Mixed))));
			}
			_form.TextureListEndUpdate();
			_form.UpdateStatus(file.Textures.Count + " textures loaded.");
		}

		public void Exit()
		{
			_form.Close();
		}

		#endregion

		#region Texture

		public void SelectImage(TextureDisplayInfo info)
		{
			_selected = info;
			_form.SetDisplayImage(CreateImage(info.Entity.TextureData, _displayMode));
		}

		public void Import()
		{
		}

		public void Export()
		{
			if (_selected == null)
			{
				return;
			}
			using (var dialog = new SaveFileDialog())
			{
				dialog.FileName = _selected.TextureName;
				// For the two names this gives "PNG image (*.png)|*.png|BMP image (*.bmp)|*.bmp".
				dialog.Filter = string.Join("|", Array.ConvertAll(ExportFormatNames,
					name => name + " image (*." + name.ToLowerInvariant() + ")|*." + name.ToLowerInvariant()));
				if (dialog.ShowDialog(_form) == DialogResult.OK)
				{
					// FilterIndex counts from 1, while the format arrays count from 0.
					Export(dialog.FilterIndex - 1, dialog.FileName);
				}
			}
		}

		public void Export(int format, string path)
		{
			// This overload needs a selected texture, because it does not check _selected as
			// Export() does. It always exports Mixed, whatever the view mode.
			CreateImage(_selected.Entity.TextureData, TextureDisplayMode.Mixed).Save(path, ExportFormats[format]);
		}

		public void ExportAll(int format)
		{
			using (var dialog = new FolderBrowserDialog())
			{
				// Starts in the archive's folder, so a file must have been opened first, since
				// _filePath is null until then.
				dialog.SelectedPath = Path.GetDirectoryName(Path.GetFullPath(_filePath));
				if (dialog.ShowDialog(_form) == DialogResult.OK)
				{
					ExportAll(format, dialog.SelectedPath);
				}
			}
		}

		public void ExportAll(int format, string folder)
		{
			string extension = "." + ExportFormatNames[format].ToLowerInvariant();
			foreach (TextureEntity entity in _file.Textures)
			{
				CreateImage(entity.TextureData, TextureDisplayMode.Mixed)
					.Save(Path.Combine(folder, entity.TextureName + extension), ExportFormats[format]);
			}
			_form.UpdateStatus(_file.Textures.Count + " textures exported.");
		}

		#endregion

		#region View

		public void ZoomIn()
		{
			// Doubling from 1 reaches the cap of 8 after three steps, and further steps stay at 8.
			ZoomFactor = Math.Min(ZoomFactor * 2, 8);
			_form.UpdateForZoom();
		}

		public void ZoomOut()
		{
			// Halving stops at 0.25, two steps below 1.
			ZoomFactor = Math.Max(ZoomFactor / 2, 0.25f);
			_form.UpdateForZoom();
		}

		public void ResetZoom()
		{
			ZoomFactor = 1;
			_form.UpdateForZoom();
		}

		public void SetDisplayMode(TextureDisplayMode mode)
		{
			_form.SetDisplayMode(mode);
			_displayMode = mode;
			// Without a selection the new mode only applies to the next texture selected.
			if (_selected != null)
			{
				SelectImage(_selected);
			}
		}

		#endregion

		#region Help

		public void HelpAbout()
		{
			MessageBox.Show(_form, _form.Text + " " + GetType().Assembly.GetName().Version,
				"About", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public void HelpSupport()
		{
		}

		#endregion

		#region Images

		/// <summary>
		/// Makes an image of the base level: 4 and 8 bpp through the palette, 32 bpp as R, G, B, A
		/// bytes. Mixed keeps the alpha, Color makes every pixel opaque, and Alpha shows the alpha
		/// as an opaque grey.
		/// </summary>
		public static Bitmap CreateImage(TextureData data, TextureDisplayMode mode)
		{
			TextureInfo info = data.TextureInfo;
			byte[] pixels = data.GetData(0);
			byte[] palette = data.GetPalette();
			// Holds one ARGB value per pixel of the base level; mip levels above 0 are never read
			// here.
			var argb = new int[info.Width * info.Height];
			for (int i = 0; i < argb.Length; i++)
			{
				// Palette entries and 32 bpp pixels are both 4 bytes of R, G, B, A, so one lookup
				// serves both.
				byte[] source = palette;
				int entry;
				if (info.BitsPerPixel == 32)
				{
					source = pixels;
					entry = i;
				}
				else if (info.BitsPerPixel == 8)
				{
					entry = pixels[i];
				}
				else
				{
					// The left pixel of a 4 bpp byte is in its high nibble.
					entry = (i % 2 == 0) ? (pixels[i / 2] >> 4) : (pixels[i / 2] & 15);
				}
				int r = source[entry * 4], g = source[entry * 4 + 1], b = source[entry * 4 + 2];
				int a = source[entry * 4 + 3];
				if (mode == TextureDisplayMode.Alpha)
				{
					// Grey is taken from alpha before alpha is forced to 255; in the other order
					// Alpha mode would show every pixel white.
					r = g = b = a;
				}
				if (mode != TextureDisplayMode.Mixed)
				{
					a = 255;
				}
				// For alpha above 127 the int is negative, but its bits are still the ARGB word
				// that Format32bppArgb stores.
				argb[i] = (a << 24) | (r << 16) | (g << 8) | b;
			}

			var bitmap = new Bitmap(info.Width, info.Height, PixelFormat.Format32bppArgb);
			BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, info.Width, info.Height),
				ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			for (int y = 0; y < info.Height; y++)
			{
				// Rows are copied one at a time because Stride may be larger than Width * 4.
				Marshal.Copy(argb, y * info.Width, bits.Scan0 + y * bits.Stride, info.Width);
			}
			bitmap.UnlockBits(bits);
			return bitmap;
		}

		/// <summary>
		/// Scales the image down, never up, to fit the list's 32 x 32 icon cell, keeping its aspect.
		/// </summary>
		private static Image CreateThumbnail(Image image)
		{
			// Math.Min(1, ...) stops small images being scaled up; 64 x 16 gives a scale of 0.5.
			float scale = Math.Min(1, Math.Min((float)ThumbnailSize / image.Width, (float)ThumbnailSize / image.Height));
			// Math.Max(1, ...) keeps a thin image at least one pixel wide, so 512 x 1 becomes 32 x
			// 1 instead of 32 x 0.
			return new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
		}

		#endregion
	}
}
