using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace GTAStoriesTex.Tests
{
	public class MainControllerTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so each test gets a fresh controller and
		/// archive.
		/// </summary>
		private readonly MainController _controller = new MainController();
		private readonly string _path = Archives.Write(true, 0x01);

		public MainControllerTests()
		{
			// The form must be shown, or a control's Visible stays false whatever the controller
			// does.
			_controller.Form.Show();
		}

		private T Find<T>(string name) where T : Control
		{
			// Searches child controls at every depth by Name, and throws if none matches.
			return (T)_controller.Form.Controls.Find(name, true)[0];
		}

		private Bitmap Shown
		{
			get { return (Bitmap)Find<PictureBox>("_imagePictureBox").Image; }
		}

		[Fact]
		public void OpenFillsTheListAndShowsTheFirstTexture()
		{
			Assert.False(Find<Panel>("_mainPanel").Visible);

			_controller.OpenFile(_path);

			Assert.True(Find<Panel>("_mainPanel").Visible);
			Assert.Equal("test.chk", Find<Label>("_filenameLabel").Text);
			var list = Find<ListBox>("_textureList");
			Assert.Equal(new[] { "four", "eight" }, new[] { list.Items[0].ToString(), list.Items[1].ToString() });
			Assert.Equal(0, list.SelectedIndex);
			ChkTests.AssertImage(Shown, TextureDisplayMode.Mixed, true, Archives.FourIndex);
			// 16 x 8 is kept, 64 x 16 is scaled down to fit 32 x 32.
			Assert.Equal(new Size(16, 8), ((TextureDisplayInfo)list.Items[0]).Thumbnail.Size);
			Assert.Equal(new Size(32, 8), ((TextureDisplayInfo)list.Items[1]).Thumbnail.Size);
		}

		[Fact]
		public void OpenBadFileLeavesTheWindowAsItWas()
		{
			_controller.OpenFile(_path);
			// Overwrites the loaded archive so that the second open fails.
			File.WriteAllText(_path, "not an archive");

			Assert.Throws<InvalidDataException>(() => _controller.OpenFile(_path));

			Assert.Equal(2, Find<ListBox>("_textureList").Items.Count);
			Assert.True(Find<Panel>("_mainPanel").Visible);
		}

		[Fact]
		public void ZoomStaysBetweenAQuarterAndEight()
		{
			_controller.OpenFile(_path);

			for (int i = 0; i < 4; i++)
			{
				_controller.ZoomIn();
			}
			Assert.Equal(8, _controller.ZoomFactor);
			// The 16 x 8 texture shown at zoom 8.
			Assert.Equal(new Size(128, 64), Shown.Size);
			Bitmap scaled = Shown;
			// Six halvings from 8 would reach 0.125, but the floor holds the zoom at 0.25.
			for (int i = 0; i < 6; i++)
			{
				_controller.ZoomOut();
			}
			Assert.Equal(0.25f, _controller.ZoomFactor);
			// The replaced scaled copy is disposed.
			Assert.Throws<ArgumentException>(() => scaled.Width);
			_controller.ResetZoom();
			Assert.Equal(1, _controller.ZoomFactor);
			Assert.Equal(new Size(16, 8), Shown.Size);
		}

		[Fact]
		public void DisplayModeRedrawsTheSelectedTexture()
		{
			_controller.OpenFile(_path);

			_controller.SetDisplayMode(TextureDisplayMode.Alpha);

			ChkTests.AssertImage(Shown, TextureDisplayMode.Alpha, true, Archives.FourIndex);
		}

		[Fact]
		public void ExportAndExportAllWriteTheTextures()
		{
			_controller.OpenFile(_path);
			// Export acts on the selected texture, so "eight" is selected first.
			Find<ListBox>("_textureList").SelectedIndex = 1;
			string folder = Path.GetDirectoryName(_path), png = Path.Combine(folder, "one.png");

			_controller.Export(0, png);
			_controller.ExportAll(1, folder);

			ChkTests.AssertImage(new Bitmap(png), TextureDisplayMode.Mixed, true, Archives.EightIndex);
			using (var bmp = new Bitmap(Path.Combine(folder, "eight.bmp")))
			{
				// Alpha is masked off so that only the colour channels are compared.
				Assert.Equal(Archives.Entry(Archives.EightIndex(5, 9), true).ToArgb() & 0xFFFFFF, bmp.GetPixel(5, 9).ToArgb() & 0xFFFFFF);
			}
			// A BMP file starts with the byte 'B'.
			Assert.Equal((byte)'B', File.ReadAllBytes(Path.Combine(folder, "four.bmp"))[0]);
		}

		[Fact]
		public void ExitClosesTheWindow()
		{
			_controller.Exit();

			// Closing a form shown without ShowDialog disposes it.
			Assert.True(_controller.Form.IsDisposed);
		}
	}
}
