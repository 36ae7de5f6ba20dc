/*
 * Builds tree views of music folders and files from FileSystemInfo lists. FillTree reads a flat
 * list in which each directory opens a folder node for the files after it, AddMixed walks real
 * directories recursively, and AddFileNames adds loose paths; all of them end in AddFile, which
 * picks the caption and the icon. Nothing here resets FolderNames or SongCount, so they accumulate
 * across calls.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Text.RegularExpressions;

namespace QuariRix
{
	public class Lister
	{
		public	delegate void	ProgressHandler( int percentage );
		public event ProgressHandler	Progress;

		/// <summary>
		/// Checks direct children only, comparing the text exactly and case-sensitively.
		/// </summary>
		public static bool NodeExists( string name, TreeNodeCollection nodes )
		{
			foreach ( TreeNode node in nodes )
				if ( node.Text == name )
					return true;
			return false;
		}

		public static void AddMissing( string name, TreeNodeCollection nodes )
		{
			if ( !NodeExists( name, nodes ) )
			{
				TreeNode node = new TreeNode( name, (int)tIcon.Missing, (int)tIcon.Missing );
				nodes.Add( node );
			}
		}

		public ArrayList FolderNames = new ArrayList();
		/// <summary>
		/// Counts the existing files that AddFile adds; missing files are skipped.
		/// </summary>
		public int SongCount = 0;

		private string _InfoTypes = "\\.mp3$|\\.wma$|\\.ogg$";

		private FileCollector _Fc = null;

		public Lister( string fileTypeList )
		{
			_Fc = new FileCollector( fileTypeList );
		}

		/// <summary>
		/// With scanTags, the tag artists of a folder's files merge into one suggestion: the first
		/// non-empty artist is kept, and a different one (ignoring case) becomes "Various", which
		/// stops further comparison. Example: "Beatles" then "beatles" keeps "Beatles"; a later
		/// "Stones" gives "Various".
		/// </summary>
		public void FillTree( ArrayList infos, TreeView tree, bool scanTags )
		{
			TreeNode current = null;
			string suggestion = null;
			int	  i = 0;

			// Files before the first directory land in this root collection; Clear empties the
			// same collection.
			TreeNodeCollection nodes = tree.Nodes;
			tree.Nodes.Clear();

			Regex id3Matcher = new Regex( _InfoTypes, RegexOptions.IgnoreCase );
			
			try 
			{
				foreach ( FileSystemInfo info in infos )
				{
					if ( info is System.IO.DirectoryInfo )
					{
						if ( current != null )
							FinaliseFolder( current, suggestion );

						current = new TreeNode();
						current.ImageIndex = (int)tIcon.Folder;
						current.Text = info.Name;
						tree.Nodes.Add( current );
							
						nodes = current.Nodes;

						suggestion = null;
					}
					else
					{
						if ( current != null && "Various" != suggestion )
						{
							if ( scanTags && id3Matcher.IsMatch( info.Extension ) )
							{
								Mp3File mp3 = Mp3Reader.ReadID3Tags( info.FullName );
								
								if ( "" != mp3.ArtistName )
								{
									if ( suggestion == null )
										suggestion = mp3.ArtistName;

									else if ( String.Compare( suggestion, mp3.ArtistName, true ) != 0 )
										suggestion = "Various";
								}
							}	
						}

						AddFile( info, nodes, scanTags, false );
					}

					// With 4 entries this reports 25, 50, 75, 100.
					Progress( ( ++i * 100 ) / infos.Count );	
				}
			
				if ( current != null )
					FinaliseFolder( current, suggestion );
			}
			catch ( Exception ex )
			{
				// Any exception stops the walk, keeping the nodes added so far.
				News.Error( ex.Message );
			}
		}

		/// <summary>
		/// An empty folder is removed, otherwise the artist is prefixed, e.g. "Beatles - Abbey
		/// Road"; the caption goes into FolderNames in both cases.
		/// </summary>
		private void FinaliseFolder( TreeNode folderNode, string albumArtist )
		{
			if ( folderNode.GetNodeCount( false ) == 0 )
				folderNode.TreeView.Nodes.Remove( folderNode );

			else if ( albumArtist != null )
				folderNode.Text = albumArtist + " - " + folderNode.Text;
				
			FolderNames.Add( folderNode.Text );
		}

		public void AddFileNames( ArrayList files, TreeView tree )
		{
			foreach ( string fileName in files )
			{
				if ( !NodeExists( fileName, tree.Nodes ) )
				{
					FileInfo info = new FileInfo( fileName );
					if ( _Fc.Match( info ) )
						AddFile( info, tree.Nodes, false, true );
				}
			}
		}

		public void AddFolderTree( ArrayList infos, TreeView tree )
		{
			AddMixed( infos, tree.Nodes, true );
		}

		public void AddMixed( ArrayList infos, TreeNodeCollection folders, bool fullName )
		{
			foreach ( FileSystemInfo info in infos )
			{
				if ( !NodeExists( info.FullName, folders ) )
				{
					_Fc.Set();

					if ( info is System.IO.DirectoryInfo )
					{
						DirectoryInfo ds = (DirectoryInfo) info;
				
						TreeNode folder = new TreeNode();

						if ( fullName )
							folder.Text = info.FullName;
						else
							folder.Text = info.Name;

						if ( info.Exists )
						{
							folder.ImageIndex = (int)tIcon.Folder;
							folder.SelectedImageIndex = (int)tIcon.Folder;
						}
						else
						{
							folder.ImageIndex = (int)tIcon.FolderMissing;
							folder.SelectedImageIndex = (int)tIcon.FolderMissing;
						}
						folders.Add( folder );

						if ( info.Exists )
						{
							// The subfolder recursion calls Set and CollectFilesFlat on the same
							// _Fc, so this folder's files are collected only after it returns.
							AddMixed( new System.Collections.ArrayList( ds.GetDirectories() ), folder.Nodes, false );

							_Fc.CollectFilesFlat( ds.FullName );
							AddMixed( new System.Collections.ArrayList( _Fc.Files ), folder.Nodes, false );
						}
					}
					else
						AddFile( info, folders, false, false );
				}
			}
		}

		/// <summary>
		/// Missing files get the Missing icon and are not counted. For tagged types with id3 set,
		/// the caption becomes "Artist - Title" only when both tags are non-empty.
		/// </summary>
		private void AddFile( FileSystemInfo info, TreeNodeCollection parent, bool id3, bool fullName )
		{
			String displayText = info.Name;
			
			if ( fullName )
				displayText = info.FullName;
				
			TreeNode file = new TreeNode( displayText );

			// If the file doesn't exist, show very red file, and stop :)

			if ( !info.Exists )
			{
				file.ImageIndex = (int)tIcon.Missing;
				file.SelectedImageIndex = (int)tIcon.Missing;
				parent.Add( file );
				return;
			}

			// File exists, so get ID3 tags for music files :)

			Regex id3Matcher = new Regex( _InfoTypes, RegexOptions.IgnoreCase );

			if ( id3 && id3Matcher.IsMatch( info.Extension ) )
			{
				Mp3File mp3 = Mp3Reader.ReadID3Tags( info.FullName );

				if ( "" == mp3.ArtistName || "" == mp3.SongTitle )
					file.Text = displayText;

				else
					file.Text = mp3.ArtistName + " - " + mp3.SongTitle;
			}
			else
				file.Text = displayText;
	
			// Choose an icon

			tIcon icon = tIcon.Other;

			// .wav gets its own icon but its tags are never read; other extensions keep Other.
			switch ( info.Extension.ToLower() )
			{				
				case ".mp3":
					icon = tIcon.Mp3;
					break;

				case ".wma":
					icon = tIcon.Wma;
					break;
				
				case ".ogg":
					icon = tIcon.Ogg;
					break;

				case ".wav":
					icon = tIcon.Wav;
					break;
			}

			file.ImageIndex = (int)icon;
			file.SelectedImageIndex = (int)icon;
			parent.Add( file );

			++SongCount;
		}
	}
}
