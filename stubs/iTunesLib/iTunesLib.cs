// Stand-in for iTunes' COM type library (iTunesLib): iTunes is a host program that can't run here.
// Only the types and members that src/iTunes/iTunesCtrl.cs calls.
using System.Collections;

namespace iTunesLib
{
	public enum ITPlaylistKind
	{
		ITPlaylistKindLibrary = 1,
		ITPlaylistKindUser = 2
	}

	public enum ITTrackKind
	{
		ITTrackKindFile = 1,
		ITTrackKindURL = 3
	}

	public interface IiTunes
	{
		IITSource LibrarySource { get; }
		IITLibraryPlaylist LibraryPlaylist { get; }
	}

	public interface IITSource
	{
		IITPlaylistCollection Playlists { get; }
	}

	public interface IITPlaylistCollection : IEnumerable
	{
	}

	public interface IITPlaylist
	{
		ITPlaylistKind Kind { get; }
		string Name { get; }
		int playlistID { get; }
		IITTrackCollection Tracks { get; }
	}

	public interface IITLibraryPlaylist : IITPlaylist
	{
	}

	public interface IITTrackCollection : IEnumerable
	{
		int Count { get; }
		IITTrack get_ItemByPlayOrder(int Index);
	}

	public interface IITTrack
	{
		ITTrackKind Kind { get; }
		void Delete();
	}

	public interface IITFileOrCDTrack : IITTrack
	{
		string Location { get; }
		string Name { get; }
		string Album { get; }
		int Duration { get; }
	}
}
