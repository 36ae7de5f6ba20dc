/*
 * Drives Form1 from start to finish: each test makes music in a temporary folder and opens the
 * form fresh or from the last saved settings. It then drops sources and target, calls button
 * handlers and checks the preview, status bar and copied files. The tests cover settings, help,
 * tags, albums, the blacklist, the target check and the limits.
 */
using System;
using System.IO;
using System.Collections;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace QuariRix.Tests
{
	public class FormTests : Window
	{
		[Fact]
		public void StartOpensTheTabsAndTheTreeIcons()
		{
			// A fresh start, with an empty settings file, shows the default title, tabs and icons.
			using ( Form1 form = Open( true ) )
			{
				Assert.Equal( "LJ Mix", form.Text );
				Assert.Equal( new string[] { "Main Page", "Blacklist", "Help" }, Texts( Get<TabControl>( form, "tabMain" ) ) );
				Assert.Equal( 8, Get<ImageList>( form, "imagesTree" ).Images.Count );
				Assert.NotNull( Get<PictureBox>( form, "pictureBox1" ).Image );
			}
		}

		/// <summary>
		/// Gives tab captions in page order, without the sorting the inherited Texts applies to
		/// tree nodes, so the assertion also checks tab order.
		/// </summary>
		private static string[] Texts( TabControl tabs )
		{
			string[] texts = new string[ tabs.TabPages.Count ];
			for ( int i = 0; i < texts.Length; ++i )
				texts[i] = tabs.TabPages[i].Text;
			return texts;
		}

		[Fact]
		public void ClosingSavesWhatTheNextStartRestores()
		{
			string a = Folder( "a" ), b = Folder( "b" ), target = Folder( "target" );

			// Not disposed: Close is what saves the settings the next Open( false ) reads.
			Form1 form = Open( true );
			Setup( form, target, false, a, b );
			// Setup already listed a, so dropping it again adds nothing, and the missing folder is
			// refused: two checked items remain.
			Drop( form, "lstSource_DragDrop", a, Path.Combine( Root, "missing" ) );		// refused
			Assert.Equal( 2, Get<CheckedListBox>( form, "lstSource" ).CheckedItems.Count );
			// New sources go on top, so index 1 holds a, the first one dropped.
			Get<CheckedListBox>( form, "lstSource" ).SetItemChecked( 1, false );
			Get<TextBox>( form, "txtFileTypes" ).Text = "mp3, ogg";
			Get<NumericUpDown>( form, "numSize" ).Value = 7;
			Get<CheckBox>( form, "chkBlacklistTarget" ).Checked = true;
			form.Close();

			form = Open( false );
			CheckedListBox sources = Get<CheckedListBox>( form, "lstSource" );
			// Order b, a and the check marks come back as saved.
			Assert.Equal( new object[] { b, a }, new ArrayList( sources.Items ).ToArray() );
			Assert.Equal( new object[] { b }, new ArrayList( sources.CheckedItems ).ToArray() );
			Assert.Equal( target, Get<ComboBox>( form, "cmbTarget" ).Text );
			Assert.Equal( "mp3, ogg", Get<TextBox>( form, "txtFileTypes" ).Text );
			Assert.Equal( 7, Get<NumericUpDown>( form, "numSize" ).Value );
			Assert.False( Get<CheckBox>( form, "chkAlbum" ).Checked );
			Assert.True( Get<CheckBox>( form, "chkBlacklistTarget" ).Checked );

			// A removed source stays removed
			sources.Items.RemoveAt( 0 );
			form.Close();
			using ( form = Open( false ) )
				Assert.Equal( new object[] { a }, new ArrayList( Get<CheckedListBox>( form, "lstSource" ).Items ).ToArray() );

			// A list or combo box that lost items since its last save loads without them
			foreach ( Type type in new Type[] { typeof( ListBox ), typeof( ComboBox ) } )
			{
				// Plain ListBox and ComboBox controls are saved and loaded through Settings
				// directly, outside any form.
				Control list = (Control)Activator.CreateInstance( type );
				list.Name = "Shrinking " + type.Name;
				IList items = (IList)type.GetProperty( "Items" ).GetValue( list, null );
				items.Add( a );
				items.Add( b );
				Settings.SaveControl( list );
				items.RemoveAt( 1 );
				// The second save holds fewer items than the first; loading must not bring back
				// the removed b.
				Settings.SaveControl( list );
				// Emptied first, so whatever Load adds shows up alone.
				items.Clear();
				Settings.LoadControl( list );
				Assert.Equal( new object[] { a }, new ArrayList( items ).ToArray() );
			}
		}

		[Fact]
		public void HelpShowsTheTopicsAndTheSelectedText()
		{
			using ( Form1 form = Open( true ) )
			{
				AboutList about = Get<AboutList>( form, "aboutPanel" );
				TreeView topics = null;
				TextBox text = null;
				// The help panel holds the topic tree, and any other child is taken as the text
				// box.
				foreach ( Control control in about.Controls )
				{
					if ( control is TreeView )
						topics = (TreeView)control;
					else
						text = (TextBox)control;
				}

				Assert.Equal( new string[] { "About", "Blacklist", "Main Window", "Price" }, Texts( topics.Nodes ).ToArray() );
				// Texts sorts copies, but Nodes[1] is the tree's second node in its own order; its
				// Tag carries that topic's text.
				Assert.Equal( new string[] { "Customise", "File Types", "Options", "Preview", "Source", "Target" }, Texts( topics.Nodes[1].Nodes ).ToArray() );
				Assert.Equal( 2, topics.Nodes[2].Nodes.Count );
				Assert.StartsWith( "LJ Mix is designed", (string)topics.Nodes[1].Tag );

				Get<TabControl>( form, "tabMain" ).SelectedIndex = 2;
				// Choosing a subtopic on the Help tab puts its text in the text box.
				topics.SelectedNode = topics.Nodes[1].Nodes[0];
				Assert.StartsWith( "You can either add folders", text.Text );
			}
		}

		[Fact]
		public void ShuffleTracksShowsTagsOrFileNames()
		{
			// Makes a tagged track, one nested two levels down, an untagged mp3, a wav and a txt,
			// plus a track in a source that gets unchecked.
			Mp3( "music", "1.mp3", "Alpha", "One", 1 );
			Mp3( "music/deep/deeper", "2.mp3", "Beta", "Two", 1 );
			File.WriteAllText( Path.Combine( Folder( "music" ), "junk.mp3" ), "no tags" );
			File.WriteAllText( Path.Combine( Folder( "music" ), "3.wav" ), "wave" );
			File.WriteAllText( Path.Combine( Folder( "music" ), "4.txt" ), "text" );
			Mp3( "unchecked", "5.mp3", "Gamma", "Five", 1 );

			using ( Form1 form = Open( true ) )
			{
				Setup( form, Folder( "target" ), false, Path.Combine( Root, "unchecked" ), Path.Combine( Root, "music" ) );
				// Index 1 is the unchecked folder, which was dropped first, so Gamma - Five must
				// not appear.
				Get<CheckedListBox>( form, "lstSource" ).SetItemChecked( 1, false );
				Get<TextBox>( form, "txtFileTypes" ).Text = "mp3, wav";
				TreeView preview = Get<TreeView>( form, "treePreview" );

				Click( form, "cmdShuffle_Click" );
				// Tagged tracks read artist - title, while junk.mp3 and 3.wav keep their file
				// names. 4.txt fails the type list, and 2.mp3 is found through its subfolders.
				Assert.Equal( new string[] { "3.wav", "Alpha - One", "Beta - Two", "junk.mp3" }, Texts( preview.Nodes ).ToArray() );
				Assert.Equal( "4 songs have been selected.", Status( form ) );
				foreach ( TreeNode node in preview.Nodes )
					Assert.Equal( node.Text == "3.wav" ? tIcon.Wav : tIcon.Mp3, (tIcon)node.ImageIndex );

				// With tag scanning off, every entry shows its file name.
				Get<CheckBox>( form, "chkScanTags" ).Checked = false;
				Click( form, "cmdShuffle_Click" );
				Assert.Equal( new string[] { "1.mp3", "2.mp3", "3.wav", "junk.mp3" }, Texts( preview.Nodes ).ToArray() );
			}
		}

		[Fact]
		public void ShuffleAlbumsThenCopyMakesTheFoldersThePreviewNames()
		{
			// Same has one artist, Mixed has two, Child has one, and Parent holds an untagged
			// track beside its Child folder.
			Mp3( "music/Same", "1.mp3", "Alpha", "One", 1 );
			Mp3( "music/Same", "2.mp3", "Alpha", "Two", 1 );
			Mp3( "music/Mixed", "3.mp3", "Beta", "Three", 1 );
			Mp3( "music/Mixed", "4.mp3", "Gamma", "Four", 1 );
			Mp3( "music/Parent/Child", "5.mp3", "Delta", "Five", 1 );
			File.WriteAllText( Path.Combine( Folder( "music/Parent" ), "6.mp3" ), "no tags" );
			string target = Folder( "target" );

			using ( Form1 form = Open( true ) )
			{
				Setup( form, target, true, Path.Combine( Root, "music" ) );
				Click( form, "cmdShuffle_Click" );
				TreeView preview = Get<TreeView>( form, "treePreview" );
				// An album is named artist - folder, with Various when its tracks disagree; Parent
				// gets no entry.
				Assert.Equal( new string[] { "Alpha - Same", "Delta - Child", "Various - Mixed" }, Texts( preview.Nodes ).ToArray() );

				Click( form, "cmdCopy_Click" );
				// Five copies: 6.mp3 in Parent is not among them.
				Assert.Equal( "5 files copied.", Status( form ) );
				ArrayList copied = new ArrayList();
				foreach ( string file in Directory.GetFiles( target, "*", SearchOption.AllDirectories ) )
					copied.Add( file.Substring( target.Length + 1 ) );
				copied.Sort();
				// Each album folder on the target carries the name its preview node showed.
				Assert.Equal( new string[] { "Alpha - Same/1.mp3", "Alpha - Same/2.mp3", "Delta - Child/5.mp3", "Various - Mixed/3.mp3", "Various - Mixed/4.mp3" }, copied.ToArray() );
			}

			// The same album listed twice is taken once
			string same = Path.Combine( Root, "music/Same" );
			Randomiser randomiser = new Randomiser( "mp3" );
			randomiser.Progress += delegate( int percentage ) { };
			ArrayList albums = new ArrayList( new object[] { new DirectoryInfo( same ), new DirectoryInfo( same ) } );
			// Runs on a task with a ten second wait, so a run that never ends fails the test
			// instead of hanging it.
			Assert.True( Task.Run( () => randomiser.RandomiseAlbums( albums, 50, -1, true ) ).Wait( 10000 ) );
			// Three entries for one two-track album; taking the duplicate as well would give more.
			Assert.Equal( 3, randomiser.Files.Count );
		}
	

		[Fact]
		public void BlacklistedFoldersAndTracksAreNotShuffled()
		{
			string classics = Folder( "music/Classics" ), single = Mp3( "music/Rock", "r2.mp3", "Rock", "Two", 1 );
			Mp3( "music/Classics/Bach", "b1.mp3", "Bach", "Air", 1 );
			Mp3( "music/Classics/Bach", "b2.mp3", "Bach", "Toccata", 1 );
			Mp3( "music/Classics/Vivaldi/Seasons", "v1.mp3", "Vivaldi", "Spring", 1 );
			Mp3( "music/Rock", "r1.mp3", "Rock", "One", 1 );

			Form1 form = Open( true );
			Setup( form, Folder( "target" ), false, Path.Combine( Root, "music" ) );
			// Dropping a folder and a single track blacklists both.
			Drop( form, "treeBlacklist_DragDrop", classics, single );
			TreeView blacklist = Get<TreeView>( form, "treeBlacklist" );
			Assert.Equal( new string[] { classics, single }, Texts( blacklist.Nodes ).ToArray() );
			// The blacklist also puts the newest drop on top, so Nodes[1] is Classics, expanded
			// into its folders and their tracks.
			TreeNode bach = blacklist.Nodes[1].Nodes[0];
			Assert.Equal( new string[] { "Bach", "Vivaldi" }, Texts( blacklist.Nodes[1].Nodes ).ToArray() );
			Assert.Equal( new string[] { "b1.mp3", "b2.mp3" }, Texts( bach.Nodes ).ToArray() );

			Click( form, "cmdShuffle_Click" );
			// Classics and r2.mp3 are both excluded, leaving only Rock - One.
			Assert.Equal( new string[] { "Rock - One" }, Texts( Get<TreeView>( form, "treePreview" ).Nodes ).ToArray() );

			blacklist.SelectedNode = bach;
			// Removing the Bach node lets its two tracks back in, while Vivaldi stays excluded.
			Click( form, "cmdRemove_Click" );
			Click( form, "cmdShuffle_Click" );
			Assert.Equal( new string[] { "Bach - Air", "Bach - Toccata", "Rock - One" }, Texts( Get<TreeView>( form, "treePreview" ).Nodes ).ToArray() );
			form.Close();

			// The next start rescans the top-level entries; gone ones show crossed out
			File.Delete( single );
			using ( form = Open( false ) )
			{
				blacklist = Get<TreeView>( form, "treeBlacklist" );
				Assert.Equal( (int)tIcon.Missing, blacklist.Nodes[0].ImageIndex );
				Assert.Equal( 2, blacklist.Nodes[1].Nodes.Count );
				// The rescan rebuilds Classics from disk, so Bach is back: two child folders and
				// three blacklisted songs, with the deleted r2.mp3 no longer counted.
				Assert.Equal( "3 songs have been blacklisted.", Status( form ) );
			}
			// A deleted folder entry shows FolderMissing instead.
			Directory.Delete( classics, true );
			using ( form = Open( false ) )
				Assert.Equal( (int)tIcon.FolderMissing, Get<TreeView>( form, "treeBlacklist" ).Nodes[1].ImageIndex );
		}

		[Fact]
		public void TracksAlreadyOnTheTargetAreLeftOut()
		{
			string old = Mp3( "old", "1.mp3", "Alpha", "One", 1 );
			Mp3( "new", "1.mp3", "Beta", "Other", 1 );
			Mp3( "new", "2.mp3", "Gamma", "Two", 1 );

			using ( Form1 form = Open( true ) )
			{
				// The first shuffle and copy put old/1.mp3 on the target.
				Setup( form, Folder( "target" ), false, Path.GetDirectoryName( old ) );
				Click( form, "cmdShuffle_Click" );
				Click( form, "cmdCopy_Click" );

				Drop( form, "lstSource_DragDrop", Path.Combine( Root, "new" ) );
				Get<CheckBox>( form, "chkBlacklistTarget" ).Checked = true;
				Click( form, "cmdShuffle_Click" );
				// old/1.mp3 drops out; new/1.mp3 has the same name but other content, so it stays.
				Assert.Equal( new string[] { "Beta - Other", "Gamma - Two" }, Texts( Get<TreeView>( form, "treePreview" ).Nodes ).ToArray() );
			}
		}

		[Fact]
		public void PlayTimeLimitKeepsTheSumUnderTheMinutes()
		{
			for ( int i = 0; i < 5; ++i )
				Mp3( "music", i + ".mp3", "Alpha", "Song " + i, 25 );

			using ( Form1 form = Open( true ) )
			{
				Setup( form, Folder( "target" ), false, Path.Combine( Root, "music" ) );
				Get<CheckBox>( form, "chkTime" ).Checked = true;
				Get<NumericUpDown>( form, "numTime" ).Value = 1;
				Click( form, "cmdShuffle_Click" );
				// A one-minute limit fits two 25 second tracks (50 seconds); a third would reach
				// 75.
				Assert.Equal( 2, Get<TreeView>( form, "treePreview" ).Nodes.Count );
			}

			// A shuffle without a time limit after one with it takes every track
			Randomiser randomiser = new Randomiser( "mp3" );
			randomiser.Progress += delegate( int percentage ) { };
			randomiser.RandomiseFiles( new ArrayList( new DirectoryInfo( Path.Combine( Root, "music" ) ).GetFiles() ), 50, 1, true );
			// Given -1 where the first call gave 1, the second call must take all five tracks, so
			// the earlier limit does not carry over.
			randomiser.RandomiseFiles( new ArrayList( new DirectoryInfo( Path.Combine( Root, "music" ) ).GetFiles() ), 50, -1, true );
			Assert.Equal( 5, randomiser.Files.Count );
		}

		[Fact]
		public void WithoutSizeLimitTheTargetDrivesFreeSpaceLimits()
		{
			for ( int i = 0; i < 3; ++i )
				Mp3( "music", i + ".mp3", "Alpha", "Song " + i, 1 );

			using ( Form1 form = Open( true ) )
			{
				Setup( form, Folder( "target" ), false, Path.Combine( Root, "music" ) );
				// With the size limit off, the target's free space decides, and it holds all three
				// small tracks.
				Get<CheckBox>( form, "chkSize" ).Checked = false;
				Click( form, "cmdShuffle_Click" );
				Assert.Equal( "3 songs have been selected.", Status( form ) );
			}
		}
	}
}
