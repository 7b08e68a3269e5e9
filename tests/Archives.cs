using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace GTAStoriesTex.Tests
{
	/// <summary>
	/// Writes small .chk archives as the format page lays them out, each holding "four" (16 x 8,
	/// 4 bpp) and "eight" (64 x 16, 8 bpp, 2 mip levels).
	/// </summary>
	internal static class Archives
	{
		/// <summary>
		/// Both patterns change with x and y, so a misplaced pixel or row reads a different palette
		/// entry.
		/// </summary>
		public static int FourIndex(int x, int y) => (x * 3 + y * 5) & 15;

		public static int EightIndex(int x, int y) => (x * 5 + y * 37) & 255;

		/// <summary>The colour of palette entry e as this program should show it.</summary>
		public static Color Entry(int e, bool psp) => Color.FromArgb(psp ? e : 255, e, 255 - e, e ^ 0x55);

		public static string Write(bool psp, byte type)
		{
			// Each tuple holds name, log2 width, log2 height, bpp, mip levels and raster bytes;
			// log2 values 4 and 3 give 16 x 8.
			var textures = new[]
			{
				Tuple.Create("four", 4, 3, 4, 1, Raster(psp, 4, 3, 4, 1, FourIndex)),
				Tuple.Create("eight", 6, 4, 8, 2, Raster(psp, 6, 4, 8, 2, EightIndex)),
			};
			int headerSize = psp ? 16 : 8, n = textures.Length;
			// Texture headers follow the 0x30-byte file header and one 0x54-byte entry per
			// texture, so two textures put them at 0xD8.
			int headers = 0x30 + 0x54 * n, raster = headers + headerSize * n, end = raster;
			foreach (var t in textures)
			{
				end += t.Item6.Length;
			}
			// Points at the next/prev pair 8 bytes into entry i; 0x28 is the head pair in the file
			// header, where the end entries link back.
			Func<int, int> link = i => 0x30 + 0x54 * i + 8;

			var stream = new MemoryStream();
			var bw = new BinaryWriter(stream);
			bw.Write(0x00746578);
			bw.Write(0);
			bw.Write(end);
			bw.Write(end);
			bw.Write(end);
			bw.Write(0);
			bw.Write(end);
			bw.Write(0);
			bw.Write((byte)6);
			bw.Write(type);
			bw.Write(new byte[6]);
			bw.Write(link(0));
			bw.Write(link(n - 1));
			for (int i = 0; i < n; i++)
			{
				bw.Write(headers + headerSize * i);
				bw.Write(0x20);
				bw.Write(i + 1 < n ? link(i + 1) : 0x28);
				bw.Write(i > 0 ? link(i - 1) : 0x28);
				var name = new byte[32];
				// Text after the NUL checks that a name ends at its first zero byte.
				Encoding.ASCII.GetBytes(textures[i].Item1 + "\0junk").CopyTo(name, 0);
				bw.Write(name);
				bw.Write(new byte[32]);
				bw.Write(1);
			}
			foreach (var t in textures)
			{
				if (psp)
				{
					bw.Write(0);
					bw.Write(raster);
					// Bytes per row: 16 pixels at 4 bpp give 8.
					bw.Write((short)((1 << t.Item2) * t.Item4 / 8));
					bw.Write(new[] { (byte)t.Item2, (byte)t.Item3, (byte)t.Item4, (byte)t.Item5 });
					bw.Write((short)0x4504);
				}
				else
				{
					bw.Write(raster);
					// Packs log2 width, log2 height, bpp and mip count at bits 0, 6, 12 and 20.
					bw.Write(t.Item2 | t.Item3 << 6 | t.Item4 << 12 | t.Item5 << 20);
				}
				raster += t.Item6.Length;
			}
			foreach (var t in textures)
			{
				bw.Write(t.Item6);
			}

			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			path = Path.Combine(path, "test.chk");
			File.WriteAllBytes(path, stream.ToArray());
			return path;
		}

		/// <summary>
		/// Every mip level, swizzled on PSP, then the palette; 4 bpp puts the left pixel in the low
		/// nibble, and a PS2 8 bpp palette has entries 8-15 and 16-23 of every 32 swapped.
		/// </summary>
		private static byte[] Raster(bool psp, int log2Width, int log2Height, int bpp, int mipMaps, Func<int, int, int> index)
		{
			var bytes = new List<byte>();
			for (int level = 0; level < mipMaps; level++)
			{
				int height = (1 << log2Height) >> level, rowBytes = ((1 << log2Width) >> level) * bpp / 8;
				// PSP pads rows to 16 bytes and heights to 8 rows, the size of one swizzle tile;
				// the 8-byte rows of "four" pad to 16.
				int paddedRow = psp ? (rowBytes + 15) & ~15 : rowBytes, rows = psp ? (height + 7) & ~7 : height;
				var data = new byte[paddedRow * rows];
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < rowBytes; x++)
					{
						// PSP stores tiles of 16 bytes by 8 rows, 128 bytes each, in row-major
						// tile order.
						int at = psp ? ((y / 8) * (paddedRow / 16) + x / 16) * 128 + (y % 8) * 16 + x % 16 : y * rowBytes + x;
						data[at] = (byte)(bpp == 8 ? index(x, y) : index(2 * x, y) | index(2 * x + 1, y) << 4);
					}
				}
				bytes.AddRange(data);
			}
			for (int stored = 0; stored < (bpp == 8 ? 256 : 16); stored++)
			{
				// For example, stored slot 8 holds entry 16 and stored slot 16 holds entry 8.
				int e = (!psp && bpp == 8 && (stored & 31) >= 8 && (stored & 31) < 24) ? stored ^ 24 : stored;
				bytes.AddRange(new[] { (byte)e, (byte)(255 - e), (byte)(e ^ 0x55), (byte)e });
			}
			return bytes.ToArray();
		}
	}
}
