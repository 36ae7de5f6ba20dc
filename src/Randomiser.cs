/*
 * Picks a random selection of files or whole albums that fits a size limit and an optional time
 * limit, and collects it in Files. Albums enter Files as the folder followed by its songs. Each
 * Randomise method resets the totals, then draws entries at random, removes each one from the
 * caller's list, and passes every file to AddFile. The run ends at the first file that no longer
 * fits. Progress reports the share of the active limit used.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace QuariRix
{
	public class Randomiser

	{
		public	delegate void	ProgressHandler( int percentage );
		public event ProgressHandler	Progress;

		private long _Size;
		private long _SizeLimit;
		private long _Time;
	
		private	Random _Random = new Random();

		private long _TimeLimit = -1;

		private Regex _Matcher = null;

		public ArrayList Files = new ArrayList();

		/// <summary>
		/// Turns "mp3, wma" into "\.mp3$|\.wma$"; an empty list leaves _Matcher null, which lets
		/// every file through.
		/// </summary>
		public Randomiser( string fileTypeList )
		{
			string[] ss = fileTypeList.Split( ',' );
			string s = "";
			foreach ( string type in ss )
			{
				if ( "" != type )
				{
					if ( "" != s )
						s += "|";

					s += "\\." + type.Trim() + "$";
				}
			}

			if ( "" != s )
				_Matcher = new Regex( s, RegexOptions.IgnoreCase );
		}
	
		// Randomise file collection
		public void RandomiseFiles( ArrayList fileInfos, int maxMB, int maxMinutes, bool scanTags )
		{
			FileInfo song = null;
			_Size = 0;
			_Time = 0;
			// Example: 700 MB gives 734,003,200 bytes; casting maxMB first keeps the product from
			// overflowing int.
			_SizeLimit = (long)maxMB * 1048576;

			_TimeLimit = -1;
			if ( maxMinutes > 0 )
				_TimeLimit = maxMinutes * 60;

			Files.Clear();

			while ( fileInfos.Count > 0 )	
			{
				song = (FileInfo) fileInfos[ _Random.Next( fileInfos.Count ) ];

				bool added = AddFile( song, scanTags );

				fileInfos.Remove( song );

				if ( !added )
					return;
			}
		}

		// Randomise album collection
		public void RandomiseAlbums( ArrayList albumInfos, int maxMB, int maxMinutes, bool scanTags )
		{
			DirectoryInfo album  = null;
			ArrayList done = new ArrayList();

			_Size = 0;
			_Time = 0;
			_SizeLimit = (long)maxMB * 1048576;

			_TimeLimit = -1;
			if ( maxMinutes > 0 )
				_TimeLimit = maxMinutes * 60;

			Files.Clear();

			while ( albumInfos.Count > 0 )	
			{
				album = (DirectoryInfo) albumInfos[ _Random.Next( albumInfos.Count ) ];
				albumInfos.Remove( album );

				if ( !done.Contains( album.FullName ) )
				{
					done.Add( album.FullName );

					// First the album folder :)

					Files.Add( album );

					// Then it's songs :)

					FileInfo[] songs = album.GetFiles();

					foreach ( FileInfo song in songs )
					{
						if ( !AddFile( song, scanTags ) )
							return;
					}
				}
			}
		}

		// Add files :)

		private bool AddFile( FileInfo song, bool scanTags )
		{
			// Non-matching files return true so the caller moves on; only a file that breaks a
			// limit returns false.
			if ( _Matcher == null || ( _Matcher.IsMatch( song.Extension ) && !Files.Contains( song.FullName ) ) )
			{
				_Size += song.Length;
				
				if ( _Size < _SizeLimit )
				{
					// Without scanTags, _Time stays 0, so the time limit never stops the run.
					if ( scanTags && -1 != _TimeLimit )
					{
						Mp3File info = Mp3Reader.ReadID3Tags( song.FullName );
						_Time += info.Duration;
					}

					if ( -1 == _TimeLimit || _Time < _TimeLimit )
					{
						Files.Add( song );
						ThrowProgress();
						return true;
					}
				}
				return false;
			}
			return true;
		}

		// Calculate and throw progress

		private void ThrowProgress()
		{
			if ( -1 != _TimeLimit )
				Progress( (int)( ( 100 * _Time ) / _TimeLimit ) );
			else
				Progress( (int)( ( 100 * _Size ) / _SizeLimit ) );
		}
	}
}
