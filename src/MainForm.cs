/*
 * Main window of a texture viewer, acting as a view that forwards every menu, toolbar and list
 * action to MainController and exposes public methods for updating its own state. A texture file's
 * entries are loaded between TextureListBeginUpdate and TextureListEndUpdate, with TextureListAdd
 * called for each one, and the owner-drawn list shows each entry's thumbnail, name and size.
 * Selecting an entry passes its TextureDisplayInfo to the controller. The form owns the image set
 * through SetDisplayImage, keeping it in _selectedImage. It shows that image, or a copy resized by
 * the controller's ZoomFactor, centred in a scrolling panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using GTAStoriesTex.Chk;
using GTAStoriesTex.Properties;

namespace GTAStoriesTex
{
	public class MainForm : Form
	{
		/// <summary>
		/// Receives every user command, and is read for ZoomFactor whenever the displayed image is
		/// laid out again.
		/// </summary>
		private readonly MainController _controller;
		/// <summary>
		/// The unscaled image being shown, owned by this form and disposed when SetDisplayImage
		/// replaces it; null while nothing is selected.
		/// </summary>
		private Image _selectedImage;

		/// <summary>
		/// Thumbnail slot size in pixels; together with the padding it sets every list row to 36
		/// pixels high.
		/// </summary>
		private const int TextureListIconSize = 32;
		private const int TextureListIconPadding = 2;

		private IContainer components;
		private ToolStripContainer _tsContainer;
		private MenuStrip _tsMenu;
		private ToolStrip _tsTool;
		private ToolStripButton _toolOpen;
		private ToolStripButton _toolSave;
		private ToolStripSeparator _toolSep1;
		private ToolStripButton _toolImport;
		private ToolStripButton _toolExport;
		private ToolStripMenuItem _file;
		private ToolStripMenuItem _fileOpen;
		private ToolStripMenuItem _fileSave;
		private ToolStripSeparator _fileSep;
		private ToolStripMenuItem _fileExit;
		private ToolStripMenuItem _texture;
		private ToolStripMenuItem _textureImport;
		private ToolStripMenuItem _textureExport;
		private ToolStripSeparator _textureSep;
		private ToolStripMenuItem _textureExportAll;
		private ToolStripMenuItem _view;
		private ToolStripMenuItem _viewZoomIn;
		private ToolStripMenuItem _viewZoomOut;
		private ToolStripMenuItem _viewResetZoom;
		private ToolStripSeparator _viewSep;
		private ToolStripMenuItem _viewDisplay;
		private ToolStripMenuItem _viewDisplayColor;
		private ToolStripMenuItem _viewDisplayAlpha;
		private ToolStripMenuItem _viewDisplayMixed;
		private ToolStripMenuItem _viewMipMap;
		private ToolStripMenuItem _help;
		private ToolStripMenuItem _helpSupport;
		private ToolStripSeparator _helpSep;
		private ToolStripMenuItem _helpAbout;
		private StatusStrip _tsStatus;
		private ToolStripStatusLabel _statusLabel;
		private Panel _mainPanel;
		private Panel _topPanel;
		private Label _filenameLabel;
		private PictureBox _platformImage;
		private ListBox _textureList;
		private Splitter _splitter;
		private Panel _imageContainerPanel;
		private ToolStrip _tsImage;
		private ToolStripButton _toolDisplayMixed;
		private ToolStripButton _toolDisplayColor;
		private ToolStripButton _toolDisplayAlpha;
		private ToolStripMenuItem _viewMipMap0;
		private ToolStripButton _toolZoomIn;
		private ToolStripButton _toolZoomOut;
		private ToolStripSeparator _toolSep2;
		private PictureBox _imagePictureBox;

		public MainForm(MainController controller)
		{
			InitializeComponent();

			_controller = controller;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer

		/// <summary>
		/// The toolbar buttons and menu items that share a command are wired to the same handler.
		/// _textureExportAll gets no handler here because its format sub-items are added at runtime
		/// by SetExportAllFormats.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(MainForm));
			_tsContainer = new ToolStripContainer();
			_tsStatus = new StatusStrip();
			_statusLabel = new ToolStripStatusLabel();
			_mainPanel = new Panel();
			_imageContainerPanel = new Panel();
			_imagePictureBox = new PictureBox();
			_splitter = new Splitter();
			_textureList = new ListBox();
			_topPanel = new Panel();
			_filenameLabel = new Label();
			_platformImage = new PictureBox();
			_tsMenu = new MenuStrip();
			_file = new ToolStripMenuItem();
			_fileOpen = new ToolStripMenuItem();
			_fileSave = new ToolStripMenuItem();
			_fileSep = new ToolStripSeparator();
			_fileExit = new ToolStripMenuItem();
			_texture = new ToolStripMenuItem();
			_textureImport = new ToolStripMenuItem();
			_textureExport = new ToolStripMenuItem();
			_textureSep = new ToolStripSeparator();
			_textureExportAll = new ToolStripMenuItem();
			_view = new ToolStripMenuItem();
			_viewZoomIn = new ToolStripMenuItem();
			_viewZoomOut = new ToolStripMenuItem();
			_viewResetZoom = new ToolStripMenuItem();
			_viewSep = new ToolStripSeparator();
			_viewDisplay = new ToolStripMenuItem();
			_viewDisplayMixed = new ToolStripMenuItem();
			_viewDisplayColor = new ToolStripMenuItem();
			_viewDisplayAlpha = new ToolStripMenuItem();
			_viewMipMap = new ToolStripMenuItem();
			_viewMipMap0 = new ToolStripMenuItem();
			_help = new ToolStripMenuItem();
			_helpSupport = new ToolStripMenuItem();
			_helpSep = new ToolStripSeparator();
			_helpAbout = new ToolStripMenuItem();
			_tsTool = new ToolStrip();
			_toolOpen = new ToolStripButton();
			_toolSave = new ToolStripButton();
			_toolSep1 = new ToolStripSeparator();
			_toolImport = new ToolStripButton();
			_toolExport = new ToolStripButton();
			_tsImage = new ToolStrip();
			_toolZoomIn = new ToolStripButton();
			_toolZoomOut = new ToolStripButton();
			_toolSep2 = new ToolStripSeparator();
			_toolDisplayMixed = new ToolStripButton();
			_toolDisplayColor = new ToolStripButton();
			_toolDisplayAlpha = new ToolStripButton();
			_tsContainer.BottomToolStripPanel.SuspendLayout();
			_tsContainer.ContentPanel.SuspendLayout();
			_tsContainer.TopToolStripPanel.SuspendLayout();
			_tsContainer.SuspendLayout();
			_tsStatus.SuspendLayout();
			_mainPanel.SuspendLayout();
			_imageContainerPanel.SuspendLayout();
			((ISupportInitialize)_imagePictureBox).BeginInit();
			_topPanel.SuspendLayout();
			((ISupportInitialize)_platformImage).BeginInit();
			_tsMenu.SuspendLayout();
			_tsTool.SuspendLayout();
			_tsImage.SuspendLayout();
			SuspendLayout();

			// _tsContainer
			_tsContainer.BottomToolStripPanel.Controls.Add(_tsStatus);
			_tsContainer.ContentPanel.BackColor = SystemColors.AppWorkspace;
			_tsContainer.ContentPanel.Controls.Add(_mainPanel);
			_tsContainer.ContentPanel.Size = new Size(710, 466);
			_tsContainer.Dock = DockStyle.Fill;
			_tsContainer.Location = new Point(0, 0);
			_tsContainer.Name = "_tsContainer";
			_tsContainer.Size = new Size(710, 558);
			_tsContainer.TabIndex = 0;
			_tsContainer.Text = "toolStripContainer1";
			_tsContainer.TopToolStripPanel.Controls.Add(_tsMenu);
			_tsContainer.TopToolStripPanel.Controls.Add(_tsTool);
			_tsContainer.TopToolStripPanel.Controls.Add(_tsImage);

			// _tsStatus
			_tsStatus.Dock = DockStyle.None;
			_tsStatus.Items.AddRange(new ToolStripItem[] { _statusLabel });
			_tsStatus.Location = new Point(0, 0);
			_tsStatus.Name = "_tsStatus";
			_tsStatus.Size = new Size(710, 22);
			_tsStatus.TabIndex = 0;

			// _statusLabel
			_statusLabel.Name = "_statusLabel";
			_statusLabel.Size = new Size(695, 17);
			_statusLabel.Spring = true;

			// _mainPanel
			_mainPanel.Controls.Add(_imageContainerPanel);
			_mainPanel.Controls.Add(_splitter);
			_mainPanel.Controls.Add(_textureList);
			_mainPanel.Controls.Add(_topPanel);
			_mainPanel.Dock = DockStyle.Fill;
			_mainPanel.Location = new Point(0, 0);
			_mainPanel.Name = "_mainPanel";
			_mainPanel.Size = new Size(710, 466);
			_mainPanel.TabIndex = 1;

			// _imageContainerPanel
			_imageContainerPanel.AutoScroll = true;
			_imageContainerPanel.BackColor = SystemColors.AppWorkspace;
			_imageContainerPanel.Controls.Add(_imagePictureBox);
			_imageContainerPanel.Dock = DockStyle.Fill;
			_imageContainerPanel.Location = new Point(187, 50);
			_imageContainerPanel.Name = "_imageContainerPanel";
			_imageContainerPanel.Size = new Size(523, 416);
			_imageContainerPanel.TabIndex = 4;
			_imageContainerPanel.Resize += ImageContainerPanel_Resize;

			// _imagePictureBox
			_imagePictureBox.BackgroundImage = Resources.TransparentBlock;
			_imagePictureBox.Location = new Point(218, 154);
			_imagePictureBox.Name = "_imagePictureBox";
			_imagePictureBox.Size = new Size(100, 50);
			_imagePictureBox.TabIndex = 1;
			_imagePictureBox.TabStop = false;

			// _splitter
			_splitter.Location = new Point(184, 50);
			_splitter.Name = "_splitter";
			_splitter.Size = new Size(3, 416);
			_splitter.TabIndex = 3;
			_splitter.TabStop = false;

			// _textureList
			_textureList.BorderStyle = BorderStyle.None;
			_textureList.Dock = DockStyle.Left;
			_textureList.DrawMode = DrawMode.OwnerDrawVariable;
			_textureList.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			_textureList.FormattingEnabled = true;
			_textureList.Location = new Point(0, 50);
			_textureList.Name = "_textureList";
			_textureList.Size = new Size(184, 416);
			_textureList.TabIndex = 2;
			_textureList.DrawItem += TextureList_DrawItem;
			_textureList.MeasureItem += TextureList_MeasureItem;
			_textureList.SelectedIndexChanged += TextureList_SelectedIndexChanged;

			// _topPanel
			_topPanel.BackColor = SystemColors.Info;
			_topPanel.Controls.Add(_filenameLabel);
			_topPanel.Controls.Add(_platformImage);
			_topPanel.Dock = DockStyle.Top;
			_topPanel.Location = new Point(0, 0);
			_topPanel.Name = "_topPanel";
			_topPanel.Padding = new Padding(9);
			_topPanel.Size = new Size(710, 50);
			_topPanel.TabIndex = 1;

			// _filenameLabel
			_filenameLabel.AutoSize = true;
			_filenameLabel.Dock = DockStyle.Left;
			_filenameLabel.Font = new Font("Tahoma", 18f, FontStyle.Bold, GraphicsUnit.Point, 0);
			_filenameLabel.Location = new Point(9, 9);
			_filenameLabel.Name = "_filenameLabel";
			_filenameLabel.Size = new Size(33, 29);
			_filenameLabel.TabIndex = 0;
			_filenameLabel.Text = "#";
			_filenameLabel.TextAlign = ContentAlignment.MiddleLeft;

			// _platformImage
			_platformImage.Dock = DockStyle.Right;
			_platformImage.Location = new Point(669, 9);
			_platformImage.Name = "_platformImage";
			_platformImage.Size = new Size(32, 32);
			_platformImage.SizeMode = PictureBoxSizeMode.StretchImage;
			_platformImage.TabIndex = 1;
			_platformImage.TabStop = false;

			// _tsMenu
			_tsMenu.Dock = DockStyle.None;
			_tsMenu.Items.AddRange(new ToolStripItem[] { _file, _texture, _view, _help });
			_tsMenu.Location = new Point(0, 0);
			_tsMenu.Name = "_tsMenu";
			_tsMenu.Size = new Size(710, 24);
			_tsMenu.TabIndex = 0;
			_tsMenu.Text = "menuStrip1";

			// _file
			_file.DropDownItems.AddRange(new ToolStripItem[] { _fileOpen, _fileSave, _fileSep, _fileExit });
			_file.Name = "_file";
			_file.Size = new Size(37, 20);
			_file.Text = "&File";

			// _fileOpen
			_fileOpen.Image = Resources.Open;
			_fileOpen.Name = "_fileOpen";
			_fileOpen.ShortcutKeys = Keys.Control | Keys.O;
			_fileOpen.Size = new Size(155, 22);
			_fileOpen.Text = "&Open...";
			_fileOpen.Click += Command_Open;

			// _fileSave
			_fileSave.Image = (Image)resources.GetObject("_fileSave.Image");
			_fileSave.Name = "_fileSave";
			_fileSave.ShortcutKeys = Keys.Control | Keys.S;
			_fileSave.Size = new Size(155, 22);
			_fileSave.Text = "&Save";
			_fileSave.Click += Command_Save;

			// _fileSep
			_fileSep.Name = "_fileSep";
			_fileSep.Size = new Size(152, 6);

			// _fileExit
			_fileExit.Name = "_fileExit";
			_fileExit.Size = new Size(155, 22);
			_fileExit.Text = "E&xit";
			_fileExit.Click += Command_Exit;

			// _texture
			_texture.DropDownItems.AddRange(new ToolStripItem[] { _textureImport, _textureExport, _textureSep, _textureExportAll });
			_texture.Name = "_texture";
			_texture.Size = new Size(58, 20);
			_texture.Text = "&Texture";

			// _textureImport
			_textureImport.Image = (Image)resources.GetObject("_textureImport.Image");
			_textureImport.Name = "_textureImport";
			_textureImport.ShortcutKeys = Keys.Control | Keys.I;
			_textureImport.Size = new Size(147, 22);
			_textureImport.Text = "&Import";
			_textureImport.Click += Command_Import;

			// _textureExport
			_textureExport.Image = (Image)resources.GetObject("_textureExport.Image");
			_textureExport.Name = "_textureExport";
			_textureExport.ShortcutKeys = Keys.Control | Keys.E;
			_textureExport.Size = new Size(147, 22);
			_textureExport.Text = "&Export";
			_textureExport.Click += Command_Export;

			// _textureSep
			_textureSep.Name = "_textureSep";
			_textureSep.Size = new Size(144, 6);

			// _textureExportAll
			_textureExportAll.Name = "_textureExportAll";
			_textureExportAll.Size = new Size(147, 22);
			_textureExportAll.Text = "Export &All";

			// _view
			_view.DropDownItems.AddRange(new ToolStripItem[] { _viewZoomIn, _viewZoomOut, _viewResetZoom, _viewSep, _viewDisplay, _viewMipMap });
			_view.Name = "_view";
			_view.Size = new Size(44, 20);
			_view.Text = "View";

			// _viewZoomIn
			_viewZoomIn.Image = (Image)resources.GetObject("_viewZoomIn.Image");
			_viewZoomIn.Name = "_viewZoomIn";
			_viewZoomIn.ShortcutKeys = Keys.Control | Keys.Z;
			_viewZoomIn.Size = new Size(202, 22);
			_viewZoomIn.Text = "Zoom &In";
			_viewZoomIn.Click += Command_ZoomIn;

			// _viewZoomOut
			_viewZoomOut.Image = (Image)resources.GetObject("_viewZoomOut.Image");
			_viewZoomOut.Name = "_viewZoomOut";
			_viewZoomOut.ShortcutKeys = Keys.Control | Keys.Shift | Keys.Z;
			_viewZoomOut.Size = new Size(202, 22);
			_viewZoomOut.Text = "Zoom &Out";
			_viewZoomOut.Click += Command_ZoomOut;

			// _viewResetZoom
			_viewResetZoom.Name = "_viewResetZoom";
			_viewResetZoom.Size = new Size(202, 22);
			_viewResetZoom.Text = "&Reset Zoom";
			_viewResetZoom.Click += Command_ResetZoom;

			// _viewSep
			_viewSep.Name = "_viewSep";
			_viewSep.Size = new Size(199, 6);

			// _viewDisplay
			_viewDisplay.DropDownItems.AddRange(new ToolStripItem[] { _viewDisplayMixed, _viewDisplayColor, _viewDisplayAlpha });
			_viewDisplay.Name = "_viewDisplay";
			_viewDisplay.Size = new Size(202, 22);
			_viewDisplay.Text = "&Display";

			// _viewDisplayMixed
			_viewDisplayMixed.Image = Resources.DisplayMixed;
			_viewDisplayMixed.Name = "_viewDisplayMixed";
			_viewDisplayMixed.Size = new Size(106, 22);
			_viewDisplayMixed.Text = "&Mixed";
			_viewDisplayMixed.Click += Command_DisplayMixed;

			// _viewDisplayColor
			_viewDisplayColor.Image = Resources.DisplayColor;
			_viewDisplayColor.Name = "_viewDisplayColor";
			_viewDisplayColor.Size = new Size(106, 22);
			_viewDisplayColor.Text = "&Color";
			_viewDisplayColor.Click += Command_DisplayColor;

			// _viewDisplayAlpha
			_viewDisplayAlpha.Image = Resources.DisplayAlpha;
			_viewDisplayAlpha.Name = "_viewDisplayAlpha";
			_viewDisplayAlpha.Size = new Size(106, 22);
			_viewDisplayAlpha.Text = "&Alpha";
			_viewDisplayAlpha.Click += Command_DisplayAlpha;

			// _viewMipMap
			_viewMipMap.DropDownItems.AddRange(new ToolStripItem[] { _viewMipMap0 });
			_viewMipMap.Name = "_viewMipMap";
			_viewMipMap.Size = new Size(202, 22);
			_viewMipMap.Text = "&Mip Map";
			_viewMipMap.Visible = false;

			// _viewMipMap0
			_viewMipMap0.Name = "_viewMipMap0";
			_viewMipMap0.Size = new Size(67, 22);

			// _help
			_help.DropDownItems.AddRange(new ToolStripItem[] { _helpSupport, _helpSep, _helpAbout });
			_help.Name = "_help";
			_help.Size = new Size(44, 20);
			_help.Text = "&Help";

			// _helpSupport
			_helpSupport.Enabled = false;
			_helpSupport.Name = "_helpSupport";
			_helpSupport.Size = new Size(152, 22);
			_helpSupport.Text = "&Support";
			_helpSupport.Click += Command_Support;

			// _helpSep
			_helpSep.Name = "_helpSep";
			_helpSep.Size = new Size(113, 6);

			// _helpAbout
			_helpAbout.Name = "_helpAbout";
			_helpAbout.Size = new Size(116, 22);
			_helpAbout.Text = "&About";
			_helpAbout.Click += Command_About;

			// _tsTool
			_tsTool.Dock = DockStyle.None;
			_tsTool.GripStyle = ToolStripGripStyle.Hidden;
			_tsTool.Items.AddRange(new ToolStripItem[] { _toolOpen, _toolSave, _toolSep1, _toolImport, _toolExport });
			_tsTool.Location = new Point(3, 24);
			_tsTool.Name = "_tsTool";
			_tsTool.Size = new Size(175, 46);
			_tsTool.TabIndex = 1;

			// _toolOpen
			_toolOpen.Image = Resources.Open;
			_toolOpen.ImageScaling = ToolStripItemImageScaling.None;
			_toolOpen.ImageTransparentColor = Color.Magenta;
			_toolOpen.Name = "_toolOpen";
			_toolOpen.Size = new Size(40, 43);
			_toolOpen.Text = "Open";
			_toolOpen.TextImageRelation = TextImageRelation.ImageAboveText;
			_toolOpen.Click += Command_Open;

			// _toolSave
			_toolSave.Image = (Image)resources.GetObject("_toolSave.Image");
			_toolSave.ImageScaling = ToolStripItemImageScaling.None;
			_toolSave.ImageTransparentColor = Color.Magenta;
			_toolSave.Name = "_toolSave";
			_toolSave.Size = new Size(35, 43);
			_toolSave.Text = "Save";
			_toolSave.TextImageRelation = TextImageRelation.ImageAboveText;
			_toolSave.Click += Command_Save;

			// _toolSep1
			_toolSep1.Name = "_toolSep1";
			_toolSep1.Size = new Size(6, 46);

			// _toolImport
			_toolImport.Image = (Image)resources.GetObject("_toolImport.Image");
			_toolImport.ImageScaling = ToolStripItemImageScaling.None;
			_toolImport.ImageTransparentColor = Color.Magenta;
			_toolImport.Name = "_toolImport";
			_toolImport.Size = new Size(47, 43);
			_toolImport.Text = "Import";
			_toolImport.TextImageRelation = TextImageRelation.ImageAboveText;
			_toolImport.Click += Command_Import;

			// _toolExport
			_toolExport.Image = (Image)resources.GetObject("_toolExport.Image");
			_toolExport.ImageScaling = ToolStripItemImageScaling.None;
			_toolExport.ImageTransparentColor = Color.Magenta;
			_toolExport.Name = "_toolExport";
			_toolExport.Size = new Size(44, 43);
			_toolExport.Text = "Export";
			_toolExport.TextImageRelation = TextImageRelation.ImageAboveText;
			_toolExport.Click += Command_Export;

			// _tsImage
			_tsImage.Dock = DockStyle.None;
			_tsImage.GripStyle = ToolStripGripStyle.Hidden;
			_tsImage.Items.AddRange(new ToolStripItem[] { _toolZoomIn, _toolZoomOut, _toolSep2, _toolDisplayMixed, _toolDisplayColor, _toolDisplayAlpha });
			_tsImage.Location = new Point(179, 24);
			_tsImage.Name = "_tsImage";
			_tsImage.Size = new Size(256, 46);
			_tsImage.TabIndex = 6;

			// _toolZoomIn
			_toolZoomIn.Image = (Image)resources.GetObject("_toolZoomIn.Image");
			_toolZoomIn.ImageScaling = ToolStripItemImageScaling.None;
			_toolZoomIn.ImageTransparentColor = Color.Magenta;
			_toolZoomIn.Name = "_toolZoomIn";
			_toolZoomIn.Size = new Size(56, 43);
			_toolZoomIn.Text = "Zoom In";
			_toolZoomIn.TextImageRelation = TextImageRelation.ImageAboveText;
			_toolZoomIn.Click += Command_ZoomIn;

			// _toolZoomOut
			_toolZoomOut.Image = (Image)resources.GetObject("_toolZoomOut.Image");
			_toolZoomOut.ImageScaling = ToolStripItemImageScaling.None;
			_toolZoomOut.ImageTransparentColor = Color.Magenta;
			_toolZoomOut.Name = "_toolZoomOut";
			_toolZoomOut.Size = new Size(66, 43);
			_toolZoomOut.Text = "Zoom Out";
			_toolZoomOut.TextImageRelation = TextImageRelation.ImageAboveText;
			_toolZoomOut.Click += Command_ZoomOut;

			// _toolSep2
			_toolSep2.Name = "_toolSep2";
			_toolSep2.Size = new Size(6, 46);

			// _toolDisplayMixed
			_toolDisplayMixed.Image = Resources.DisplayMixed;
			_toolDisplayMixed.ImageScaling = ToolStripItemImageScaling.None;
			_toolDisplayMixed.ImageTransparentColor = Color.Magenta;
			_toolDisplayMixed.Name = "_toolDisplayMixed";
			_toolDisplayMixed.Size = new Size(43, 43);
			_toolDisplayMixed.Text = "Mixed";
			_toolDisplayMixed.TextImageRelation = TextImageRelation.ImageAboveText;
			_toolDisplayMixed.Click += Command_DisplayMixed;

			// _toolDisplayColor
			_toolDisplayColor.Image = Resources.DisplayColor;
			_toolDisplayColor.ImageScaling = ToolStripItemImageScaling.None;
			_toolDisplayColor.ImageTransparentColor = Color.Magenta;
			_toolDisplayColor.Name = "_toolDisplayColor";
			_toolDisplayColor.Size = new Size(40, 43);
			_toolDisplayColor.Text = "Color";
			_toolDisplayColor.TextImageRelation = TextImageRelation.ImageAboveText;
			_toolDisplayColor.Click += Command_DisplayColor;

			// _toolDisplayAlpha
			_toolDisplayAlpha.Image = Resources.DisplayAlpha;
			_toolDisplayAlpha.ImageScaling = ToolStripItemImageScaling.None;
			_toolDisplayAlpha.ImageTransparentColor = Color.Magenta;
			_toolDisplayAlpha.Name = "_toolDisplayAlpha";
			_toolDisplayAlpha.Size = new Size(42, 43);
			_toolDisplayAlpha.Text = "Alpha";
			_toolDisplayAlpha.TextImageRelation = TextImageRelation.ImageAboveText;
			_toolDisplayAlpha.Click += Command_DisplayAlpha;

			// MainForm
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(710, 558);
			Controls.Add(_tsContainer);
			Name = "MainForm";
			Text = "GTA Stories Tex";
			_tsContainer.BottomToolStripPanel.ResumeLayout(false);
			_tsContainer.BottomToolStripPanel.PerformLayout();
			_tsContainer.ContentPanel.ResumeLayout(false);
			_tsContainer.TopToolStripPanel.ResumeLayout(false);
			_tsContainer.TopToolStripPanel.PerformLayout();
			_tsContainer.ResumeLayout(false);
			_tsContainer.PerformLayout();
			_tsStatus.ResumeLayout(false);
			_tsStatus.PerformLayout();
			_mainPanel.ResumeLayout(false);
			_imageContainerPanel.ResumeLayout(false);
			((ISupportInitialize)_imagePictureBox).EndInit();
			_topPanel.ResumeLayout(false);
			_topPanel.PerformLayout();
			((ISupportInitialize)_platformImage).EndInit();
			_tsMenu.ResumeLayout(false);
			_tsMenu.PerformLayout();
			_tsTool.ResumeLayout(false);
			_tsTool.PerformLayout();
			_tsImage.ResumeLayout(false);
			_tsImage.PerformLayout();
			ResumeLayout(false);
		}

		#endregion

		#region Setup

		private void TextureList_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			// Rows are fixed at 32 + 2 * 2 = 36 pixels and span the list's current width.
			e.ItemHeight = TextureListIconSize + (2 * TextureListIconPadding);
			e.ItemWidth = _textureList.Width;
		}

		private void TextureList_DrawItem(object sender, DrawItemEventArgs e)
		{
			// An index of -1 arrives when the list repaints with no item to draw, so there is
			// nothing to render.
			if (e.Index < 0)
			{
				return;
			}

			bool isSelected = (e.State & DrawItemState.Selected) != 0;

			// Every list item must be a TextureDisplayInfo, or this cast throws.
			var info = (TextureDisplayInfo)_textureList.Items[e.Index];
			string nameString = info.TextureName;
			string detailString
				= info.Width + "x" + info.Height + " (" + info.BitsPerPixel + " bpp)";

			// The bold font is created for each drawn row and disposed at the end of the method;
			// the list font is shared and is not disposed.
			Font itemFont = _textureList.Font, nameFont
				= new Font(itemFont, FontStyle.Bold);
			Brush itemTextBrush = (isSelected ? SystemBrushes.HighlightText
				: SystemBrushes.ControlText);

			// Draw the background
			Graphics graphics = e.Graphics;
			if (isSelected)
			{
				// The gradient brush is disposed right after use, whereas the SystemBrushes are
				// shared and must not be disposed.
				var highlight = new LinearGradientBrush(e.Bounds,
					SystemColors.Highlight, SystemColors.HotTrack,
					LinearGradientMode.Horizontal);
				graphics.FillRectangle(highlight, e.Bounds);
				highlight.Dispose();
			}
			else
			{
				Brush background = SystemBrushes.Window;
				graphics.FillRectangle(background, e.Bounds);
			}

			// Draw the texture thumbnail
			const int iconPadding = TextureListIconPadding;
			const int iconSize = TextureListIconSize;
			// Centres the thumbnail in its 32-pixel slot. For example, a 16-pixel-wide thumbnail
			// gives iconX = 2 + (32 - 16) / 2 = 10, and a thumbnail wider than 32 gives a negative
			// offset.
			int iconX = iconPadding + (iconSize - info.Thumbnail.Width) / 2;
			int iconY = iconPadding + (iconSize - info.Thumbnail.Height) / 2;
			graphics.DrawImage(info.Thumbnail,
				iconX, iconY + e.Bounds.Top,
				info.Thumbnail.Width, info.Thumbnail.Height);

			// Draw the text
			int textX = iconPadding + iconSize + iconPadding;
			SizeF nameSize = graphics.MeasureString(nameString, nameFont);
			SizeF detailSize = graphics.MeasureString(detailString, itemFont);
			// Centres the two text lines vertically. With a 36-pixel row, a 14-pixel name and a
			// 13-pixel detail line, textY = (36 - 31) / 2 = 2, so the name is drawn at Top + 4 and
			// the detail at Top + 18.
			int textY = (int)(e.Bounds.Height
				- (nameSize.Height + detailSize.Height + 2 * iconPadding)) / 2;
			graphics.DrawString(nameString, nameFont, itemTextBrush,
				textX, textY + e.Bounds.Top + iconPadding);
			graphics.DrawString(detailString, itemFont, itemTextBrush,
				textX, textY + nameSize.Height + e.Bounds.Top + iconPadding);
			nameFont.Dispose();
		}

		private void AddExportAllFormat(String formatName, int index)
		{
			var i = new ToolStripMenuItem();
			i.Text = formatName;
			// Command_ExportAll casts this Tag back to int, so it must stay an int.
			i.Tag = index; // Pass the index
			i.Click += Command_ExportAll;
			_textureExportAll.DropDownItems.Add(i);
		}

		#endregion

		#region Initialization

		/// <summary>
		/// _mainPanel is hidden, so the texture list and image are not shown. Cascading disables
		/// only the direct items of each menu and toolbar.
		/// </summary>
		public void SetNoFileLoaded()
		{
			SetCascadedEnable(_view.DropDownItems, false);
			SetCascadedEnable(_texture.DropDownItems, false);
			SetCascadedEnable(_tsImage.Items, false);

			// Toolbar and menu items
			_fileSave.Enabled = false;
			_toolSave.Enabled = false;
			_toolImport.Enabled = false;
			_toolExport.Enabled = false;

			// Hide a bunch of things
			_mainPanel.Visible = false;
			_fileSave.Visible = false;
			_toolSave.Visible = false;
			_toolImport.Visible = false;
			_textureImport.Visible = false;

			_imagePictureBox.Image = null;
			_imageContainerPanel.Visible = false;

			_selectedImage = null;
		}

		/// <summary>
		/// Menus are enabled as a group first, then save and import are turned off again
		/// individually, so only export stays usable. Any platform other than PSP shows the PS2
		/// icon.
		/// </summary>
		public void SetLoadedFile(TextureFile file)
		{
			SetCascadedEnable(_view.DropDownItems, true);
			SetCascadedEnable(_texture.DropDownItems, true);
			SetCascadedEnable(_tsImage.Items, true);

			// Toolbar and menu items
			_fileSave.Enabled = false;
			_toolSave.Enabled = false;
			_toolImport.Enabled = false;
			_textureImport.Enabled = false;
			_toolExport.Enabled = true;

			// The top stuff
			_filenameLabel.Text = file.GetFileTitle();
			_platformImage.Image = (file.Platform == Platform.PSP)
				? Resources.PSP : Resources.PS2;

			_mainPanel.Visible = true;
		}

		/// <summary>
		/// Changes only the items directly in the collection; nested drop-down items keep their own
		/// Enabled value.
		/// </summary>
		private static void SetCascadedEnable(ToolStripItemCollection collection, bool enabled)
		{
			foreach (ToolStripItem item in collection)
			{
				item.Enabled = enabled;
			}
		}

		/// <summary>
		/// Each format's menu item is tagged with its position in types. Every call appends items
		/// without removing earlier ones, so calling it twice duplicates the list.
		/// </summary>
		public void SetExportAllFormats(string[] types)
		{
			int i = 0;
			foreach (var type in types)
			{
				AddExportAllFormat(type, i);
				++i;
			}
		}

		/// <summary>
		/// Clearing runs inside BeginUpdate so the list does not repaint while it is refilled;
		/// TextureListEndUpdate must follow.
		/// </summary>
		public void TextureListBeginUpdate()
		{
			_textureList.BeginUpdate();
			_textureList.Items.Clear();
		}

		public void TextureListEndUpdate()
		{
			_textureList.EndUpdate();
		}

		public void TextureListAdd(TextureDisplayInfo info)
		{
			_textureList.Items.Add(info);

			// Select the first item
			if (_textureList.Items.Count == 1)
			{
				// Setting the first index raises SelectedIndexChanged, which hands that entry to
				// the controller as soon as it is added.
				_textureList.SelectedIndex = 0;
			}
		}

		#endregion

		#region Image

		/// <summary>
		/// The new image becomes current before layout so that the picture box is moved to it
		/// before the previous image is disposed.
		/// </summary>
		public void SetDisplayImage(Image image)
		{
			Image previous = _selectedImage;
			_selectedImage = image;
			RepositionDisplayImage();
			if (previous != null)
			{
				previous.Dispose();
			}
		}

		public void UpdateForZoom()
		{
			RepositionDisplayImage();
		}

		private void RepositionDisplayImage()
		{
			// Does nothing when no image is selected. A 64x32 image at a ZoomFactor of 2.0 becomes
			// a 128x64 target.
			Image image = _selectedImage;
			if (image != null)
			{
				RepositionDisplayImage(
					(int)(image.Width * _controller.ZoomFactor),
					(int)(image.Height * _controller.ZoomFactor));
			}
		}

		private void RepositionDisplayImage(int targetWidth, int targetHeight)
		{
			// Store the current scroll position (in relative percent)
			float horizontalScrollPercent = 0.0f, verticalScrollPercent = 0.0f;
			// The scroll position is saved as a fraction so the same relative view survives a size
			// change. The Maximum > 0 check prevents division by zero when there is no scroll
			// range.
			if (_imageContainerPanel.HorizontalScroll.Maximum > 0)
			{
				horizontalScrollPercent
					= (float)_imageContainerPanel.HorizontalScroll.Value
					/ _imageContainerPanel.HorizontalScroll.Maximum;
			}
			if (_imageContainerPanel.VerticalScroll.Maximum > 0)
			{
				verticalScrollPercent
					= (float)_imageContainerPanel.VerticalScroll.Value
					/ _imageContainerPanel.VerticalScroll.Maximum;
			}

			// Reset the scrollbars by setting AutoScroll to false and back

			_imageContainerPanel.AutoScroll = false;

			// Calculate and update the positions

			if (targetWidth <= _imageContainerPanel.ClientRectangle.Width)
			{
				// A target narrower than the panel is centred; for example, 128 in 523 gives Left
				// = 197. A wider target is pinned at 0 so scrolling can reach all of it.
				_imagePictureBox.Left
					= (_imageContainerPanel.ClientRectangle.Width - targetWidth) / 2;
			}
			else
			{
				_imagePictureBox.Left = 0;
			}
			if (targetHeight <= _imageContainerPanel.ClientRectangle.Height)
			{
				_imagePictureBox.Top
					= (_imageContainerPanel.ClientRectangle.Height - targetHeight) / 2;
			}
			else
			{
				_imagePictureBox.Top = 0;
			}

			_imagePictureBox.Width = targetWidth;
			_imagePictureBox.Height = targetHeight;

			// Restore the scrolling

			_imageContainerPanel.AutoScroll = true;
			// The saved fractions are applied to the new scroll Maximum, so a view scrolled
			// halfway stays halfway after zooming.
			_imageContainerPanel.AutoScrollPosition = new Point(
				(int)(_imageContainerPanel.HorizontalScroll.Maximum
					* horizontalScrollPercent),
				(int)(_imageContainerPanel.VerticalScroll.Maximum
					* verticalScrollPercent));

			// Update the image itself

			Image image = _selectedImage;
			// A resized Bitmap copy is made only when the target differs from the source size; at
			// a zoom of 1.0 the picture box shows _selectedImage itself.
			if (image.Width != targetWidth || image.Height != targetHeight)
			{
				image = new Bitmap(image, targetWidth, targetHeight);
			}
			Image previous = _imagePictureBox.Image;
			_imagePictureBox.Image = image;
			// The image shown before is disposed, unless it is still the selected one.
			if (previous != null && previous != image && previous != _selectedImage)
			{
				previous.Dispose();
			}

			// The panel is made visible once an image has been laid out; SetNoFileLoaded hides it
			// again.
			_imageContainerPanel.Visible = true;
		}

		/// <summary>
		/// The toolbar buttons and menu items are cleared and set together so they always match. An
		/// unknown mode throws after everything has already been unchecked.
		/// </summary>
		public void SetDisplayMode(TextureDisplayMode mode)
		{
			_toolDisplayMixed.Checked = false;
			_toolDisplayColor.Checked = false;
			_toolDisplayAlpha.Checked = false;

			_viewDisplayMixed.Checked = false;
			_viewDisplayColor.Checked = false;
			_viewDisplayAlpha.Checked = false;

			switch (mode)
			{
				case TextureDisplayMode.Mixed:
					_toolDisplayMixed.Checked = true;
					_viewDisplayMixed.Checked = true;
					break;
				case TextureDisplayMode.Color:
					_toolDisplayColor.Checked = true;
					_viewDisplayColor.Checked = true;
					break;
				case TextureDisplayMode.Alpha:
					_toolDisplayAlpha.Checked = true;
					_viewDisplayAlpha.Checked = true;
					break;
				default: throw new ArgumentOutOfRangeException("mode");
			}
		}

		#endregion

		#region Status

		public void UpdateStatus()
		{
			UpdateStatus("");
		}

		public void UpdateStatus(string status)
		{
			_statusLabel.Text = status;
			// Invalidate makes the label repaint with the new text.
			_statusLabel.Invalidate();
		}

		#endregion

		#region Events

		private void TextureList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// SelectedIndex is -1 when the selection is cleared, for example by Items.Clear in
			// TextureListBeginUpdate.
			if (_textureList.SelectedIndex < 0)
			{
				return;
			}

			// The as cast yields null for an item that is not a TextureDisplayInfo.
			_controller.SelectImage(_textureList.Items[_textureList.SelectedIndex]
				as TextureDisplayInfo);
		}

		// Needed for by automatic resizing of the texture
		private void ImageContainerPanel_Resize(object sender, EventArgs e)
		{
			RepositionDisplayImage();
		}

		private void Command_Open(object sender, EventArgs e)
		{
			_controller.OpenFile();
		}

		private void Command_Save(object sender, EventArgs e)
		{
		}

		private void Command_Import(object sender, EventArgs e)
		{
			_controller.Import();
		}

		private void Command_Export(object sender, EventArgs e)
		{
			_controller.Export();
		}

		private void Command_ZoomIn(object sender, EventArgs e)
		{
			_controller.ZoomIn();
		}

		private void Command_ZoomOut(object sender, EventArgs e)
		{
			_controller.ZoomOut();
		}

		private void Command_Exit(object sender, EventArgs e)
		{
			_controller.Exit();
		}

		private void Command_ExportAll(object sender, EventArgs e)
		{
			// The Tag holds the format index set by AddExportAllFormat, which is the format's
			// position in the array given to SetExportAllFormats.
			_controller.ExportAll((int)(((ToolStripDropDownItem)sender).Tag));
		}

		private void Command_ResetZoom(object sender, EventArgs e)
		{
			_controller.ResetZoom();
		}

		private void Command_DisplayMixed(object sender, EventArgs e)
		{
			_controller.SetDisplayMode(TextureDisplayMode.Mixed);
		}

		private void Command_DisplayColor(object sender, EventArgs e)
		{
			_controller.SetDisplayMode(TextureDisplayMode.Color);
		}

		private void Command_DisplayAlpha(object sender, EventArgs e)
		{
			_controller.SetDisplayMode(TextureDisplayMode.Alpha);
		}

		private void Command_Support(object sender, EventArgs e)
		{
			_controller.HelpSupport();
		}

		private void Command_About(object sender, EventArgs e)
		{
			_controller.HelpAbout();
		}

		#endregion
	}
}
