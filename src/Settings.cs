/*
 * Keeps named string values in an XML file beside the executable, and uses them to save and
 * restore Windows Forms controls, file and folder dialogs and window positions. Values live as
 * Setting elements with Name and Value attributes, either under the root or inside a Group element
 * chosen by the static mGroup. Each Save or Load helper sets mGroup, works, then resets it to
 * null, so such calls must not interleave. Every SaveString rewrites the whole file through Store.
 * Even reads pass through GetEntry, which appends a missing group in memory, so a later Store
 * writes those empty groups out.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace QuariRix
{
	/// <summary>
	/// Settings is a class that stores and retrieves settings via XML
	/// </summary>

	public class Settings
	{
		private static XmlDocument	mDoc = new XmlDocument();
		private static String	    mGroup = null;
		/// <summary>
		/// Static initialisers run in text order, so mDoc exists before Init runs; Init sets
		/// mXmlPath itself because Store, called from CreateNew, needs the path before this
		/// assignment completes.
		/// </summary>
		private static String		mXmlPath = Init();

		// Properties

		public static string Group
		{
			set

			{
				mGroup = value;
			}

			get

			{
				return mGroup;
			}
		}

		// Initialise

		public static string Init()
		{
			string path = Application.ExecutablePath + ".Settings.xml";
			mXmlPath = path;

			if ( System.IO.File.Exists( path ) )
			{
				try
				{
					// A null resolver makes Load fetch no external DTDs or entities.
					mDoc.XmlResolver = null;
					mDoc.Load( mXmlPath );
				}
				catch( Exception e )
				{
					// On a load error only a message is shown; no new file is created.
					News.Error( e.Message, "Reading Settings" );
				}
			}
			else
			{
				CreateNew();
			}

			return path;
		}

		// Store Form details

		public static void SaveForm( Form form, string name )
		{
			mGroup = "Window " + name;

			foreach ( Control ctl in form.Controls )
				SaveControl( ctl );

			mGroup = null;
		}

		public static void SaveControl( Control ctl )
		{
			string typeName = ctl.GetType().ToString();
			// Uses the last part of the type name, so a control of a derived class with another
			// name matches no case and is not saved.
			typeName = typeName.Substring( typeName.LastIndexOf( '.' ) + 1 );

			switch( typeName )
			{
				case "CheckBox":
	
					// Check box

					CheckBox c = (CheckBox) ctl;
					SaveString( c.Name, c.Checked.ToString() );
					break;

				case "CheckedListBox":
	
					// Checked list box

					CheckedListBox clb = (CheckedListBox) ctl;
					
					for ( int i = 0; i < clb.Items.Count; ++i )
					{
						SaveString( clb.Name + " " + i, (string)clb.Items[i] );
						SaveString( clb.Name + " " + i + " Checked", clb.GetItemChecked( i ).ToString() );
					}

					// Loading stops at the first missing entry: drop the one of a removed item
					RemoveEntry( clb.Name + " " + clb.Items.Count );
					break;

				case "ComboBox":
	
					// Combo box

					ComboBox cb = (ComboBox) ctl;
					SaveString( cb.Name, cb.Text );
					for ( int i = 0; i < cb.Items.Count; ++i )
						SaveString( cb.Name + " " + i, (string)cb.Items[i] );
					// Example: five items saved before and three now means entries 0 to 2 are
					// overwritten, entry 3 is removed, and entry 4 stays but is never read. The
					// removal reaches disk only with the next Store.
					RemoveEntry( cb.Name + " " + cb.Items.Count );
					break;

				case "GroupBox":
	
					// Group box

					GroupBox gb = (GroupBox) ctl;

					foreach ( Control c2 in gb.Controls )
						SaveControl( c2 );
					break;

				case "TabControl":
	
					// Tabbed dialog

					TabControl tc = (TabControl) ctl;

					foreach ( TabPage tp in tc.TabPages )
						foreach ( Control c2 in tp.Controls )
							SaveControl( c2 );
					break;

				case "ListBox":
	
					// List box

					ListBox lb = (ListBox) ctl;

					for ( int i = 0; i < lb.Items.Count; ++i )
						SaveString( lb.Name + " " + i, (string)lb.Items[i] );
					RemoveEntry( lb.Name + " " + lb.Items.Count );
					break;

				case "NumericUpDown":

					// Numeric up down

					NumericUpDown nud = (NumericUpDown) ctl;
					// The cast drops any fractional part, so 2.5 is stored as 2.
					SaveNumber( nud.Name, (int)nud.Value );
					break;

				case "RadioButton":

					// Radio button

					RadioButton rb = (RadioButton) ctl;
					SaveString( rb.Name, rb.Checked.ToString()  );
					break;

				case "RichTextBox":
			
					// rich text box

					RichTextBox rtb = (RichTextBox) ctl;
					SaveString( rtb.Name, rtb.Text );
					break;

				case "TextBox":

					// Text box

					SaveString( ctl.Name, ctl.Text );
					break;
			}
		}

		// Retrieve Form details

		public static void LoadForm( Form form, string name )
		{
			mGroup = "Window " + name;

			foreach ( Control ctl in form.Controls )
				LoadControl( ctl );

			mGroup = null;
		}

		/// <summary>
		/// Sets a value only when it is present, leaving the control unchanged otherwise. List
		/// items are appended to what the control already holds, indexed from 0 up to the first
		/// missing key.
		/// </summary>
		public static void LoadControl( Control ctl )
		{
			bool	b = false;
			string	s = null;
			int		i = 0;

			string typeName = ctl.GetType().ToString();
			typeName = typeName.Substring( typeName.LastIndexOf( '.' ) + 1 );

			switch( typeName )
			{
				case "CheckBox":
	
					// Check box
					
					if ( GetBool( ctl.Name, ref b ) )
						((CheckBox)ctl).Checked = b;
					break;

				case "CheckedListBox":
	
					// Checked list box

					CheckedListBox clb = (CheckedListBox) ctl;

					// j is declared here, but the switch body is one scope, so later cases reuse
					// it after resetting it to 0.
					int j = 0;
					while ( GetString( ctl.Name + " " + j, ref s ) )
					{
						clb.Items.Add( s );
						if ( GetBool( ctl.Name + " " + j + " Checked", ref b ) )
							clb.SetItemChecked( j, b );

						++j;
					}
					break;

				case "ComboBox":
	
					// Combo box

					if ( GetString( ctl.Name, ref s ) )
						ctl.Text = s;

					ComboBox cb = (ComboBox) ctl;
					
					j = 0;
					while ( GetString( ctl.Name + " " + j, ref s ) )
					{
						cb.Items.Add( s );
						++j;
					}
					break;

				case "GroupBox":
	
					// Group box

					GroupBox gb = (GroupBox) ctl;

					foreach ( Control c2 in gb.Controls )
						LoadControl( c2 );
					break;

				case "TabControl":
	
					// Tabbed dialog

					TabControl tc = (TabControl) ctl;

					foreach ( TabPage tp in tc.TabPages )
						foreach ( Control c2 in tp.Controls )
							LoadControl( c2 );
					break;

				case "ListBox":
	
					// List box

					ListBox lb = (ListBox) ctl;
					
					j = 0;
					while ( GetString( ctl.Name + " " + j, ref s ) )
					{
						lb.Items.Add( s );
						++j;
					}
					break;

				case "NumericUpDown":

					// Numeric up down

					if ( GetNumber( ctl.Name, ref i ) )
						((NumericUpDown)ctl).Value = i;
					break;

				case "RadioButton":

					// Radio button

					if ( GetBool( ctl.Name, ref b ) )
						((RadioButton)ctl).Checked = b;
					break;

				case "RichTextBox":
			
					// rich text box

					if ( GetString( ctl.Name, ref s ) )
						ctl.Text = s;
					break;

				case "TextBox":
			
					// Text box

					if ( GetString( ctl.Name, ref s ) )
						ctl.Text = s;
					break;
			}
		}

		
		// Store dialog details

		public static void SaveDialog( FileDialog dialog, String name )
		{
			mGroup = "Dialog " + name;

			SaveNumber( "Filter Index", dialog.FilterIndex );

			SaveString( "Last File", dialog.FileName );

			mGroup = null;
		}
	
		public static void SaveDialog( FolderBrowserDialog dialog, String name )
		{
			mGroup = "Dialog " + name;

			SaveString( "Folder", dialog.SelectedPath );

			mGroup = null;
		}

		public static void LoadDialog( FileDialog dialog, String name )
		{
			mGroup = "Dialog " + name;

			String file = GetString( "Last File" );

			if ( file != null )
			{
				// The filter index is restored only when a file name was saved; a missing index
				// gives -1.
				dialog.FilterIndex = GetNumber( "Filter Index" );
				dialog.FileName = file;
			}

			mGroup = null;
		}

		public static void LoadDialog( FolderBrowserDialog dialog, String name )
		{
			mGroup = "Dialog " + name;

			String folder = GetString( "Folder" );

			if ( folder != null )
				dialog.SelectedPath = folder;

			mGroup = null;
		}


		// Store window details :)

		public static void SaveWindow( Form window, String name )
		{
			mGroup = "Window " + name;

			if ( window == null || !window.Visible )
			{
				// -2 marks a window that was null or hidden; LoadWindow restores a position only
				// when Left is 0 or more.
				SaveNumber( "Left", -2 );
				SaveNumber( "Top", -2 );
			}
			else
			{
				SaveNumber( "Left", window.Left );
				SaveNumber( "Top", window.Top );

				// For other border styles only the position is stored.
				if ( FormBorderStyle.Sizable == window.FormBorderStyle )
				{
					SaveNumber( "Width", window.Width );
					SaveNumber( "Height", window.Height );
				}
			}

			mGroup = null;
		}

		public static void LoadWindow( Form window, String name )
		{
			if ( window == null )
				return;

			mGroup = "Window " + name;

			if ( GetNumber( "Left" ) >= 0 )
			{
				window.Left = GetNumber( "Left" );
				window.Top = GetNumber( "Top" );

				// Width and Height are restored only when a positive width was saved.
				if ( FormBorderStyle.Sizable == window.FormBorderStyle && GetNumber( "Width" ) > 0 )
				{
					window.Width = GetNumber( "Width" );
					window.Height = GetNumber( "Height" );
				}
			}

			mGroup = null;
		}

		// Store string value

		public static void SaveString( String name, String content )
		{
			if ( null == content )
				content = "";

			try
			{
				XmlNode	group = GetGroup();
				XmlNode	element = GetEntry( group, "Setting", name );

				XmlAttribute attr = mDoc.CreateAttribute( "Value" );
				attr.Value = content;

				// Append replaces an existing Value attribute, and AppendChild on an element
				// already in the group moves it to the end; Store then rewrites the whole file for
				// this one value.
				element.Attributes.Append( attr );
				group.AppendChild( element );

				Store();
			}
			catch( Exception e )
			{
				News.Error( e.Message, "Writing Settings" );
			}
		}

		// Store number value

		public static void SaveNumber( String name, int content )
		{
			SaveString( name, content.ToString() );
		}

		// Retrieve number value

		public static int GetNumber( String name )
		{
			// Returns -1 when the setting is missing or is not an integer.
			int num = -1;

			GetNumber( name, ref num );

			return num;
		}

		public static bool GetNumber( String name, ref int val )
		{		
			String num = GetString( name );

			if ( num == null )
				return false;

			try
			{
				val = Int32.Parse( num );
			}
			catch
			{
				return false;
			}

			return true;
		}

		// Retrieve string value

		public static String GetString( String name )
		{
			XmlNode	node = null;

			// With a group set, GetEntry finds or appends it, so the root fallback below applies
			// only when mGroup is null.
			if ( mGroup != null )
			{
				node = GetEntry( mDoc.DocumentElement, "Group", mGroup ); 
			}

			if ( node == null )
			{
				node = mDoc.DocumentElement;
			}

			if ( node == null )
			{
				return null;
			}

			XmlNode child = FindNode( node, name );

			if ( child == null )
			{
				return null;
			}

			XmlNode attr = child.Attributes.GetNamedItem( "Value" );

			if ( attr == null )
			{
				return null;
			}

			return attr.Value;
		}

		/// <summary>
		/// Uses the same lookup as the other overload, but reports a miss through the return value
		/// and leaves val unchanged.
		/// </summary>
		public static bool GetString( string name, ref string val )
		{
			XmlNode	node = null;

			if ( mGroup != null )
				node = GetEntry( mDoc.DocumentElement, "Group", mGroup ); 

			if ( node == null )
				node = mDoc.DocumentElement;

			if ( node == null )
				return false;

			XmlNode child = FindNode( node, name );

			if ( child == null )
				return false;

			XmlNode attr = child.Attributes.GetNamedItem( "Value" );

			if ( attr == null )
				return false;

			val = attr.Value;

			return true;
		}

		// Retrieve boolean value

		public static bool GetBool( string name, ref bool result )
		{
			string val = GetString( name );

			if ( val == null )
				return false;

			// The test ignores case, so the "True" written by bool.ToString reads back as true;
			// any other text gives false, yet the method still returns true.
			result = ( "true" == val.ToLower() );

			return true;
		}

		// Remove settings entry

		public static void RemoveEntry( String name )
		{
			XmlNode	node = null;

			if ( mGroup != null )
			{
				node = GetEntry( mDoc.DocumentElement, "Group", mGroup ); 
			}

			if ( node == null )
			{
				node = mDoc.DocumentElement;
			}

			if ( node == null )
			{
				return;
			}

			// GetEntry appends a missing entry first, so removing it leaves the setting list as it
			// was.
			XmlNode child = GetEntry( node, "Setting", name );

			if ( child == null )
			{
				return;
			}

			node.RemoveChild( child );
		}

		// Clear all the settings :)

		public static void ClearSettings()
		{
			// RemoveAll also drops the root's attributes; the empty root stays in memory, so the
			// next save writes a new file.
			mDoc.DocumentElement.RemoveAll();

			System.IO.File.Delete( mXmlPath );
		}

		//-----------------------//
		//      HELPER FUNCS     //
		//-----------------------//

		// Initialize Document

		private static void CreateNew()
		{
			// The root is written to disk at once, so the file exists after the first start.
			XmlElement root = mDoc.CreateElement( "Settings" );

			mDoc.AppendChild( root );

			Store();
		}

		// Store the XML file

		private static void Store()
		{
			// Writes UTF-16 text and replaces the file.
			XmlTextWriter writer = new XmlTextWriter( mXmlPath, Encoding.Unicode );

			writer.Formatting = Formatting.Indented;

			mDoc.WriteTo( writer );

			writer.Close();
		}

		// Retrieve entry belonging to a certain group

		private static XmlNode GetGroup()
		{
			if ( mGroup != null )
				return GetEntry( mDoc.DocumentElement, "Group", mGroup );

			return mDoc.DocumentElement;
		}

		private static XmlNode GetEntry( XmlNode root, string type, string name )
		{
			if ( root == null )
				return null;

			// The lookup uses the Name attribute alone, so type matters only when a new element is
			// created.
			XmlNode element = FindNode( root, name );

			if ( element != null )
				return element;

			element = mDoc.CreateElement( type );
			
			((XmlElement)element).SetAttribute( "Name", name );

			return root.AppendChild( element );
		}

		// Find node

		private static XmlNode FindNode( XmlNode root, string name )
		{
			if ( root == null )
				return null;

			// Matches any child, Group or Setting, whose Name attribute equals name exactly; the
			// first match wins.
			foreach ( XmlNode xn in root.ChildNodes )	
				foreach ( XmlAttribute xa in xn.Attributes )	
					if ( "Name" == xa.Name && name == xa.Value )
						return xn;

			return null;
		}
	}
}
