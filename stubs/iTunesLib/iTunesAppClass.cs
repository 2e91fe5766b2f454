// Stand-in for iTunes' COM type library (iTunesLib): iTunes is a host program that can't run here.
// The library comes from the tab-separated text file named by ITUNES_LIBRARY (see README.md).
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace iTunesLib
{
	public class iTunesAppClass : IiTunes
	{
		// The running iTunes keeps its library between connections; so does this process.
		private static string strLoadedPath;
		private static Library loadedLibrary;

		private Library library;

		/// <summary>
		/// The real iTunesAppClass starts or connects to the iTunes application. This stub instead
		/// reads the library from the file named by ITUNES_LIBRARY, throws COMException when that
		/// variable is unset, and reuses the parsed library for as long as the path stays the same.
		/// </summary>
		public iTunesAppClass()
		{
			string strPath = Environment.GetEnvironmentVariable("ITUNES_LIBRARY");
			if (strPath == null || strPath == "")
			{
				throw new COMException("iTunes can't be started: ITUNES_LIBRARY is not set.");
			}
			if (strPath != strLoadedPath)
			{
				loadedLibrary = new Library(strPath);
				strLoadedPath = strPath;
			}
			library = loadedLibrary;
		}

		public IITSource LibrarySource
		{
			get { return library; }
		}

		public IITLibraryPlaylist LibraryPlaylist
		{
			get
			{
				foreach (Playlist _Playlist in library.aryPlaylists)
				{
					if (_Playlist.Kind == ITPlaylistKind.ITPlaylistKindLibrary)
					{
						return _Playlist;
					}
				}
				return null;
			}
		}
	}

	internal class Library : IITSource
	{
		public ArrayList aryPlaylists = new ArrayList();
		// Every track once, in file order; the Library playlist holds this very list.
		private ArrayList aryTracks = new ArrayList();

		public Library(string strPath)
		{
			Hashtable tblTracks = new Hashtable();
			Playlist _Playlist = null;
			foreach (string strLine in File.ReadAllLines(strPath, Encoding.UTF8))
			{
				if (strLine.Trim() == "" || strLine.StartsWith("#"))
				{
					continue;
				}
				string[] aryField = strLine.Split('\t');
				if (aryField[0] == "Library" || aryField[0] == "User")
				{
					bool blnLibrary = aryField[0] == "Library";
					_Playlist = new Playlist(blnLibrary ? ITPlaylistKind.ITPlaylistKindLibrary : ITPlaylistKind.ITPlaylistKindUser,
						aryField[1], aryPlaylists.Count + 1, blnLibrary ? aryTracks : new ArrayList());
					aryPlaylists.Add(_Playlist);
					continue;
				}
				Track _Track = (Track)tblTracks[aryField[0]];
				if (_Track == null)
				{
					_Track = new Track(this, aryField[0], aryField[1], aryField[2], int.Parse(aryField[3]));
					tblTracks[aryField[0]] = _Track;
					aryTracks.Add(_Track);
				}
				if (_Playlist != null && _Playlist.Kind == ITPlaylistKind.ITPlaylistKindUser)
				{
					_Playlist.aryTracks.Add(_Track);
				}
			}
		}

		public IITPlaylistCollection Playlists
		{
			get { return new Collection(aryPlaylists); }
		}

		public void deleteTrack(Track _Track)
		{
			aryTracks.Remove(_Track);
			foreach (Playlist _Playlist in aryPlaylists)
			{
				while (_Playlist.aryTracks.Contains(_Track))
				{
					_Playlist.aryTracks.Remove(_Track);
				}
			}
		}
	}

	internal class Collection : IITPlaylistCollection, IITTrackCollection
	{
		private ArrayList aryItems;

		public Collection(ArrayList items)
		{
			aryItems = items;
		}

		public int Count
		{
			get { return aryItems.Count; }
		}

		public IITTrack get_ItemByPlayOrder(int Index)
		{
			return (IITTrack)aryItems[Index - 1];
		}

		public IEnumerator GetEnumerator()
		{
			return aryItems.GetEnumerator();
		}
	}

	internal class Playlist : IITLibraryPlaylist
	{
		private ITPlaylistKind kind;
		private string strName;
		private int intID;
		public ArrayList aryTracks;

		public Playlist(ITPlaylistKind kind, string strName, int intID, ArrayList aryTracks)
		{
			this.kind = kind;
			this.strName = strName;
			this.intID = intID;
			this.aryTracks = aryTracks;
		}

		public ITPlaylistKind Kind { get { return kind; } }
		public string Name { get { return strName; } }
		public int playlistID { get { return intID; } }
		public IITTrackCollection Tracks { get { return new Collection(aryTracks); } }
	}

	internal class Track : IITFileOrCDTrack
	{
		private Library library;
		private string strLocation;
		private string strName;
		private string strAlbum;
		private int intDuration;

		public Track(Library library, string strLocation, string strName, string strAlbum, int intDuration)
		{
			this.library = library;
			this.strLocation = strLocation;
			this.strName = strName;
			this.strAlbum = strAlbum;
			this.intDuration = intDuration;
		}

		public ITTrackKind Kind
		{
			// The kind is guessed from whether the location contains "://", so only file and URL
			// kinds appear here. Real iTunes reports the kind it stores for each track, which also
			// includes CD and device tracks.
			get { return strLocation.Contains("://") ? ITTrackKind.ITTrackKindURL : ITTrackKind.ITTrackKindFile; }
		}

		// iTunes reports a file track whose file is gone with an empty location.
		public string Location
		{
			get { return (Kind == ITTrackKind.ITTrackKindURL || File.Exists(strLocation)) ? strLocation : ""; }
		}

		public string Name { get { return strName; } }
		public string Album { get { return strAlbum; } }
		public int Duration { get { return intDuration; } }

		public void Delete()
		{
			library.deleteTrack(this);
		}
	}
}
