using System;
using System.IO;
using System.Collections;

namespace QuariRix
{
	public class FileCollector
	{
		public ArrayList Files = new ArrayList();
		public ArrayList Albums = new ArrayList();
		public ArrayList Blacklist = new ArrayList();

		private ArrayList _Types = new ArrayList();
		private Hashtable _Fingerprints = new Hashtable();
		private Hashtable _Collected = new Hashtable();

		public FileCollector( string fileTypeList )
		{
			foreach ( string type in fileTypeList.Split( ',' ) )
			{
				if ( "" != type.Trim() )
					_Types.Add( "." + type.Trim().ToLower() );
			}
		}

		// An empty type list matches every file :)

		public bool Match( FileInfo info )
		{
			return _Types.Count == 0 || _Types.Contains( info.Extension.ToLower() );
		}

		// Files on the target's top level and in its album folders, by name and size

		public void GetFingerprints( string target )
		{
			DirectoryInfo root = new DirectoryInfo( target );
			if ( !root.Exists )
				return;

			AddFingerprints( root );
			foreach ( DirectoryInfo album in root.GetDirectories() )
				AddFingerprints( album );
		}

		private void AddFingerprints( DirectoryInfo folder )
		{
			foreach ( FileInfo file in folder.GetFiles() )
				_Fingerprints[ Fingerprint( file ) ] = true;
		}

		private static string Fingerprint( FileInfo file )
		{
			return file.Name + "|" + file.Length;
		}

		// Neither blacklisted nor already on the target

		private bool Allowed( FileInfo file )
		{
			return !Blacklist.Contains( file.FullName ) && !_Fingerprints.Contains( Fingerprint( file ) );
		}

		// Each file or album is collected once, even from overlapping sources

		private bool FirstTime( FileSystemInfo info )
		{
			if ( _Collected.Contains( info.FullName ) )
				return false;

			_Collected[ info.FullName ] = true;
			return true;
		}

		public void Set()
		{
			Files.Clear();
			Albums.Clear();
			_Collected.Clear();
		}

		public void CollectFiles( string folder )
		{
			DirectoryInfo dir = new DirectoryInfo( folder );

			foreach ( FileInfo file in dir.GetFiles() )
			{
				if ( Match( file ) && Allowed( file ) && FirstTime( file ) )
					Files.Add( file );
			}

			foreach ( DirectoryInfo sub in dir.GetDirectories() )
				CollectFiles( sub.FullName );
		}

		// An album folder holds files only, no subfolders

		public void CollectAlbums( string folder )
		{
			DirectoryInfo dir = new DirectoryInfo( folder );
			DirectoryInfo[] subs = dir.GetDirectories();

			foreach ( DirectoryInfo sub in subs )
				CollectAlbums( sub.FullName );

			if ( subs.Length > 0 || Blacklist.Contains( dir.FullName ) )
				return;

			bool music = false;
			foreach ( FileInfo file in dir.GetFiles() )
			{
				if ( !Allowed( file ) )
					return;

				music = music || Match( file );
			}

			if ( music && FirstTime( dir ) )
				Albums.Add( dir );
		}

		public void CollectFilesFlat( string folder )
		{
			Set();

			foreach ( FileInfo file in new DirectoryInfo( folder ).GetFiles() )
			{
				if ( Match( file ) )
					Files.Add( file );
			}
		}

		// Paths that are not folders; missing ones stay, to show as missing

		public static ArrayList FilesToList( string[] paths )
		{
			ArrayList files = new ArrayList();
			foreach ( string path in paths )
			{
				if ( !Directory.Exists( path ) )
					files.Add( path );
			}
			return files;
		}

		// Folders for the paths that are not files; missing ones stay

		public static ArrayList PathsToList( string[] paths )
		{
			ArrayList folders = new ArrayList();
			foreach ( string path in paths )
			{
				if ( !File.Exists( path ) )
					folders.Add( new DirectoryInfo( path ) );
			}
			return folders;
		}
	}
}
