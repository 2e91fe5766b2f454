/*
 * Checks the playlist list box and the iTunes controller against the stub library. It covers which
 * playlists show as the check boxes change, select-all, reload, and removal of tracks whose files
 * are missing.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using iTuxxxListConverter.iTunes;
using Xunit;

namespace iTuxxxListConverter.Tests
{
	public class ListTests : FormTest
	{
		[Fact]
		public void StartListsUserPlaylistsAndTheCheckBoxesAddLibraryAndMusic()
		{
			string strSong = addFile("song.mp3") + "\tSong\tAlbum\t60";
			// ミュージック is written as a User playlist, yet it stays hidden until checkMusicList is
			// checked, just as the Library playlist waits for checkLibrary.
			writeLibrary("Library\tライブラリ", "User\tミュージック", strSong, "User\tA", strSong, "User\tB");
			MainForm form = showForm();
			Assert.Equal(new string[] { "A", "B" }, items(form));
			Assert.Equal(2, selectedCount(form));

			CheckBox checkLibrary = (CheckBox)field(form, "checkLibrary");
			CheckBox checkMusicList = (CheckBox)field(form, "checkMusicList");
			checkLibrary.CheckState = CheckState.Checked;
			Assert.Equal(new string[] { "ライブラリ", "A", "B" }, items(form));
			checkMusicList.CheckState = CheckState.Checked;
			Assert.Equal(new string[] { "ライブラリ", "ミュージック", "A", "B" }, items(form));
			checkLibrary.CheckState = CheckState.Unchecked;
			checkMusicList.CheckState = CheckState.Unchecked;
			Assert.Equal(new string[] { "A", "B" }, items(form));

			((ListBox)field(form, "listPlayLists")).SetSelected(0, false);
			click(form, "btnSelectAll");
			Assert.Equal(2, selectedCount(form));

			writeLibrary("Library\tライブラリ", "User\tA", "User\tC");
			// The reload picks up the new file, because writeLibrary pointed ITUNES_LIBRARY at it.
			click(form, "btnReload");
			Assert.Equal(new string[] { "A", "C" }, items(form));
		}

		private ArrayList aryProgress = new ArrayList();

		private void progress(int arg)
		{
			aryProgress.Add(arg);
		}

		[Fact]
		public void RemoveDeadTracksDeletesMissingFilesFromEveryPlaylist()
		{
			string strLive = addFile("live.mp3");
			string strLiveTrack = strLive + "\tLive\tAlbum\t60";
			string strDeadTrack = strDir + "/dead.mp3\tDead\tAlbum\t60";
			writeLibrary("Library\tライブラリ", "User\tA", strLiveTrack, strDeadTrack, "http://example.com/radio\tRadio\t\t0",
				"User\tB", strDeadTrack, strLiveTrack);
			iTunesCtrl ctrl = new iTunesCtrl();
			ctrl.eProgressRemoveDeadTracks += new iTunesCtrl.intDelegate(progress);

			// dead.mp3 is one track listed in both A and B, so a single removal clears it from
			// both. The URL track is kept.
			Assert.Equal(1, ctrl.removeDeadTracks());
			Assert.Equal(2, aryProgress.Count);
			Assert.Equal(2, ctrl.getAllTrackCount());
			// ID 2 is A, the second playlist in file order, which keeps live and radio. ID 3 is B,
			// and only live is left in it.
			Assert.Equal(2, ctrl.getTrackCount(2));
			string[] strTracks, strExtinfos;
			ctrl.getTracks(false, 3, out strTracks, out strExtinfos);
			Assert.Equal(new string[] { strLive }, strTracks);

			// A second pass finds nothing, because the deletion stays in the shared library.
			Assert.Equal(0, ctrl.removeDeadTracks());
		}
	}
}
