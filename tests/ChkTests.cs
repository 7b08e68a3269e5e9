using System;
using System.Drawing;
using System.IO;
using GTAStoriesTex.Chk;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GTAStoriesTex.Tests
{
	public class ChkTests
	{
		/// <summary>
		/// Compares every pixel of the image in the mode with the palette entry that index gives.
		/// </summary>
		internal static void AssertImage(Bitmap image, TextureDisplayMode mode, bool psp, Func<int, int, int> index)
		{
			for (int y = 0; y < image.Height; y++)
			{
				for (int x = 0; x < image.Width; x++)
				{
					Color c = Archives.Entry(index(x, y), psp);
					// Alpha mode expects an opaque grey taken from alpha, and Color mode expects
					// alpha forced to 255.
					Color expected = mode == TextureDisplayMode.Alpha ? Color.FromArgb(c.A, c.A, c.A)
						: Color.FromArgb(mode == TextureDisplayMode.Color ? 255 : c.A, c);
					Assert.Equal(expected.ToArgb(), image.GetPixel(x, y).ToArgb());
				}
			}
		}

		/// <summary>
		/// Each platform is read back with two different type bytes in the header.
		/// </summary>
		[Theory]
		[InlineData(true, 0x01)]
		[InlineData(true, 0xCC)]
		[InlineData(false, 0x86)]
		[InlineData(false, 0xCC)]
		public void ReadsTexturesAndDecodesThemInEveryMode(bool psp, byte type)
		{
			var file = new TextureFile(Archives.Write(psp, type));

			Assert.Equal(psp ? Platform.PSP : Platform.PS2, file.Platform);
			// Only the file name is expected, without its folder.
			Assert.Equal("test.chk", file.GetFileTitle());
			Assert.Equal(2, file.Textures.Count);
			TextureEntity four = file.Textures[0], eight = file.Textures[1];
			// Sizes follow from the log2 values written, so 2^4 x 2^3 gives 16 x 8.
			Assert.Equal(new object[] { "four", 16, 8, 4, 1 }, new object[] { four.TextureName,
				four.TextureInfo.Width, four.TextureInfo.Height, four.TextureInfo.BitsPerPixel, four.TextureInfo.MipMaps });
			Assert.Equal(new object[] { "eight", 64, 16, 8, 2 }, new object[] { eight.TextureName,
				eight.TextureInfo.Width, eight.TextureInfo.Height, eight.TextureInfo.BitsPerPixel, eight.TextureInfo.MipMaps });
			foreach (TextureDisplayMode mode in Enum.GetValues(typeof(TextureDisplayMode)))
			{
				AssertImage(MainController.CreateImage(four.TextureData, mode), mode, psp, Archives.FourIndex);
				AssertImage(MainController.CreateImage(eight.TextureData, mode), mode, psp, Archives.EightIndex);
			}
		}

		[Fact]
		public void WrongIdentAndCutShortFilesFail()
		{
			string path = Archives.Write(true, 0x01);
			byte[] bytes = File.ReadAllBytes(path);
			// A short file that does not start with the archive ident.
			File.WriteAllBytes(path, new byte[] { 0x78, 0x65, 0x78, 0 });
			Assert.Contains("not a texture archive", Assert.Throws<InvalidDataException>(() => new TextureFile(path)).Message);

			// Cuts into the second mip level of "eight"; its palette is 1024 bytes.
			Array.Resize(ref bytes, bytes.Length - 1100);
			File.WriteAllBytes(path, bytes);
			Assert.Equal("PSP texture data is truncated.", Assert.Throws<EndOfStreamException>(() => new TextureFile(path)).Message);
		}
	}
}
