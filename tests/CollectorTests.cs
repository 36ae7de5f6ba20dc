/*
 * Tests FileCollector: matching file types, listing overlapping sources once, and leaving out
 * albums with a blacklisted track, under a blacklisted folder, or holding a copy of a target
 * track. Track writes a small text file into a temporary folder.
 */
using System;
using System.IO;
using Xunit;

namespace QuariRix.Tests
{
	public class CollectorTests : Window
	{
		private string Track( string folder, string name, string content )
		{
			string path = Path.Combine( Folder( folder ), name );
			File.WriteAllText( path, content );
			return path;
		}

		[Fact]
		public void TypesIgnoreBlanksAndCaseAndAnEmptyListMatchesAll()
		{
			// Blanks, empty entries between commas and letter case are ignored, and an empty type
			// list matches any extension.
			FileCollector collector = new FileCollector( " mp3 ,, OGG " );
			Assert.True( collector.Match( new FileInfo( "a.MP3" ) ) );
			Assert.True( collector.Match( new FileInfo( "a.ogg" ) ) );
			Assert.False( collector.Match( new FileInfo( "a.wma" ) ) );
			Assert.True( new FileCollector( "" ).Match( new FileInfo( "a.wma" ) ) );
		}

		[Fact]
		public void OverlappingSourcesGiveEachTrackAndAlbumOnce()
		{
			Track( "music", "1.mp3", "a" );
			Track( "music/Album", "2.mp3", "b" );

			FileCollector collector = new FileCollector( "mp3" );
			collector.CollectFiles( Path.Combine( Root, "music" ) );
			collector.CollectFiles( Path.Combine( Root, "music/Album" ) );
			// The two sources overlap, yet the two tracks are listed once each.
			Assert.Equal( 2, collector.Files.Count );

			collector.CollectAlbums( Path.Combine( Root, "music" ) );
			collector.CollectAlbums( Path.Combine( Root, "music/Album" ) );
			// Scanning both overlapping sources still gives a single album.
			Assert.Single( collector.Albums );
		}

		[Fact]
		public void AlbumsHoldingABlacklistedOrCopiedTrackAreLeftOut()
		{
			string black = Track( "music/Black", "1.mp3", "a" );
			Track( "music/BlackFolder", "2.mp3", "b" );
			Track( "music/Copied", "3.mp3", "c" );
			Track( "music/Kept", "3.mp3", "other size" );
			Track( "music/NoMusic", "4.txt", "d" );
			Track( "target/Album", "3.mp3", "c" );

			FileCollector collector = new FileCollector( "mp3" );
			collector.Blacklist.Add( black );
			collector.Blacklist.Add( Path.Combine( Root, "music/BlackFolder" ) );
			collector.GetFingerprints( Path.Combine( Root, "target" ) );
			// A target folder that does not exist adds nothing and raises nothing.
			collector.GetFingerprints( Path.Combine( Root, "missing" ) );
			collector.CollectAlbums( Path.Combine( Root, "music" ) );

			Assert.Single( collector.Albums );
			// Black holds a blacklisted file, BlackFolder is blacklisted itself, Copied matches
			// the target's track, and NoMusic has no mp3. Kept's 3.mp3 shares the target's name
			// but not its content, so only Kept stays.
			Assert.Equal( "Kept", ( (DirectoryInfo)collector.Albums[0] ).Name );
		}
	}
}
