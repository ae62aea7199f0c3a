/*
 * Runs removeDeadTracks on a library with one file track whose file exists, two file tracks whose
 * files were never made, and one URL track.
 */
using Xunit;
using iTuxxxListConverter.iTunes;

namespace iTuxxxListConverter.Tests
{
	public class RemoveDeadTracksTests
	{
		[Fact]
		public void DeletesFileTracksWithoutFileFromLibraryAndPlaylistsCountingEachRun()
		{
			TestLibrary lib = new TestLibrary();
			int here = lib.Track("Here"), gone = lib.Track("Gone", missing: true), radio = lib.Track("Radio", file: false), lost = lib.Track("Lost", missing: true);
			lib.Playlist(1, "Library", true, here, gone, radio, lost);
			lib.Playlist(2, "Mix", false, gone, here, lost);
			lib.Use();
			iTunesCtrl ctrl = new iTunesCtrl();
			ctrl.eProgressBarWithMSG += delegate { };

			// Only Gone and Lost count, and the URL track stays, leaving 2 tracks. Mix then keeps
			// only Here, and a second run finds nothing to delete.
			Assert.Equal(2, ctrl.removeDeadTracks());
			Assert.Equal(2, ctrl.getAllTrackCount());
			string[] tracks, extinfos;
			ctrl.getTracks(false, 2, out tracks, out extinfos);
			Assert.Equal(new[] { lib.PathOf("Here") }, tracks);
			Assert.Equal(0, ctrl.removeDeadTracks());
		}
	}
}
