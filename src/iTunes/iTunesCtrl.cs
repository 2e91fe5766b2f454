/*
 * Wraps the iTunes COM application for MainForm: listing playlists, reading a playlist's file
 * tracks as paths plus optional #EXTINF lines, counting tracks and deleting library entries with
 * no file location. Each public call connects lazily through connectiTunes and releases the COM
 * object in a finally block through disconnect, so no connection is kept between calls. Playlists
 * are identified by playlistID, which getPlayListInfo returns and getTracks and getTrackCount look
 * up by scanning the library source's playlists.
 */
using System;

using System.Collections;
using iTunesLib;
using System.IO;
using System.Text;

namespace iTuxxxListConverter.iTunes
{
	public class iTunesCtrl
	{
		public delegate void intDelegate(int arg);
		/// <summary>
		/// Raised by removeDeadTracks after each file track with a running count starting at 0.
		/// </summary>
		public event iTunesCtrl.intDelegate eProgressRemoveDeadTracks;

		private IiTunes iTunesApp;
		/// <summary>
		/// User playlist name that getPlayListInfo skips unless blnMusiclist is set.
		/// </summary>
		private string MUSICLISTNAME = "ミュージック"; //ライブラリ内のミュージックリストはこればかりはいただけない。

		public iTunesCtrl()
		{
		}

		private void connectiTunes()
		{
			// Reuses an existing connection; a new iTunesAppClass is created only after disconnect
			// has cleared the field.
			if (iTunesApp == null)
			{
				iTunesApp = new iTunesAppClass();
			}
		}

		public void disconnect()
		{
			// Releases the COM reference and forces a collection so the runtime wrapper goes away
			// at once; when never connected it only clears the field and collects.
			if (iTunesApp != null && System.Runtime.InteropServices.Marshal.IsComObject(iTunesApp))
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(iTunesApp);
			}
			iTunesApp = null;
			System.GC.Collect();
		}

		public bool getPlayListInfo(bool blnLibrary, bool blnMusiclist, ref int[] intPlayListIDs, ref string[] strPlayListNames)
		{
			ArrayList aryID = new ArrayList();
			ArrayList aryName = new ArrayList();
			IITPlaylistCollection _IITPlaylistCollection;

			try
			{
				connectiTunes();

				_IITPlaylistCollection = iTunesApp.LibrarySource.Playlists;

				// User playlists are kept except one named MUSICLISTNAME when blnMusiclist is
				// false; the library playlist is kept only when blnLibrary is true; all other
				// kinds are kept.
				foreach(IITPlaylist _Playlist in _IITPlaylistCollection) //プレイリストをセット
				{
					if (_Playlist.Kind == ITPlaylistKind.ITPlaylistKindUser) //ユーザープレイリストなら
					{
						//通常リストでミュージックという名前だったら取得しない
						if (_Playlist.Name.Equals(MUSICLISTNAME) && !blnMusiclist)
						{
							continue;
						}
					}
					else if (_Playlist.Kind == ITPlaylistKind.ITPlaylistKindLibrary && !blnLibrary)
					{
						continue;
					}

					aryID.Add(_Playlist.playlistID);
					aryName.Add(_Playlist.Name);
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				disconnect();
			}

			// IDs and names are added in the same order, so index i of both arrays describes one
			// playlist.
			intPlayListIDs = (int[])aryID.ToArray(typeof(int));
			strPlayListNames = (string[])aryName.ToArray(typeof(String));

			
			return true;
		}

		/// <summary>
		/// Returns paths of file tracks only; a null location becomes an empty string so each file
		/// track keeps its slot and the two arrays stay aligned. strExtinfos is empty when
		/// blnExtinfo is false.
		/// </summary>
		public bool getTracks(bool blnExtinfo, int ID , out string[] strTracks , out string[] strExtinfos)
		{
			ArrayList aryTmp = new ArrayList();
			ArrayList aryExtinfosTmp = new ArrayList();
			StringBuilder sb = new StringBuilder();

			try
			{
				connectiTunes();

				string strName, strAlbum, strDuration, strLocation;
				IITTrackCollection _IITTrackCollection;
				IITPlaylistCollection _IITPlaylistCollection = iTunesApp.LibrarySource.Playlists;
				foreach(IITPlaylist _Playlist in _IITPlaylistCollection) 
				{
					if (_Playlist.playlistID == ID)
					{
						_IITTrackCollection = _Playlist.Tracks;
						//trackをセット
						foreach(IITTrack _Track in _IITTrackCollection)
						{
							if (_Track.Kind == ITTrackKind.ITTrackKindFile)
							{
								IITFileOrCDTrack _FileTrack = (IITFileOrCDTrack)_Track;

								strLocation = _FileTrack.Location;

								if (strLocation == null)
								{
									strLocation = "";
								}
								aryTmp.Add(strLocation);
								if (blnExtinfo)
								{
									strName = _FileTrack.Name;
									if (strName == null)
									{
										strName = "";
									}
									strAlbum = _FileTrack.Album;
									if (strAlbum == null)
									{
										strAlbum = "";
									}
									// Example: duration 215, album Best and name Song give
									// #EXTINF:215,Best - Song; with no album the file name of the
									// location is used instead.
									strDuration = _FileTrack.Duration.ToString(); //総再生時間(秒)

									sb.Length = 0;
									sb.Append("#EXTINF:");
									sb.Append(strDuration);
									if (strAlbum == "")
									{
										strAlbum = Path.GetFileName(strLocation);
									}
									if (strAlbum == null)
									{
										strAlbum = "";
									}
									sb.Append(",");
									sb.Append(strAlbum.Trim());
									sb.Append(" - ");
									sb.Append(strName.Trim());
									aryExtinfosTmp.Add(sb.ToString());
								}
							}
							
						}
						// The scan stops at the first matching ID; an unknown ID yields empty
						// arrays.
						break;
					}
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				disconnect();
			}
	
			strTracks = (string[])aryTmp.ToArray(typeof(string));
			strExtinfos = (string[])aryExtinfosTmp.ToArray(typeof(String));
			return true;
		}

		public int getTrackCount(int ID)
		{
			int intCount = 0;

			try
			{
				connectiTunes();

				IITPlaylistCollection _IITPlaylistCollection = iTunesApp.LibrarySource.Playlists;
				foreach(IITPlaylist _Playlist in _IITPlaylistCollection) 
				{
					if (_Playlist.playlistID == ID)
					{
						// Counts every track, including the non-file ones that getTracks leaves
						// out.
						intCount = _Playlist.Tracks.Count;
						break;
					}
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				disconnect();
			}
			return intCount;
		}

		public int getAllTrackCount()
		{
			IITLibraryPlaylist _IITLibraryPlaylist;
			try
			{
				connectiTunes();

				_IITLibraryPlaylist = this.iTunesApp.LibraryPlaylist;
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				disconnect();
			}
			// Total tracks in the library playlist, used by MainForm as the progress maximum for
			// removeDeadTracks.
			return _IITLibraryPlaylist.Tracks.Count;
		}

		public int removeDeadTracks()
		{
			int intCount = 0, lstTrackCount = 0, i = 0;
			try
			{
				connectiTunes();

				IITLibraryPlaylist _IITLibraryPlaylist = this.iTunesApp.LibraryPlaylist;
				
				lstTrackCount = _IITLibraryPlaylist.Tracks.Count;
				// Walks positions from Count down to 1, so deleting a track only shifts positions
				// already visited.
				for(;lstTrackCount!=0;lstTrackCount--)
				{
					IITTrack _Track = _IITLibraryPlaylist.Tracks.get_ItemByPlayOrder(lstTrackCount);
					if (_Track.Kind == ITTrackKind.ITTrackKindFile)
					{
						IITFileOrCDTrack _FileTrack = (IITFileOrCDTrack)_Track;
						// A file track with a null or empty location is counted as dead and
						// deleted.
						if (_FileTrack.Location == null || _FileTrack.Location == "")
						{
							_FileTrack.Delete();
							intCount ++;
						}
						// With no handler attached the cleanup runs without reporting progress.
						if (this.eProgressRemoveDeadTracks != null)
						{
							this.eProgressRemoveDeadTracks(i++);
						}
					}
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				disconnect();
			}
			return intCount;
		}

	}
}
