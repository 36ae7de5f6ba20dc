/*
 * Runs the main window of a tool that picks a random set of music files, or whole album folders,
 * from the checked source folders and copies it to a target folder. Shuffle passes the options to
 * a FileCollector, a Randomiser and a Lister, in that order, and stores the chosen list in
 * _Selection and the Lister in _Lister for Copy to reuse. The Blacklist tab keeps a tree of
 * excluded files and folders. Only its top-level entries are written through Settings when the
 * form closes, and each entry is rescanned into the tree on load. ButtonCheck and VerifyFileTypes
 * recompute which controls are enabled after each relevant change. All phases share one status bar
 * progress panel.
 */
using System;
using System.Resources;
using System.Collections;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace QuariRix
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label			label1;
		private System.Windows.Forms.Label			label2;
		private System.Windows.Forms.GroupBox		groupBox1;
		private System.Windows.Forms.Label			label3;
		private System.Windows.Forms.Button			cmdAddSource;
		private System.Windows.Forms.Button			cmdRemoveSource;
		/// <summary>
		/// Keeps up to 10 recent target folders, newest first. Its Text, not its selected item, is
		/// the target that Shuffle, the drive-space lookup and Copy read.
		/// </summary>
		private System.Windows.Forms.ComboBox		cmbTarget;
		private System.Windows.Forms.CheckBox		chkAlbum;
		private System.Windows.Forms.CheckBox		chkSize;
		private System.Windows.Forms.CheckBox		chkTime;
		private System.Windows.Forms.NumericUpDown	numSize;
		private System.Windows.Forms.NumericUpDown	numTime;
		private System.Windows.Forms.Button			cmdBrowseTarget;
		private System.Windows.Forms.Button			cmdShuffle;
		private System.Windows.Forms.Button			cmdCopy;
		private System.Windows.Forms.TreeView		treePreview;
		private System.Windows.Forms.PictureBox		pictureBox1;
		private System.Windows.Forms.StatusBar		statusQuariRix;
		private System.Windows.Forms.ImageList		imagesTree;
		private System.Windows.Forms.Label			label4;
		/// <summary>
		/// Only checked entries take part in a shuffle, and Remove deletes the checked entries
		/// rather than the selected one.
		/// </summary>
		private System.Windows.Forms.CheckedListBox lstSource;
		/// <summary>
		/// Comma-separated extensions. The same text goes to FileCollector, Randomiser, the
		/// blacklist Lister and the file dialog filter.
		/// </summary>
		private System.Windows.Forms.TextBox		txtFileTypes;
		private System.Windows.Forms.StatusBarPanel statusText;
		/// <summary>
		/// Owner-drawn panel with a range of 0 to 100. Shuffle fills it in stages: 10 to 70 for the
		/// randomiser, then 70 to 100 for the lister.
		/// </summary>
		private ProgressPanel	statusProgress;
		private System.Windows.Forms.Label			label5;
		private System.Windows.Forms.TabControl		tabMain;
		private System.Windows.Forms.TabPage		tabPageMain;
		private System.Windows.Forms.TabPage		tabPageBlacklist;
		private System.Windows.Forms.Button			cmdAddTracks;
		private System.Windows.Forms.Button			cmdAddFolders;
		private System.Windows.Forms.Button			cmdRemove;
		/// <summary>
		/// Top-level nodes are the entries that get saved. The ImageIndex of a node, compared with
		/// tIcon values, tells files, folders and missing entries apart.
		/// </summary>
		private System.Windows.Forms.TreeView		treeBlacklist;
		private System.Windows.Forms.TabPage		tabPageAbout;
		private AboutList							aboutPanel;
		private System.Windows.Forms.CheckBox		chkBlacklistTarget;
		private System.Windows.Forms.CheckBox chkScanTags;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Manage progress monitor
		/// </summary>
		private	News				_News;

		/// <summary>
		/// File list picked by the last shuffle, kept so that Copy transfers exactly what the
		/// preview shows.
		/// </summary>
		private	ArrayList			_Selection;
		/// <summary>
		/// Lister from the last shuffle, handed to Copier. It is set in the same call that can
		/// enable cmdCopy, so it is never null while Copy is enabled.
		/// </summary>
		private	Lister				_Lister;

		/// <summary>
		/// Win32 call that fills three byte counts by reference for the drive root passed in.
		/// DriveSpace uses only the total free bytes.
		/// </summary>
		[DllImport("Kernel32")]
		public static extern bool GetDiskFreeSpaceEx(string lpszPath, ref long lpFreeBytesAvailable,
			ref long lpTotalNumberOfBytes, ref long lpTotalNumberOfFreeBytes);

		/// <summary>
		/// Disposes the designer container, and the components it owns, only on an explicit
		/// dispose. The finalizer path reaches only the base class.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.cmdAddSource = new System.Windows.Forms.Button();
			this.cmdRemoveSource = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.cmbTarget = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.chkAlbum = new System.Windows.Forms.CheckBox();
			this.chkSize = new System.Windows.Forms.CheckBox();
			this.chkTime = new System.Windows.Forms.CheckBox();
			this.numSize = new System.Windows.Forms.NumericUpDown();
			this.numTime = new System.Windows.Forms.NumericUpDown();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkScanTags = new System.Windows.Forms.CheckBox();
			this.cmdBrowseTarget = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.cmdShuffle = new System.Windows.Forms.Button();
			this.cmdCopy = new System.Windows.Forms.Button();
			this.treePreview = new System.Windows.Forms.TreeView();
			this.imagesTree = new System.Windows.Forms.ImageList(this.components);
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.statusQuariRix = new System.Windows.Forms.StatusBar();
			this.statusText = new System.Windows.Forms.StatusBarPanel();
			this.statusProgress = new ProgressPanel();
			this.label4 = new System.Windows.Forms.Label();
			this.txtFileTypes = new System.Windows.Forms.TextBox();
			this.lstSource = new System.Windows.Forms.CheckedListBox();
			this.label5 = new System.Windows.Forms.Label();
			this.tabMain = new System.Windows.Forms.TabControl();
			this.tabPageMain = new System.Windows.Forms.TabPage();
			this.tabPageBlacklist = new System.Windows.Forms.TabPage();
			this.chkBlacklistTarget = new System.Windows.Forms.CheckBox();
			this.cmdRemove = new System.Windows.Forms.Button();
			this.cmdAddFolders = new System.Windows.Forms.Button();
			this.cmdAddTracks = new System.Windows.Forms.Button();
			this.treeBlacklist = new System.Windows.Forms.TreeView();
			this.tabPageAbout = new System.Windows.Forms.TabPage();
			this.aboutPanel = new AboutList();
			((System.ComponentModel.ISupportInitialize)(this.numSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numTime)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.statusText)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusProgress)).BeginInit();
			this.tabMain.SuspendLayout();
			this.tabPageMain.SuspendLayout();
			this.tabPageBlacklist.SuspendLayout();
			this.tabPageAbout.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmdAddSource
			// 
			this.cmdAddSource.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdAddSource.Location = new System.Drawing.Point(528, 32);
			this.cmdAddSource.Name = "cmdAddSource";
			this.cmdAddSource.TabIndex = 2;
			this.cmdAddSource.Text = "&Add...";
			this.cmdAddSource.Click += new System.EventHandler(this.cmdAddSource_Click);
			// 
			// cmdRemoveSource
			// 
			this.cmdRemoveSource.Enabled = false;
			this.cmdRemoveSource.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdRemoveSource.Location = new System.Drawing.Point(528, 64);
			this.cmdRemoveSource.Name = "cmdRemoveSource";
			this.cmdRemoveSource.TabIndex = 3;
			this.cmdRemoveSource.Text = "&Remove";
			this.cmdRemoveSource.Click += new System.EventHandler(this.cmdRemoveSource_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "S&ource:";
			// 
			// cmbTarget
			// 
			this.cmbTarget.AllowDrop = true;
			this.cmbTarget.Location = new System.Drawing.Point(16, 168);
			this.cmbTarget.Name = "cmbTarget";
			this.cmbTarget.Size = new System.Drawing.Size(504, 21);
			this.cmbTarget.TabIndex = 5;
			this.cmbTarget.DragDrop += new System.Windows.Forms.DragEventHandler(this.cmbTarget_DragDrop);
			this.cmbTarget.SelectedIndexChanged += new System.EventHandler(this.cmbTarget_SelectedIndexChanged);
			this.cmbTarget.DragEnter += new System.Windows.Forms.DragEventHandler(this.cmbTarget_DragEnter);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 152);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "&Target:";
			// 
			// chkAlbum
			// 
			this.chkAlbum.Checked = true;
			this.chkAlbum.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAlbum.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkAlbum.Location = new System.Drawing.Point(16, 24);
			this.chkAlbum.Name = "chkAlbum";
			this.chkAlbum.Size = new System.Drawing.Size(184, 24);
			this.chkAlbum.TabIndex = 0;
			this.chkAlbum.Text = "Copy Only Album &Folders";
			// 
			// chkSize
			// 
			this.chkSize.Checked = true;
			this.chkSize.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSize.Location = new System.Drawing.Point(16, 56);
			this.chkSize.Name = "chkSize";
			this.chkSize.Size = new System.Drawing.Size(128, 24);
			this.chkSize.TabIndex = 1;
			this.chkSize.Text = "Size &Limit (MB)";
			this.chkSize.CheckedChanged += new System.EventHandler(this.chkSize_CheckedChanged);
			// 
			// chkTime
			// 
			this.chkTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkTime.Location = new System.Drawing.Point(16, 88);
			this.chkTime.Name = "chkTime";
			this.chkTime.Size = new System.Drawing.Size(144, 24);
			this.chkTime.TabIndex = 3;
			this.chkTime.Text = "&Play Time Limit (min)";
			this.chkTime.CheckedChanged += new System.EventHandler(this.chkTime_CheckedChanged);
			// 
			// numSize
			// 
			this.numSize.Location = new System.Drawing.Point(152, 56);
			this.numSize.Maximum = new decimal(new int[] {
															 1000000,
															 0,
															 0,
															 0});
			this.numSize.Name = "numSize";
			this.numSize.Size = new System.Drawing.Size(48, 20);
			this.numSize.TabIndex = 2;
			this.numSize.Value = new decimal(new int[] {
														   50,
														   0,
														   0,
														   0});
			// 
			// numTime
			// 
			this.numTime.Enabled = false;
			this.numTime.Location = new System.Drawing.Point(152, 88);
			this.numTime.Maximum = new decimal(new int[] {
															 1000,
															 0,
															 0,
															 0});
			this.numTime.Name = "numTime";
			this.numTime.Size = new System.Drawing.Size(48, 20);
			this.numTime.TabIndex = 4;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																																						 this.chkScanTags,
																																						 this.numSize,
																																						 this.chkAlbum,
																																						 this.numTime,
																																						 this.chkSize,
																																						 this.chkTime});
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(376, 424);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(224, 152);
			this.groupBox1.TabIndex = 13;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Options";
			// 
			// chkScanTags
			// 
			this.chkScanTags.Checked = true;
			this.chkScanTags.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkScanTags.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkScanTags.Location = new System.Drawing.Point(16, 120);
			this.chkScanTags.Name = "chkScanTags";
			this.chkScanTags.Size = new System.Drawing.Size(184, 24);
			this.chkScanTags.TabIndex = 5;
			this.chkScanTags.Text = "Scan Tag &Information";
			this.chkScanTags.CheckedChanged += new System.EventHandler(this.chkScanTags_CheckedChanged);
			// 
			// cmdBrowseTarget
			// 
			this.cmdBrowseTarget.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdBrowseTarget.Location = new System.Drawing.Point(528, 168);
			this.cmdBrowseTarget.Name = "cmdBrowseTarget";
			this.cmdBrowseTarget.TabIndex = 6;
			this.cmdBrowseTarget.Text = "&Browse...";
			this.cmdBrowseTarget.Click += new System.EventHandler(this.cmdBrowseTarget_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 248);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 16);
			this.label3.TabIndex = 9;
			this.label3.Text = "Pre&view";
			// 
			// cmdShuffle
			// 
			this.cmdShuffle.Enabled = false;
			this.cmdShuffle.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdShuffle.ImageAlign = ContentAlignment.MiddleRight;
			this.cmdShuffle.Location = new System.Drawing.Point(528, 272);
			this.cmdShuffle.Name = "cmdShuffle";
			this.cmdShuffle.TabIndex = 11;
			this.cmdShuffle.Text = "&Shuffle";
			this.cmdShuffle.Click += new System.EventHandler(this.cmdShuffle_Click);
			// 
			// cmdCopy
			// 
			this.cmdCopy.Enabled = false;
			this.cmdCopy.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdCopy.Location = new System.Drawing.Point(528, 304);
			this.cmdCopy.Name = "cmdCopy";
			this.cmdCopy.TabIndex = 12;
			this.cmdCopy.Text = "&Copy";
			this.cmdCopy.Click += new System.EventHandler(this.cmdCopy_Click);
			// 
			// treePreview
			// 
			this.treePreview.ImageList = this.imagesTree;
			this.treePreview.Location = new System.Drawing.Point(16, 264);
			this.treePreview.Name = "treePreview";
			this.treePreview.Size = new System.Drawing.Size(336, 312);
			this.treePreview.TabIndex = 10;
			// 
			// imagesTree
			// 
			this.imagesTree.ImageSize = new System.Drawing.Size(16, 16);
			this.imagesTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagesTree.ImageStream")));
			this.imagesTree.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(376, 248);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(224, 168);
			this.pictureBox1.TabIndex = 12;
			this.pictureBox1.TabStop = false;
			// 
			// statusQuariRix
			// 
			this.statusQuariRix.Location = new System.Drawing.Point(0, 631);
			this.statusQuariRix.Name = "statusQuariRix";
			this.statusQuariRix.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																   this.statusText,
																   this.statusProgress});
			this.statusQuariRix.ShowPanels = true;
			this.statusQuariRix.Size = new System.Drawing.Size(626, 22);
			this.statusQuariRix.SizingGrip = false;
			this.statusQuariRix.TabIndex = 14;
			// 
			// statusText
			// 
			this.statusText.Width = 250;
			// 
			// statusProgress
			// 
			this.statusProgress.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusProgress.Maximum = 100;
			this.statusProgress.Minimum = 0;
			this.statusProgress.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			this.statusProgress.Value = 0;
			this.statusProgress.Visible = true;
			this.statusProgress.Width = 376;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 200);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(72, 16);
			this.label4.TabIndex = 7;
			this.label4.Text = "File T&ypes:";
			// 
			// txtFileTypes
			// 
			this.txtFileTypes.Location = new System.Drawing.Point(16, 216);
			this.txtFileTypes.Name = "txtFileTypes";
			this.txtFileTypes.Size = new System.Drawing.Size(504, 20);
			this.txtFileTypes.TabIndex = 8;
			this.txtFileTypes.Text = "mp3,ogg,wma";
			this.txtFileTypes.TextChanged += new System.EventHandler(this.txtFileTypes_TextChanged);
			// 
			// lstSource
			// 
			this.lstSource.AllowDrop = true;
			this.lstSource.CheckOnClick = true;
			this.lstSource.Location = new System.Drawing.Point(16, 32);
			this.lstSource.Name = "lstSource";
			this.lstSource.Size = new System.Drawing.Size(496, 109);
			this.lstSource.TabIndex = 1;
			this.lstSource.DragDrop += new System.Windows.Forms.DragEventHandler(this.lstSource_DragDrop);
			this.lstSource.SelectedIndexChanged += new System.EventHandler(this.lstSource_SelectedIndexChanged);
			this.lstSource.DragEnter += new System.Windows.Forms.DragEventHandler(this.lstSource_DragEnter);
			this.lstSource.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstSource_ItemCheck);
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.label5.Location = new System.Drawing.Point(112, 200);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(408, 16);
			this.label5.TabIndex = 15;
			this.label5.Text = "seperate multiple file types by commas";
			// 
			// tabMain
			// 
			this.tabMain.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this.tabMain.Controls.AddRange(new System.Windows.Forms.Control[] {
																																						 this.tabPageMain,
																																						 this.tabPageBlacklist,
																																						 this.tabPageAbout});
			this.tabMain.Location = new System.Drawing.Point(0, 8);
			this.tabMain.Name = "tabMain";
			this.tabMain.SelectedIndex = 0;
			this.tabMain.Size = new System.Drawing.Size(616, 616);
			this.tabMain.TabIndex = 17;
			// 
			// tabPageMain
			// 
			this.tabPageMain.Controls.AddRange(new System.Windows.Forms.Control[] {
																																							 this.cmdRemoveSource,
																																							 this.label4,
																																							 this.label5,
																																							 this.cmdAddSource,
																																							 this.lstSource,
																																							 this.txtFileTypes,
																																							 this.groupBox1,
																																							 this.cmdCopy,
																																							 this.cmdShuffle,
																																							 this.label3,
																																							 this.cmdBrowseTarget,
																																							 this.treePreview,
																																							 this.label2,
																																							 this.cmbTarget,
																																							 this.label1,
																																							 this.pictureBox1});
			this.tabPageMain.Location = new System.Drawing.Point(4, 25);
			this.tabPageMain.Name = "tabPageMain";
			this.tabPageMain.Size = new System.Drawing.Size(608, 587);
			this.tabPageMain.TabIndex = 0;
			this.tabPageMain.Text = "Main Page";
			// 
			// tabPageBlacklist
			// 
			this.tabPageBlacklist.Controls.AddRange(new System.Windows.Forms.Control[] {
																																									 this.chkBlacklistTarget,
																																									 this.cmdRemove,
																																									 this.cmdAddFolders,
																																									 this.cmdAddTracks,
																																									 this.treeBlacklist});
			this.tabPageBlacklist.Location = new System.Drawing.Point(4, 25);
			this.tabPageBlacklist.Name = "tabPageBlacklist";
			this.tabPageBlacklist.Size = new System.Drawing.Size(608, 587);
			this.tabPageBlacklist.TabIndex = 1;
			this.tabPageBlacklist.Text = "Blacklist";
			// 
			// chkBlacklistTarget
			// 
			this.chkBlacklistTarget.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkBlacklistTarget.Location = new System.Drawing.Point(16, 552);
			this.chkBlacklistTarget.Name = "chkBlacklistTarget";
			this.chkBlacklistTarget.Size = new System.Drawing.Size(480, 24);
			this.chkBlacklistTarget.TabIndex = 4;
			this.chkBlacklistTarget.Text = "&Blacklist albums or songs that are already on the target";
			// 
			// cmdRemove
			// 
			this.cmdRemove.Enabled = false;
			this.cmdRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdRemove.Location = new System.Drawing.Point(504, 72);
			this.cmdRemove.Name = "cmdRemove";
			this.cmdRemove.Size = new System.Drawing.Size(88, 23);
			this.cmdRemove.TabIndex = 3;
			this.cmdRemove.Text = "&Remove";
			this.cmdRemove.Click += new System.EventHandler(this.cmdRemove_Click);
			// 
			// cmdAddFolders
			// 
			this.cmdAddFolders.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdAddFolders.Location = new System.Drawing.Point(504, 40);
			this.cmdAddFolders.Name = "cmdAddFolders";
			this.cmdAddFolders.Size = new System.Drawing.Size(88, 23);
			this.cmdAddFolders.TabIndex = 2;
			this.cmdAddFolders.Text = "Add &Folders...";
			this.cmdAddFolders.Click += new System.EventHandler(this.cmdAddFolders_Click);
			// 
			// cmdAddTracks
			// 
			this.cmdAddTracks.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdAddTracks.Location = new System.Drawing.Point(504, 8);
			this.cmdAddTracks.Name = "cmdAddTracks";
			this.cmdAddTracks.Size = new System.Drawing.Size(88, 23);
			this.cmdAddTracks.TabIndex = 1;
			this.cmdAddTracks.Text = "Add &Tracks...";
			this.cmdAddTracks.Click += new System.EventHandler(this.cmdAddTracks_Click);
			// 
			// treeBlacklist
			// 
			this.treeBlacklist.AllowDrop = true;
			this.treeBlacklist.HideSelection = false;
			this.treeBlacklist.ImageList = this.imagesTree;
			this.treeBlacklist.Location = new System.Drawing.Point(16, 8);
			this.treeBlacklist.Name = "treeBlacklist";
			this.treeBlacklist.Scrollable = false;
			this.treeBlacklist.Size = new System.Drawing.Size(480, 528);
			this.treeBlacklist.TabIndex = 0;
			this.treeBlacklist.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeBlacklist_AfterSelect);
			this.treeBlacklist.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeBlacklist_DragEnter);
			this.treeBlacklist.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeBlacklist_DragDrop);
			// 
			// tabPageAbout
			// 
			this.tabPageAbout.Controls.AddRange(new System.Windows.Forms.Control[] {
																																							this.aboutPanel});
			this.tabPageAbout.Location = new System.Drawing.Point(4, 25);
			this.tabPageAbout.Name = "tabPageAbout";
			this.tabPageAbout.Size = new System.Drawing.Size(608, 587);
			this.tabPageAbout.TabIndex = 2;
			this.tabPageAbout.Text = "Help";
			// 
			// aboutPanel
			// 
			this.aboutPanel.Location = new System.Drawing.Point(0, -8);
			this.aboutPanel.Name = "aboutPanel";
			this.aboutPanel.Size = new System.Drawing.Size(600, 600);
			this.aboutPanel.TabIndex = 0;
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(626, 653);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.tabMain,
																																	this.statusQuariRix});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.Text = "LJ Mix";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.numSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numTime)).EndInit();
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.statusText)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusProgress)).EndInit();
			this.tabMain.ResumeLayout(false);
			this.tabPageMain.ResumeLayout(false);
			this.tabPageBlacklist.ResumeLayout(false);
			this.tabPageAbout.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop on this STA thread until the form closes, as the dialogs and
			// drag and drop need.
			Application.Run(new Form1());
		}

		public Form1()
		{
			// Builds the controls first, because every later step reads or wires them.
			InitializeComponent();

			// Settings must be initialised before Load, Closing and the dialogs call into it.
			Settings.Init();

			// Sets the initial enabled state of the play-time option from the default file types
			// and the scan-tags box.
			VerifyFileTypes();

			// This way it's possible to have a working progress bar
			statusQuariRix.DrawItem += new StatusBarDrawItemEventHandler( statusProgress.ParentDrawItemHandler );
			// Set again after InitializeComponent, so the 0 to 100 range the progress handlers
			// assume holds whatever the designer set.
			statusProgress.Minimum = 0;
			statusProgress.Maximum = 100;

			// News writes messages into the status bar it is given here.
			_News = new News(statusQuariRix);

			// Fills the Help tab once. The topic texts never change at run time.
			SetupHelp();
		}

		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Saves the blacklist before the window state, both through Settings.
			SaveBlacklist();
			Settings.SaveForm(this, "MainForm");
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			// Restores the saved form state before the blacklist loads and ButtonCheck runs, so
			// the button states reflect the restored sources and target.
			Settings.LoadForm(this, "MainForm");
			LoadBlacklist();
			ButtonCheck();

			// Candidate images are tried in this order, relative to the current directory. The
			// first file that exists replaces the designer image and the rest are not checked.
			string[]	files = new string[] {"Player.gif", "Player.png", "Player.bmp", "Player.jpg"};
			foreach (string file in files)
			{
				if (File.Exists(file))
				{
					pictureBox1.Image = new Bitmap(file);
					break;
				}
			}
		}

		private void cmdAddSource_Click(object sender, System.EventArgs e)
		{
			// The dialog starts in the folder saved under "SourceFolder", and a confirmed choice
			// is saved back for next time.
			FolderBrowserDialog	dialog = new FolderBrowserDialog();
			dialog.Description = "Select a folder that contains music files";
			Settings.LoadDialog(dialog, "SourceFolder");
			if (DialogResult.OK == dialog.ShowDialog())
			{
				// The folder goes through AddSources, so a duplicate or a folder that no longer
				// exists is silently ignored.
				AddSources(new string[]{dialog.SelectedPath});
				Settings.SaveDialog(dialog, "SourceFolder");
			 }
		}

		private void cmdRemoveSource_Click(object sender, System.EventArgs e)
		{
			// Stops unless the user answers Yes.
			if ( DialogResult.Yes != News.WarningQ ("This will remove all checked items from the list.\r\nDo you want to continue?") )
				return;

			// Walks backwards so each RemoveAt shifts only entries already visited. Going forwards
			// would skip the entry that follows each removal.
			int count = lstSource.Items.Count;
			for (int i=count-1; i>=0; i--)
			{
				if (lstSource.GetItemChecked(i))
					lstSource.Items.RemoveAt(i);
			}
			// Calls the handler directly with nulls just to rerun ButtonCheck after the list has
			// changed.
			lstSource_SelectedIndexChanged (null, null);
		}

		private void cmdBrowseTarget_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog	dialog = new FolderBrowserDialog();
			dialog.Description = "Select your player, or the folder where the randomised files are copied";
			Settings.LoadDialog(dialog, "TargetFolder");
			if (DialogResult.OK == dialog.ShowDialog())
			{
				// Paths are compared as lower-cased full names, so "E:\Music" and "e:\music\"
				// count as one entry and no duplicate is inserted.
				DirectoryInfo dir = new DirectoryInfo(dialog.SelectedPath);
				string path = dir.FullName.ToLower();
				bool bInsert = true;
				foreach(string oldPath in cmbTarget.Items)
				{
					dir = new DirectoryInfo(oldPath);
					if (dir.FullName.ToLower() == path)
					{
						bInsert = false;
						break;
					}
				}

				// A new path goes to the top. When the list already holds 10, the oldest (index 9)
				// is dropped first, so the count stays at most 10.
				if (bInsert)
				{
					// if there are already 10 items, remove one and insert the new one at the beginning
					if (10 == cmbTarget.Items.Count)
						cmbTarget.Items.RemoveAt(9);
					cmbTarget.Items.Insert(0, dialog.SelectedPath);
				}

				// The browsed path becomes the active target even when it was already in the list.
				cmbTarget.Text = dialog.SelectedPath;
				Settings.SaveDialog(dialog, "TargetFolder");
			}
		}

		private void cmdShuffle_Click(object sender, System.EventArgs e)
		{
			// Stops at the first checked source that is missing, so the error names a single
			// folder. If every folder exists, the string stays empty and the shuffle goes on.
			string missing = "";
			foreach (string pathName in lstSource.CheckedItems)
			{
				if (!Directory.Exists(pathName))
				{
					if ("" != missing)
						missing += "\r\n";
					missing += pathName;
					break;
				}
			}
			if ("" != missing)
			{
				News.Error(missing, "Not all checked source folders exist");
				return;
			}

			FillTree();
		}

		/// <summary>
		/// Runs a full shuffle synchronously on the UI thread, showing a wait cursor. It collects
		/// candidates from the checked sources minus the blacklist, randomises them within the
		/// limits, fills the preview, and stores the result for Copy.
		/// </summary>
		private void FillTree()
		{
			Cursor = Cursors.WaitCursor;
			_News.Bar("Generating track list...");

			// With the size box checked, the limit is the entered number of MB. Otherwise it is
			// the free space, in MB, of the drive named by the first two characters of the target,
			// such as "E:" from "E:\Music".
			int	sizeSelect = (int)numSize.Value;
			if (!chkSize.Checked)
				sizeSelect = DriveSpace(cmbTarget.Text.Substring(0,2));

			// A value of -1 passes "no time limit" to the randomiser.
			int	timeSelect = -1;
			if (chkTime.Checked)
				timeSelect = (int)numTime.Value;

			statusProgress.Value	 = 5;
			FileCollector collector = new FileCollector(txtFileTypes.Text);
			// The collector receives the flattened blacklist paths. When the option is set, it
			// also receives the contents of the target, so items already there are skipped.
			collector.Blacklist = GetBlacklist();
			if (chkBlacklistTarget.Checked)
				collector.GetFingerprints(cmbTarget.Text);
			for (int i=0; i<lstSource.Items.Count; i++)
			{
				if (lstSource.GetItemChecked(i))
				{
					string	pathName = (string)lstSource.Items[i];
					// Album mode collects album folders, and file mode collects single files. The
					// randomiser call below uses the same flag to pick the matching list.
					if (chkAlbum.Checked)
					{
						collector.CollectAlbums(pathName);
					}
					else
					{
						collector.CollectFiles(pathName);
					}
				}
			}

			statusProgress.Value	 = 5;
			Randomiser randomiser = new Randomiser(txtFileTypes.Text);
			// Randomiser progress maps to 10 to 70 on the bar, and lister progress to 70 to 100.
			randomiser.Progress += new Randomiser.ProgressHandler(randomiser_Progress);
			if (chkAlbum.Checked)
				randomiser.RandomiseAlbums(collector.Albums, sizeSelect, timeSelect, chkScanTags.Checked);
			else
				randomiser.RandomiseFiles(collector.Files, sizeSelect, timeSelect, chkScanTags.Checked);

			_Lister = new Lister("");
			_Lister.Progress += new Lister.ProgressHandler(lister_Progress);
			_Selection = randomiser.Files;
			// The preview tree shows the selection in copy order. Tag scanning decides whether
			// entries show tag data or file names.
			_Lister.FillTree(_Selection, treePreview, chkScanTags.Checked);
			_News.Bar(_Lister.SongCount + " songs have been selected.");
			statusProgress.Value	 = 0;
			// Copy is enabled only when the shuffle picked at least one file.
			cmdCopy.Enabled = randomiser.Files.Count>0;

			Cursor = Cursors.Default;
		}

		private void cmdCopy_Click(object sender, System.EventArgs e)
		{
			// Checks that the target exists at copy time, because it may have been typed, or
			// removed, after the shuffle.
			if (!Directory.Exists(cmbTarget.Text))
			{
				News.Error("The target folder does not exist.", "Can't copy files");
				return;
			}

			Cursor = Cursors.WaitCursor;
			Copier copier = new Copier(_Lister);
			copier.Progress += new Copier.ProgressHandler(copier_Progress);
			_News.Bar ("Copying files to target...");
			// Copies the stored selection, not a fresh shuffle, so the result matches the preview.
			// Copier progress drives the bar directly from 0 to 100.
			copier.Copy(_Selection, cmbTarget.Text);
			_News.Bar(copier.FileCount + " files copied.");
			statusProgress.Value	 = 0;
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// Returns the total free space of a drive in whole MB. For example, 5,368,709,120 free
		/// bytes / 1024 / 1024 gives 5120. The drive argument gets a backslash appended, so "E:"
		/// becomes "E:\".
		/// </summary>
		private int DriveSpace (string drive)
		{
			long lpFreeBytesAvailable = 0;
			long lpTotalNumberOfBytes = 0;
			long lpTotalNumberOfFreeBytes = 0;

			GetDiskFreeSpaceEx (drive + "\\",
				ref lpFreeBytesAvailable, 
				ref lpTotalNumberOfBytes, 
				ref lpTotalNumberOfFreeBytes);

			return (int) (lpTotalNumberOfFreeBytes / 1024 / 1024);
		}

		/// <summary>
		/// Called when file types are changed to see if they are appropriate for using tags
		/// </summary>
		private void VerifyFileTypes()
		{
			// Splits on commas and trims each entry, so "mp3, ogg" gives "mp3" and "ogg". An empty
			// text yields one empty entry, which counts as invalid.
			string[]	types = txtFileTypes.Text.Split (new char[]{','});
			bool bValid = true;
			foreach (string type in types)
			{
				// The continue inside the switch moves on to the next extension. Only mp3, wma and
				// ogg reach it.
				switch (type.ToLower().Trim())
				{
					case "mp3":
					case "wma":
					case "ogg":
						continue;
				}
				// One unsupported extension is enough: the time limit is unchecked and the loop
				// stops.
				bValid = false;
				chkTime.Checked = false;
				break;
			}
			// The time limit stays available only when every type supports tags and tag scanning
			// is on.
			this.chkTime.Enabled = bValid && chkScanTags.Checked;
		}

		/// <summary>
		/// Ensure that the buttons are enabled accordingly
		/// </summary>
		private void ButtonCheck()
		{
			// Shuffle needs at least one checked source and a non-empty target text. Remove needs
			// only a checked source.
			cmdRemoveSource.Enabled = lstSource.CheckedItems.Count > 0;
			cmdShuffle.Enabled = (lstSource.CheckedItems.Count>0 && ""!=cmbTarget.Text);
			numSize.Enabled = chkSize.Checked;
			numTime.Enabled = chkTime.Checked;
			// Also refreshes the play-time option, so one call brings every dependent control up
			// to date.
			VerifyFileTypes ();
		}

		/// <summary>
		/// Add one or more paths to the source list
		/// </summary>
		private void AddSources(string[] paths)
		{
			// Each valid path is inserted at the top and checked, so several dropped folders end
			// up in reverse drop order.
			bool bNew = false;
			foreach(string pathName in paths)
			{
				if (SourceValid(pathName))
				{
					bNew = true;
					lstSource.Items.Insert(0, pathName);
					lstSource.SetItemChecked(0, true);
				}
			}

			// ButtonCheck runs only when something was actually added.
			if (bNew)
			{
				lstSource_SelectedIndexChanged(null, null);
			}
		}

		/// <summary>
		/// Check if a path is valid for the source list
		/// </summary>
		private bool SourceValid(string path)
		{
			// A source is accepted only if it is not already listed (an exact string match) and
			// the directory exists right now.
			return !lstSource.Items.Contains(path)
				&&  Directory.Exists(path);
		}

		/// <summary>
		/// Check a list of drag and dropped paths for valid import
		/// </summary>
		private bool SourceDropValid(string[] paths)
		{
			// One acceptable path is enough for the drag-over cursor to show Link. AddSources
			// filters the rest on drop.
			foreach(string pathName in paths)
				if (SourceValid(pathName))
					return true;

			return false;
		}

		/// <summary>
		/// Add one or more paths to the target list
		/// </summary>
		private void AddTargets(string[] paths)
		{
			// If new elements are added with drag and drop, the first one gets selected
			string	dropItem = null;

			// Each new path goes to the top. The last dropped path that differs from the current
			// text becomes the active target.
			foreach(string pathName in paths)
			{

				if (!cmbTarget.Items.Contains(pathName))
					cmbTarget.Items.Insert(0, pathName);
				if (cmbTarget.Text != pathName)
					dropItem = pathName;
			}
			cmbTarget.Text = dropItem;
		}

		/// <summary>
		/// Check a list of drag and dropped paths for valid import as targets
		/// </summary>
		private bool TargetDropValid(string[] paths)
		{
			// Accepts a drop if some existing directory either is not yet listed or is not the
			// current target, so dropping only the current target shows no drop cursor.
			foreach(string pathName in paths)
				if (TargetValid(pathName))
					if (!cmbTarget.Items.Contains(pathName) || cmbTarget.Text!=pathName)
						return true;

			return false;
		}

		/// <summary>
		/// Check if a dropped path is valid for target list insertion
		/// </summary>
		private bool TargetValid(string path)
		{
			return Directory.Exists(path);
		}

		#region Event Handlers

		/// <summary>
		/// Enabling the size box moves focus into it and selects its text, ready for typing a new
		/// limit.
		/// </summary>
		private void chkSize_CheckedChanged(object sender, System.EventArgs e)
		{
			numSize.Enabled = chkSize.Checked;
			if (numSize.Enabled)
			{
				numSize.Focus();
				numSize.Select(0, numSize.Text.Length);
			}
		}
		/// <summary>
		/// Same focus-and-select behaviour for the play-time box.
		/// </summary>
		private void chkTime_CheckedChanged(object sender, System.EventArgs e)
		{
			numTime.Enabled = chkTime.Checked;
			if (numTime.Enabled)
			{
				numTime.Focus();
				numTime.Select(0, numTime.Text.Length);
			}
		}
		private void cmbTarget_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ButtonCheck();
		}

		private void lstSource_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ButtonCheck();
		}

		/// <summary>
		/// Routes through the same handler as selection changes, so ButtonCheck runs on every check
		/// toggle.
		/// </summary>
		private void lstSource_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// use next event to update buttons
			this.lstSource_SelectedIndexChanged(sender, e);
		}

		/// <summary>
		/// Retyping the file types can switch the play-time option off immediately.
		/// </summary>
		private void txtFileTypes_TextChanged(object sender, System.EventArgs e)
		{
			VerifyFileTypes();
		}

		private void chkScanTags_CheckedChanged(object sender, System.EventArgs e)
		{
			VerifyFileTypes();
		}

		private void copier_Progress(int percentage)
		{
			statusProgress.Value = percentage;
		}

		private void randomiser_Progress(int percentage)
		{
			// Maps randomiser progress onto 10 to 70. For example, 50% gives 10 + 30 = 40.
			statusProgress.Value = 10 + (int)(percentage*0.6);
		}

		private void lister_Progress(int percentage)
		{
			// Maps lister progress onto 70 to 100. For example, 50% gives 70 + 15 = 85.
			statusProgress.Value = 70 + (int)(percentage*0.3);
		}
		#endregion

		#region Drag & Drop

		private void lstSource_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// The drop data is the file and folder paths from the shell. Paths that fail
			// SourceValid are ignored.
			string[]	paths = (string[])e.Data.GetData(DataFormats.FileDrop);
			this.AddSources(paths);
		}

		private void lstSource_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				string[]	paths = (string[])e.Data.GetData(DataFormats.FileDrop);
				if (SourceDropValid(paths))
				{
					// Link is the only effect offered for valid drops, matching the check in
					// DragEnter.
					e.Effect = DragDropEffects.Link;
					return;
				}
			}
			e.Effect = DragDropEffects.None;
		}

		private void cmbTarget_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			string[]	paths = (string[])e.Data.GetData(DataFormats.FileDrop);
			this.AddTargets(paths);
		}

		private void cmbTarget_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				string[]	paths = (string[])e.Data.GetData(DataFormats.FileDrop);
				if (TargetDropValid(paths))
				{
					e.Effect = DragDropEffects.Link;
					return;
				}
			}
			e.Effect = DragDropEffects.None;
		}
		#endregion

		#region Blacklist
		private void cmdAddTracks_Click(object sender, System.EventArgs e)
		{
			// Several tracks can be blacklisted in one go.
			OpenFileDialog	dialog = new OpenFileDialog();
			dialog.Multiselect = true;
			dialog.Title = "Blacklist Files";
			// Builds one filter entry from the file types. For example, "mp3,ogg,wma" gives "Music
			// Files|*.mp3;*.ogg;*.wma;".
			dialog.Filter = "Music Files|";
			string[] types = txtFileTypes.Text.Split (new char[]{','});
			foreach (string type in types)
			{
				dialog.Filter += "*." + type + ";";
			}
			Settings.LoadDialog(dialog, "BlacklistFiles");
			if (DialogResult.OK != dialog.ShowDialog())
				return;
			Settings.SaveDialog(dialog, "BlacklistFiles");

			// The status bar reports how many songs the Lister added to the tree.
			int count = AddBlackFiles(dialog.FileNames);
			NotifyBlackFiles (count);
		}

		private int AddBlackFiles(string[] paths)
		{
			// A fresh Lister, built with the current file types, adds the paths directly to the
			// blacklist tree. Its SongCount is this call's count.
			Lister lister = new Lister(txtFileTypes.Text);
			// I can add all files, they are verified by the lister
			lister.AddFileNames(FileCollector.FilesToList(paths), this.treeBlacklist);
			return lister.SongCount;
		}

		private void NotifyBlackFiles(int count)
		{
			// Picks singular or plural wording. The count may come from one dialog or be summed
			// over a whole saved blacklist.
			switch (count)
			{
				case 0:
					_News.Bar ("No songs have been blacklisted.");
					break;
				case 1:
					_News.Bar ("1 song has been blacklisted.");
					break;
				default:
					_News.Bar (count + " songs have been blacklisted.");
					break;
			}
		}

		private void cmdAddFolders_Click(object sender, System.EventArgs e)
		{
			// The last blacklist folder is remembered under its own key, separate from the source
			// and target dialogs.
			FolderBrowserDialog	dialog = new FolderBrowserDialog();
			dialog.Description = "Select a folder that contains music files to be blacklisted";
			Settings.LoadDialog(dialog, "BlacklistFolder");
			if (DialogResult.OK != dialog.ShowDialog())
				return;
			Settings.SaveDialog(dialog, "BlacklistFolder");

			int count = AddBlackFolders(new string[]{dialog.SelectedPath});
			NotifyBlackFiles (count);
		}

		private int AddBlackFolders(string[] paths)
		{
			Lister lister = new Lister(txtFileTypes.Text);
			// The folder is expanded into the tree as a subtree. Its songs are counted the same
			// way as for single tracks.
			lister.AddFolderTree(FileCollector.PathsToList(paths), this.treeBlacklist);
			return lister.SongCount;
		}

		private void cmdRemove_Click(object sender, System.EventArgs e)
		{
			// The selected node and its whole subtree leave the tree. Remove is disabled whenever
			// nothing is selected, so a node exists here.
			this.treeBlacklist.SelectedNode.Remove ();
			// Rerun with nulls to disable Remove again, because the removal may leave no
			// selection.
			treeBlacklist_AfterSelect(null, null);
		}

		private void treeBlacklist_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Remove is usable only while a node is selected.
			cmdRemove.Enabled = null!=treeBlacklist.SelectedNode;
		}

		/// <summary>
		/// Create a flat list of blacklisted files from the tree
		/// </summary>
		private ArrayList GetBlacklist()
		{
			// Flattens the tree into the path list handed to FileCollector. A top-level file
			// contributes its node text. A top-level folder contributes everything below it
			// through GetBlackFiles, but its own text is not added to the list.
			ArrayList black = new ArrayList();
			foreach(TreeNode node in this.treeBlacklist.Nodes)
			{
				// Entries marked missing, and all their children, are skipped entirely.
				if ((int)tIcon.Missing == node.ImageIndex || (int)tIcon.FolderMissing == node.ImageIndex)
					continue;	// ignore references
				if ((int)tIcon.Folder == node.ImageIndex)	// it's a folder
					GetBlackFiles (node.Nodes, node.Text, black);
				else
					black.Add (node.Text);
			}
			return black;
		}

		/// <summary>
		/// Walks a subtree recursively, building full paths with Path.Combine. For example, under
		/// "D:\Music", a folder node "Jazz" adds "D:\Music\Jazz" and then recurses with that as the
		/// new base.
		/// </summary>
		private void GetBlackFiles (TreeNodeCollection nodes, string path, ArrayList black)
		{
			foreach(TreeNode node in nodes)
			{
				if ((int)tIcon.Missing == node.ImageIndex || (int)tIcon.FolderMissing == node.ImageIndex)
					continue;	// ignore references
				if ((int)tIcon.Folder == node.ImageIndex)	// it's a folder
				{
					// Nested folders are added as paths themselves as well as being expanded,
					// unlike the top level.
					black.Add (Path.Combine(path, node.Text));
					GetBlackFiles (node.Nodes, Path.Combine(path, node.Text), black);
				}
				else if (!black.Contains(Path.Combine(path, node.Text)))
					black.Add (Path.Combine(path, node.Text));
			}
		}

		/// <summary>
		/// Offers Link when at least one dropped path is a file or folder that exists and is not
		/// already in the tree.
		/// </summary>
		private void treeBlacklist_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				string[]	paths = (string[])e.Data.GetData(DataFormats.FileDrop);
				if (this.BlackDropValid(paths))
				{
					e.Effect = DragDropEffects.Link;
					return;
				}
			}
			e.Effect = DragDropEffects.None;
		}

		private void treeBlacklist_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// All dropped paths go to both the track route and the folder route. The song counts
			// are not shown in the status bar.
			string[]	paths = (string[])e.Data.GetData(DataFormats.FileDrop);
			this.AddBlackFiles(paths);
			this.AddBlackFolders(paths);
		}

		private bool BlackDropValid(string[] paths)
		{
			foreach(string pathName in paths)
				if (BlackPathValid(pathName))
					return true;

			return false;
		}

		private bool BlackPathValid(string path)
		{
			// Lister.NodeExists checks the tree, so the same path cannot be dropped twice.
			return !Lister.NodeExists(path, treeBlacklist.Nodes)
				&&  (File.Exists(path) || Directory.Exists(path));
		}

		private void SaveBlacklist ()
		{
			// Writes one line per top-level node. Folders, including missing ones, get a "Folder:
			// " prefix so that loading can pick the folder route. Anything below the top level is
			// not stored and is rebuilt by rescanning.
			StringBuilder	list = new StringBuilder();
			foreach(TreeNode node in treeBlacklist.Nodes)
			{
				if ((int)tIcon.Folder==node.ImageIndex || (int)tIcon.FolderMissing==node.ImageIndex)	// folder
					list.Append ("Folder: " + node.Text + "\n");
				else
					list.Append (node.Text + "\n");
			}
			Settings.SaveString ("Blacklist", list.ToString());
		}

		private void LoadBlacklist ()
		{
			// A null setting means nothing was ever saved, and no status message is shown.
			string	list = Settings.GetString("Blacklist");
			if (null == list)
				return;

			int count = 0;
			char[] seperator = new char[]{'\n'};
			// Splits on '\n' and skips blank lines, including the empty piece after the final
			// newline.
			string[] paths = list.Split (seperator);
			// One single-element array is reused for each entry, because the Add methods take
			// arrays.
			string[] pathName = new string[1];
			foreach (string path in paths)
			{
				if ("" == path.Trim())
					continue;

				if (path.StartsWith ("Folder: "))
				{
					// Strips the 8-character "Folder: " prefix. For example, "Folder:
					// D:\Music\Live" gives "D:\Music\Live".
					pathName[0] = path.Substring (8);
					count += AddBlackFolders (pathName);
				}
				else
				{
					pathName[0] = path;
					count += AddBlackFiles (pathName);
				}
			}
			// Reports one total for all restored entries instead of one message per line.
			NotifyBlackFiles (count);
		}
		#endregion

		/// <summary>
		/// Builds the Help tab as a series of named topics. A topic name containing '|' shares its
		/// first part with an earlier topic name.
		/// </summary>
		private void SetupHelp ()
		{
			StringBuilder s = new StringBuilder();
			s.Append ("LJ Mix: a tool to copy music to flash players. Or elsewhere.\r\n\r\n");

			string version = System.Windows.Forms.Application.ProductVersion;
			version = version.Substring (0, version.LastIndexOf('.'));
			s.Append ("Build: " + version + "\r\n\r\n");

			s.Append ("This program was inspired by the great MixTape tool. If you are looking ");
			s.Append ("for a similar tool that can filter by genre, artist, and about ");
			s.Append ("everything else, has a much more complex list handling and is generally ");
			s.Append ("better in most ways, except for supporting albums, look here:  \r\n");
			s.Append ("http://www.donationcoder.com/Software/Seedling/MixTape/\r\n\r\n");

			s.Append ("Any questions, contact me here: questions@mixhelper.example. Address may change ");
			s.Append ("as soon as any dickhead starts spamming it.\r\n\r\n");

			// The first topic added is "About". Each later topic gets a new StringBuilder so that
			// texts do not run together.
			aboutPanel.AddTopic("About", s.ToString());

			s = new StringBuilder();
			s.Append ("LJ Mix is designed to transfer a random selection of music from a big ");
			s.Append ("music collection to a flash player. If, like me, you mainly have albums, ");
			s.Append ("you can also transfer complete random albums instead of random tracks.\r\n");
			s.Append ("Strictly speaking, you can transfer any random files to any destination, it's ");
			s.Append ("up to you to find other uses than filling flash players... \r\n\r\n");

			s.Append ("The basic steps are:\r\n\r\n");
			s.Append ("- Select one or more source folders.\r\n");
			s.Append ("- Select a target folder (usually the root of the connected flash player),\r\n");
			s.Append ("- Select the file types you want to copy.\r\n");
			s.Append ("- Set the options.\r\n");
			s.Append ("- Click 'Shuffle' to create a random list (repeat, if you don't like the list).\r\n");
			s.Append ("- Click 'Copy' to transfer the contents of the preview window to the target. \r\n\r\n");

			s.Append ("It takes about 10 minutes to transfer 1 GB of data to a T10 player on my test ");
			s.Append ("machine, so be patient.\r\n\r\n");

			s.Append ("All settings are stored in the file 'LJ Mix.exe.Settings.xml', so that ");
			s.Append ("the program starts in exactly the state you closed it in. You can ");
			s.Append ("store several setups by copying this file, and you can edit it in a ");
			s.Append ("text editor, or with your own tools.");

			// The described steps match the enabling rules in ButtonCheck: sources and a target
			// before Shuffle, and a shuffle before Copy.
			aboutPanel.AddTopic("Main Window", s.ToString());

			s = new StringBuilder();
			s.Append ("You can either add folders by usind the 'Add...' button, or by dragging ");
			s.Append ("and dropping files or folders. Temporarily disable sources by unchecking them.\r\n");
			s.Append ("\r\n");
			s.Append ("Note that the 'Remove' button removes the _checked_ folder, not the selected ");
			s.Append ("ones. The reason is that checked list boxes do not permit multiple selection.");
			// Explains why Remove acts on checked items, matching cmdRemoveSource_Click.
			aboutPanel.AddTopic("Main Window|Source", s.ToString());

			s = new StringBuilder();
			s.Append ("The target folder can either be set by using the 'Browse...' button, or ");
			s.Append ("by dragging a folder to the box.\r\n");
			s.Append ("It keeps track of the last 10 targets you used.");
			// The limit of 10 in this text matches the cap in cmdBrowseTarget_Click.
			aboutPanel.AddTopic("Main Window|Target", s.ToString());

			s = new StringBuilder();
			s.Append ("You can add any file extension you want. Note, though, that only three ");
			s.Append ("of them support tag reading: mp3, ogg and wma. Consequently, if you ");
			s.Append ("add other extensions, you cannot use the 'Play Time Limit' option, and ");
			s.Append ("tracks will be only listed by file name, not by artist/song.\r\n");
			s.Append ("Seperate the extensions with commas. Additional blanks are ignored. ");

			// The three tag-capable types named here are the same ones VerifyFileTypes accepts.
			aboutPanel.AddTopic("Main Window|File Types", s.ToString());

			s = new StringBuilder();
			s.Append ("- Copy Only Album Folders\r\n");
			s.Append ("An album folder is defined as a folder that contains only files, no ");
			s.Append ("subfolders. When this option is checked, the tool will copy complete ");
			s.Append ("album folders to the target, creating the same folders there.\r\n\r\n");
			s.Append ("The last folder may not contain all files on the target, if there is ");
			s.Append ("not enough space.\r\n\r\n");
			s.Append ("This will not preserve the full source folder structure! The target ");
			s.Append ("will only have the album folders on the top level, no deeper structure.\r\n\r\n");

			s.Append ("- Size Limit\r\n");
			s.Append ("A quite obvious one. Enter the size of your player, or of a CD, or of ");
			s.Append ("whatever target you have in mind. Leave it unchecked if you want to ");
			s.Append ("randomise the complete source collection.\r\n\r\n");

			s.Append ("- Play Time Limit\r\n");
			s.Append ("This is only is available for mp3, ogg and wma files, since it requires ");
			s.Append ("tag analysis to calculate the time. Might come in handy if you want to ");
			s.Append ("burn an audio CD, or create, gasp, a 45 minute tape!\r\n\r\n");

			s.Append ("- Scan Tag Information\r\n");
			s.Append ("Tag analysis is used to display the preview with artist - song, to ");
			s.Append ("put the artist name in an album folder, and to enable time limits. ");
			s.Append ("While these are useful functions, they also take time. If you can do ");
			s.Append ("without any of them, uncheck this box. When you click 'Shuffle', filling ");
			s.Append ("the preview now will be lightning fast. ");

			// Describes the four options read by FillTree: album mode, size limit, time limit and
			// tag scanning.
			aboutPanel.AddTopic("Main Window|Options", s.ToString());

			s = new StringBuilder();
			s.Append ("The preview is filled when you click 'Shuffle'. It displays the list ");
			s.Append ("of randomised data in the order it will be copied to the target.\r\n\r\n");
			s.Append ("For mp3, ogg and wma files, it shows tracks in the format 'artist - song' ");
			s.Append (", provided these tags are set. In all other cases, it shows the file name.\r\n");
			s.Append ("Specific icons are displayed for mp3, ogg, wma and wav.");

			aboutPanel.AddTopic("Main Window|Preview", s.ToString());

			s = new StringBuilder();
			s.Append ("You can change the image that is displayed. Just add a picture called ");
			s.Append ("'_Player.png/bmp/gif/jpg' in the same folder as the exe file.\r\n");
			s.Append ("The image is not resized, so it shouldn't be bigger than 224 by 168 pixels.\r\n");
			s.Append ("Transparency is recognised in gif and png files.");

			// The image file names given in this text are not the names Form1_Load looks for.
			aboutPanel.AddTopic("Main Window|Customise", s.ToString());

			s = new StringBuilder();
			s.Append ("If you are like me, you have a music collection that contains some very ");
			s.Append ("special music. For example you may have a few avantgarde orchestra ");
			s.Append ("recordings that you like on very special occasions. You may not want it, ");
			s.Append ("though, on the daily commuting mix for your flash player. Now you know ");
			s.Append ("exactly what I use LJ Mix for...\r\n");

			s.Append ("So you can create a blacklist of files and folders that will never be added ");
			s.Append ("to your mix. Either use the buttons to add files or folders, or just drag and ");
			s.Append ("and drop them to the blacklist. I just discovered how to implement drag & drop ");
			s.Append ("and I intend to use it on every possible occasion :-)\r\n\r\n");

			s.Append ("It's possible to remove subfolders or files. Say, you want to blacklist the ");
			s.Append ("Folder 'Classical Music', but keep just Paganini's Cappriccios. \r\n\r\n");

			s.Append ("An important limitation: when you close the tool, only the top level  ");
			s.Append ("files and folders are stored! Anything below is dynamically rescanned ");
			s.Append ("when you start again. If you want to blacklist only some subfolders, you'd ");
			s.Append ("better only add those subfolder. In the example above, don't blacklist the ");
			s.Append ("whole 'Classic Music' folder. Instead, add 'Classic Music\\Bach', ");
			s.Append ("'Classic Music\\Vivaldi' etc. Alternatively, remove the Paganini folder ");
			s.Append ("from the blacklist every time you start QuariRix. ");

			// The stored-top-level limitation described here is what SaveBlacklist and
			// LoadBlacklist implement.
			aboutPanel.AddTopic("Blacklist", s.ToString());

			s = new StringBuilder();
			s.Append ("A random selection of files from the same source ");
			s.Append ("will often contain music that already is on the target. To make sure your ");
			s.Append ("new mix is completely new, check this box. It will scan the target and not ");
			s.Append ("copy anything that it already finds. Note that this only works for files ");
			s.Append ("on the top level or in album folders, not for deeper folder structures. ");
			// Describes the option that makes FillTree call GetFingerprints on the target.
			aboutPanel.AddTopic("Blacklist|Albums or files already on the target", s.ToString());

			s = new StringBuilder();
			s.Append ("If you added something to a playlist and later on delete it, it is ");
			s.Append ("still listed, but with a crossed out icon. The idea is this: if you add ");
			s.Append ("a folder on an external drive, that drive may not be connected when you ");
			s.Append ("run LJ Mix. Still, the next time it may be there again, and you still ");
			s.Append ("want to copy tracks from it, and still skip the blacklisted folders.\r\n");
			s.Append ("So if you want to get rid of them permanently, use the 'Remove' button.\r\n\r\n");
			s.Append ("I considered storing the whole tree, but even trying to decide how the tool should ");
			s.Append ("behave if in the meantime files and folders have been added, removed and renamed ");
			s.Append ("causes me headaches, so for the time being, take it as it is.");
			// Missing entries stay in the saved list, but GetBlacklist skips them.
			aboutPanel.AddTopic("Blacklist|Missing Elements", s.ToString());

			s = new StringBuilder();
			s.Append ("LJ Mix is Make-the-world-a-better-place-ware. I don't want money. But you ");
			s.Append ("get a lot of work for free, so consider giving something to someone. Drop a ");
			s.Append ("dollar in the tin of the next hobo you meet. Write a letter to someone you ");
			s.Append ("haven't contacted in ages. Say hello and smile to the lonely old lady from ");
			s.Append ("next door. Donate some money to charity. There is many things you can ");
			s.Append ("do, no matter who you are and what you do.");
			// Last topic added, so it appears after the blacklist topics.
			aboutPanel.AddTopic("Price", s.ToString());
		}
	}
}
