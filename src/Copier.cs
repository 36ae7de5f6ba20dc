/*
 * Copies a selection of files and folders into a target, in order. Each folder entry switches the
 * destination to a subfolder named from the lister, and Progress fires after every entry.
 */
using System;
using System.IO;
using System.Collections;

namespace QuariRix
{
	public class Copier
	{
		public	delegate void	ProgressHandler( int percentage );
		public event ProgressHandler	Progress;

		public int FileCount = 0;

		private Lister _Lister;

		public Copier( Lister lister )
		{
			_Lister = lister;
		}

		// Copy the selection in its order; an album folder gets the name the preview shows

		public void Copy( ArrayList selection, string target )
		{
			string folder = target;
			int albums = 0;
			int i = 0;

			foreach ( FileSystemInfo info in selection )
			{
				// Each folder takes the next FolderNames entry, so names must follow the folders'
				// order; files before any folder land in target itself.
				if ( info is DirectoryInfo )
					folder = Path.Combine( target, (string)_Lister.FolderNames[ albums++ ] );
				else
				{
					Directory.CreateDirectory( folder );
					( (FileInfo)info ).CopyTo( Path.Combine( folder, info.Name ), true );
					++FileCount;
				}

				// Four entries report 25, 50, 75 and 100.
				Progress( ( ++i * 100 ) / selection.Count );
			}
		}
	}
}
