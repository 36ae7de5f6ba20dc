using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace QuariRix.Tests
{
	// Drives Form1 through its own handlers, as the window calls them, on music made in a temporary folder

	public class Window : IDisposable
	{
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

		/// <summary>
		/// xUnit makes one instance per test, so each test gets its own folder, deleted by Dispose.
		/// </summary>
		protected string Root = Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), "ljmix-" + Guid.NewGuid().ToString( "N" ) ) ).FullName;

		public void Dispose()
		{
			Directory.Delete( Root, true );
		}

		// A start with an empty settings file, or one that reads what the last window saved

		protected static Form1 Open( bool fresh )
		{
			// All tests share this file beside the runner, which is why test parallelization is
			// off.
			if ( fresh )
				File.WriteAllText( Application.ExecutablePath + ".Settings.xml", "<Settings />" );

			Form1 form = new Form1();
			// Show creates the handles and raises Load, as a real start does.
			form.Show();
			return form;
		}

		protected static T Get<T>( Form1 form, string field )
		{
			return (T)typeof( Form1 ).GetField( field, Private ).GetValue( form );
		}

		protected static void Click( Form1 form, string handler )
		{
			// Handlers get a null sender, so they must not rely on it.
			typeof( Form1 ).GetMethod( handler, Private ).Invoke( form, new object[] { null, EventArgs.Empty } );
		}

		protected static void Drop( Form1 form, string handler, params string[] paths )
		{
			DragEventArgs e = new DragEventArgs( new DataObject( DataFormats.FileDrop, paths ), 0, 0, 0, DragDropEffects.All, DragDropEffects.Link );
			typeof( Form1 ).GetMethod( handler, Private ).Invoke( form, new object[] { null, e } );
		}

		protected static ArrayList Texts( TreeNodeCollection nodes )
		{
			ArrayList texts = new ArrayList();
			foreach ( TreeNode node in nodes )
				texts.Add( node.Text );
			// Sorted, so assertions do not depend on display order.
			texts.Sort();
			return texts;
		}

		protected static string Status( Form1 form )
		{
			return Get<StatusBar>( form, "statusQuariRix" ).Panels[0].Text;
		}

		protected string Folder( string name )
		{
			return Directory.CreateDirectory( Path.Combine( Root, name ) ).FullName;
		}

		// An mp3 of 36 ms frames (MPEG-1 Layer III, 32 kbit/s, 32 kHz), tagged through TagLibSharp

		protected string Mp3( string folder, string name, string artist, string title, int seconds )
		{
			string path = Path.Combine( Folder( folder ), name );
			// 144 * 32000 / 32000 = 144 bytes per frame; 1152 samples at 32 kHz last 36 ms.
			byte[] frame = new byte[144];
			frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x18; frame[3] = 0xC4;

			using ( FileStream stream = File.Create( path ) )
			{
				// One frame more than the whole number: 1 second gives 28 frames, 1008 ms.
				for ( int i = 0; i < seconds * 1000 / 36 + 1; ++i )
					stream.Write( frame, 0, frame.Length );
			}

			// Tags are written after the audio so TagLibSharp finds the frames.
			using ( TagLib.File file = TagLib.File.Create( path ) )
			{
				file.Tag.Performers = new string[] { artist };
				file.Tag.Title = title;
				file.Save();
			}
			return path;
		}

		// Sources and target as the user drops them, albums or tracks

		protected static void Setup( Form1 form, string target, bool albums, params string[] sources )
		{
			Drop( form, "lstSource_DragDrop", sources );
			Drop( form, "cmbTarget_DragDrop", target );
			Get<CheckBox>( form, "chkAlbum" ).Checked = albums;
		}
	}
}
