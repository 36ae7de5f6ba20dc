using System;

namespace QuariRix
{
	// Tag information of a music file; "" and 0 when the tag lacks them

	public class Mp3File
	{
		public string ArtistName = "";
		public string SongTitle = "";
		public int Duration = 0;		// seconds
	}

	// Reads mp3, ogg and wma tags through TagLibSharp

	public class Mp3Reader
	{
		public static Mp3File ReadID3Tags( string path )
		{
			Mp3File mp3 = new Mp3File();

			try
			{
				using ( TagLib.File file = TagLib.File.Create( path ) )
				{
					Mp3File read = new Mp3File();
					read.ArtistName = file.Tag.FirstPerformer ?? "";
					read.SongTitle = file.Tag.Title ?? "";
					read.Duration = (int)file.Properties.Duration.TotalSeconds;
					mp3 = read;
				}
			}
			catch ( Exception )
			{
				// unreadable tags count as none
			}

			return mp3;
		}
	}
}
