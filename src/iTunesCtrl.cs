/*
 * Wraps the iTunesLib COM application. Each query creates the application object on demand through
 * connectiTunes, walks the library source's playlists, and frees the object with disconnect in a
 * finally block or on error. getPlayListInfo lists playlist IDs and names, getTracks returns a
 * playlist's file paths with matching #EXTINF lines, and the count methods report sizes.
 * removeDeadTracks deletes library file tracks whose location is empty, reporting progress through
 * eProgressBarWithMSG and the taskbar helper.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;

namespace iTuxxxListConverter.iTunes
{
	public class iTunesCtrl
	{
		/// <summary>
		/// Shared COM object: null means not connected. connectiTunes creates it and disconnect
		/// releases it.
		/// </summary>
		iTunesLib.IiTunes iTunesApp = null;

		public delegate void ProgressBarEventHandlerWithMSG(int unit,string msg);
		/// <summary>
		/// Raised with 0 and a message to start a phase, and with 1 to advance one step.
		/// </summary>
		public event ProgressBarEventHandlerWithMSG eProgressBarWithMSG;

		//曲削除数
		public int deletedTracks = 0;

		//プレイリスト名
		private String MUSICLISTNAME = "ミュージック";

		//チェックされたアイテムのみかどうか
		private bool myChecked = true;
		/// <summary>
		/// True by default; while set, getTracks skips tracks that are not enabled.
		/// </summary>
		public bool CheckedOnly { get { return myChecked; } set { myChecked = value; } }

		//iTunesLibClassを作成
		private void connectiTunes()
		{
			if (iTunesApp == null)
			{
				iTunesApp = new iTunesLib.iTunesAppClass();
			}
		}

		public iTunesCtrl()
		{

		}

		public void disconnect()
		{
			if (iTunesApp != null)
			{
				// FinalReleaseComObject drops the wrapper's reference count to zero at once. The
				// field is then cleared, so the next connectiTunes makes a new object.
				if (Marshal.IsComObject(iTunesApp)) Marshal.FinalReleaseComObject(iTunesApp);
				iTunesApp = null;
			}
			System.GC.Collect();
		}


		/// <summary>
		/// Playlist情報を返す
		/// </summary>
		/// <param name="blnMusiclist">Music(自動追加されるプレイリスト含む)を含む</param>
		/// <param name="intPlayListIDs"></param>
		/// <param name="strPlayListNames"></param>
		/// <returns></returns>
		public bool getPlayListInfo(bool blnLibrary,bool blnMusiclist, ref int[] intPlayListIDs, ref string[] strPlayListNames)
		{
			ArrayList ayrPlaylistIDs = new ArrayList();
			ArrayList ayrPlaylistNames = new ArrayList();
			try
			{
				connectiTunes();
				iTunesLib.IITPlaylistCollection iTPlaylistCol = iTunesApp.LibrarySource.Playlists;
				foreach (iTunesLib.IITPlaylist iTPlaylist in iTPlaylistCol)
				{
					//Playlist(Distributed含む)
					if (iTPlaylist.Kind == iTunesLib.ITPlaylistKind.ITPlaylistKindUser)
					{
						if (iTPlaylist.Name == MUSICLISTNAME && !blnMusiclist)
						{
							continue;
						}
					}else if(iTPlaylist.Kind == iTunesLib.ITPlaylistKind.ITPlaylistKindLibrary && !blnLibrary){
						continue;
					}
					ayrPlaylistIDs.Add(iTPlaylist.playlistID);
					ayrPlaylistNames.Add(iTPlaylist.Name);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				disconnect();
			}
			//結果をコレクションから配列に格納
			intPlayListIDs = (int[])ayrPlaylistIDs.ToArray(typeof(int));
			strPlayListNames = (string[])ayrPlaylistNames.ToArray(typeof(string));
			//結果を返す
			return true;
		}

		/// <summary>
		/// IDを指定してプレイリストに含まれるPath一覧と
		/// タグから取得した#EXTINF形式のString一覧を返す
		/// </summary>
		/// <param name="ID"></param>
		/// <param name="strTracks"></param>
		/// <param name="strExtinfos"></param>
		/// <returns></returns>
		public bool getTracks(bool mode,int ID, out string[] strTracks , out String[] strExtinfos)
		{
			ArrayList ayrTrackPaths = new ArrayList();
			ArrayList ayrExtinfos = new ArrayList();
			StringBuilder sbExtinfo = new StringBuilder();
			try
			{
				connectiTunes();
				iTunesLib.IITPlaylistCollection iTPlaylistCol = iTunesApp.LibrarySource.Playlists;
				foreach (iTunesLib.IITPlaylist iTPlaylist in iTPlaylistCol)
				{
					string strTitle;
					string strArtist;
					string strDurationSEC;
					string strPath;
					if (iTPlaylist.playlistID == ID)
					{
						foreach (iTunesLib.IITTrack iTTrack in iTPlaylist.Tracks)
						{
							// Raised without a null check, once per track before any filtering, so
							// a handler must be attached before calling.
							eProgressBarWithMSG(1,null);		//ProgressBar

							//チェックされたSongのみかどうかの判定
							if (CheckedOnly && !iTTrack.Enabled) continue;

							//Song以外はスキップ
							if (iTTrack.Kind != iTunesLib.ITTrackKind.ITTrackKindFile) continue;
							iTunesLib.IITFileOrCDTrack iTFCTrack = (iTunesLib.IITFileOrCDTrack)iTTrack;
							
							//PathをArrayListに格納
							//iTunesAppのネットワークPALY機能で流している曲はLocationがNULL
							//(Track削除はされていない)
							strPath = iTFCTrack.Location;
							// Tracks played over the network have no Location; they still add an
							// empty path, so the paths stay aligned with the info lines.
							if (strPath == null) strPath = "";
							ayrTrackPaths.Add(strPath);

							if (mode)
							{
								//Extinfo用のString作成
								strTitle = iTFCTrack.Name;
								if (strTitle == null) strTitle = "";
								strArtist = iTFCTrack.Artist;
								if (strArtist == null) strArtist = "";

								//NULL許容型で受け取る
								int? intDuration = iTFCTrack.Duration;
								if (!intDuration.HasValue) intDuration = 0;
								strDurationSEC = intDuration.ToString();

								// An empty artist is replaced by the file name. Example: a track
								// with Duration 185 becomes #EXTINF:185,Artist - Title, the form
								// FormatExtInfo2 parses.
								if (strArtist == "") strArtist = System.IO.Path.GetFileName(strPath);
								if (strArtist == null) strArtist = "";
								sbExtinfo.Length = 0;	
								sbExtinfo.Append("#EXTINF:");
								sbExtinfo.Append(strDurationSEC);
								sbExtinfo.Append(",");
								sbExtinfo.Append(strArtist.Trim());
								sbExtinfo.Append(" - ");
								sbExtinfo.Append(strTitle.Trim());
								ayrExtinfos.Add(sbExtinfo.ToString());	
							}
						}
						// Only the first playlist with this ID is read. On success the connection
						// stays open, and a later call reuses it.
						break;
					}
				}
			}
			catch (Exception ex)
			{
				disconnect();
				throw ex;
			}

			//結果をコレクションから配列に格納
			strTracks = (string[])ayrTrackPaths.ToArray(typeof(string));
			// With mode false the info array comes back empty, while the paths are still filled.
			strExtinfos = (string[])ayrExtinfos.ToArray(typeof(string));
			return true;
		}

		/// <summary>
		/// IDを指定してプレイリスト内の楽曲数を返す
		/// </summary>
		/// <param name="ID"></param>
		/// <returns></returns>
		public int getTrackCount(int ID)
        {
			int intTracksCount = 0;
			try
            {
				connectiTunes();
				iTunesLib.IITPlaylistCollection iTPlaylistCol = iTunesApp.LibrarySource.Playlists;
				foreach (iTunesLib.IITPlaylist iTPlaylist in iTPlaylistCol)
				{
					if (iTPlaylist.playlistID == ID)
                    {
						// The count stays 0 if no playlist has the ID.
						intTracksCount = iTPlaylist.Tracks.Count;
						break;
                    }
				}
            }
			catch(Exception ex)
            {
				disconnect();
				throw ex;
            }
			return intTracksCount;
        }
		/// <summary>
		/// プレイリスト内のトラック全体の数を取得
		/// </summary>
		/// <returns></returns>
		public int getAllTrackCount()
        {
			iTunesLib.IITLibraryPlaylist iTLibraryPlaylist;
			try
			{
				connectiTunes();
			    iTLibraryPlaylist = iTunesApp.LibraryPlaylist;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				disconnect();
			}
			return iTLibraryPlaylist.Tracks.Count;
        }
		public int removeDeadTracks()
		{
			int intCount = 0;
			string strMsg = "RemoveDeadTracks実行中...";
			string title = null;
			this.deletedTracks = 0;
			if (eProgressBarWithMSG != null) eProgressBarWithMSG(0, strMsg);		//ProgressBar
			MyTaskbarManager.ClearProgress();
			try
			{
				connectiTunes();
				iTunesLib.IITLibraryPlaylist iTLibraryPlaylist = iTunesApp.LibraryPlaylist;
				intCount = iTLibraryPlaylist.Tracks.Count;
				// Walks play-order positions from the last down to 1, so deleting a track does not
				// shift the positions still to visit.
				while (intCount != 0)
				{
					iTunesLib.IITTrack iTTrack= iTLibraryPlaylist.Tracks.get_ItemByPlayOrder(intCount);
					if (iTTrack.Kind == iTunesLib.ITTrackKind.ITTrackKindFile)
					{
						iTunesLib.IITFileOrCDTrack iTfCTrack = (iTunesLib.IITFileOrCDTrack)iTTrack;
						// A file track with no location is treated as dead and deleted. Progress
						// is reported for every file track, together with the name of the last
						// deleted track.
						if (iTfCTrack.Location == null || iTfCTrack.Location == "")
						{
							title = iTfCTrack.Name;
							iTfCTrack.Delete();
							this.deletedTracks += 1;
						}
						if (eProgressBarWithMSG != null) eProgressBarWithMSG(1, strMsg + title);		//ProgressBar
					}
					intCount -= 1;
					// The total is re-read at each step, so it shrinks as tracks are deleted.
					// Example: 100 tracks and no deletions give 1 of 100 after the first step.
					MyTaskbarManager.SetProgressNormalValue(iTLibraryPlaylist.Tracks.Count - intCount, iTLibraryPlaylist.Tracks.Count);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				disconnect();
			}
			// Returns the number of deleted tracks, which is also kept in deletedTracks.
			return this.deletedTracks;
		}

	}
}
