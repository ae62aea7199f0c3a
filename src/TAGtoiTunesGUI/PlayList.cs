/*
 * Keeps a playlist as three index-aligned lists: file paths, extended info lines and played flags,
 * which adds, deletes, swaps and sorts update together. openPlayList fills them from an M3U file,
 * and the save methods write them back with absolute or relative paths. Both loading and saving
 * reset Changed, which adds, deletes, swaps, sorts and ClearList set. Playback is driven by
 * intNowPlayIndex: getFile, getNextFile and getPreviousFile move it in order, or in random mode
 * through the played flags, and repeat decides whether the end wraps around. FormatExtInfo2 turns
 * an info line into display text and also serves as the sort key.
 */
using System;
using System.Collections;
using System.IO;

using System.Text;
using renzoku4.IO;

namespace renzoku4
{
	public class PlayList
	{
		/// <summary>
		/// Path of the last playlist opened or saved; the parameterless savePlayList writes back to
		/// it.
		/// </summary>
		private string listfile = "";

		public const string M3U_HEAD = "#EXTM3U";
		public const string EXTINFO_HEAD = "#EXTINF:";
		public const string EXTINFO_M_HEAD = "#EXTINFO_M:";
		public const string INFO_HEAD = "#";

		private bool repeat = false;
		public bool Repeat { get { return repeat; } set { repeat = value;} }

		private bool one = false;
		public bool One { get { return one; } set { one = value; } }

		private bool random = false;
		public bool Random { get { return random; } set { random = value; } }

		private System.Random rnd = new System.Random();

		/// <summary>
		/// Entry i of each of these three lists describes the same track, so they must keep the
		/// same length and order.
		/// </summary>
		private ArrayList FilePath = ArrayList.Synchronized(new ArrayList());
		private ArrayList ExtInfo = ArrayList.Synchronized(new ArrayList());
		private ArrayList PlayedIndex = ArrayList.Synchronized(new ArrayList());

		/// <summary>
		/// Index of the current track. It is public, and navigation, Exchange and sortList change
		/// it; getFile(int) resets it to 0 when asked for an index past the end.
		/// </summary>
		public int intNowPlayIndex = 0;

		private bool changed = false;

		/// <summary>
		/// リストの要素数を返す
		/// </summary>
		public int Count {
			get{
				return FilePath.Count;
			}
		}

		/// <summary>
		/// リストの変更要求状態を返す。
		/// </summary>
		public bool Changed {
			get{
				return this.changed;
			}
		}

		/// <summary>
		/// 現在表示されているリストファイルの名前を返す
		/// </summary>
		public string ListFile {
			get { return this.listfile; }
		}

		/// <summary>
		/// プレイリストファイルを開く
		/// </summary>
		/// <param name="strPath"></param>
		/// <returns>開いた結果</returns>
		public bool openPlayList(string strPath)
		{
			bool bResult;
			if (!(File.Exists(strPath)))
			{
				this.ClearList();
				bResult = false;
			}
			else
			{
				this.ClearList();
				try
				{
					using (System.IO.StreamReader streamreader = new System.IO.StreamReader(strPath, System.Text.Encoding.Default))
					{
						string sReadLine;
						bool blnSlip = false;
						// Blank lines are skipped, and lines not starting with # are paths. An
						// #EXTINF or #EXTINFO_M line is kept only if no info line has been taken
						// since the last path, so a second info line before the same path is
						// dropped. Other # lines, including the header, are ignored.
						while ((sReadLine = streamreader.ReadLine()) != null)
						{
							if (sReadLine == "")
								continue;

							if (!sReadLine.StartsWith(INFO_HEAD)){
								//パスが相対パスの場合絶対パスに変換
								if (!System.IO.Path.IsPathRooted(sReadLine))
								{
									// A relative entry is resolved against the playlist file's
									// folder through GetAbsolutePath.
									sReadLine = PathUtil.GetAbsolutePath(strPath, sReadLine);
								}
								// An info line read just before leaves ExtInfo one ahead, so
								// addFile finds the counts equal; a path with no info line gets an
								// empty one padded in.
								this.addFile(sReadLine);
								blnSlip = false;
							}
							else if ((sReadLine.StartsWith(EXTINFO_HEAD) || sReadLine.StartsWith(EXTINFO_M_HEAD)) && !blnSlip)
							{
								this.addExtinfo(sReadLine);
								blnSlip = true;
							}
						}
						streamreader.Close();
						bResult = true;
					}
				}
				catch(Exception ex)
				{
					// After a read error the list may be partly filled, and ListFile and Changed
					// are not updated.
					System.Windows.Forms.MessageBox.Show("openPlayList"+ex.ToString());
					return false;
				}
			}
			// A missing file also reaches here: the list has been emptied, ListFile points at the
			// missing path and the result is false.
			changed = false;
			this.listfile = strPath;
			return bResult;
		}

		/// <summary>
		/// プレイリストファイルを保存する
		/// </summary>
		/// <returns>保存の成否</returns>
		public bool savePlayList()
		{
			return this.savePlayList(this.listfile);
		}

		/// <summary>
		/// 指定したパスにプレイリストファイルを保存する
		/// </summary>
		/// <param name="strPath">プレイリストファイルの保存パス</param>
		/// <returns>保存の成否</returns>
		public bool savePlayList(string strPath)
        {
			return this.savePlayList(strPath, System.Text.Encoding.Default);
		}

		public bool savePlayList(string strPath, Encoding enc)
		{
			bool blnResult = false;
			try
			{
				using (System.IO.StreamWriter streamwriter = new System.IO.StreamWriter(strPath, false, enc))
				{
					streamwriter.WriteLine(M3U_HEAD);
					for (int i = 0; i < this.Count; i++)
					{
						// Empty info writes nothing, so a track without tags becomes just its path
						// line.
						if (this.getExtinfo(i) != "")
						{
							streamwriter.WriteLine(this.getExtinfo(i));
						}
						streamwriter.WriteLine(this.getFile(i));
					}
					streamwriter.Close();
				}
				changed = false;
				this.listfile = strPath;
				blnResult = true;
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.ToString());
				blnResult = false;
			}
			return blnResult;
		}

		/// <summary>
		/// 指定したパスにプレイリストファイルを「相対パス」で保存する
		/// </summary>
		/// <param name="strPath">プレイリストファイルの保存パス</param>
		/// <returns>保存の成否</returns>
		public bool savePlayListRelative(string strPath)
		{
			return this.savePlayListRelative(strPath, System.Text.Encoding.Default);

		}

		/// <summary>
		/// 指定したパスにプレイリストファイルを「相対パス」で保存する
		/// </summary>
		/// <param name="strPath">プレイリストファイルの保存パス</param>
		/// <param name="enc">プレイリストファイルのエンコーディング</param>
		/// <returns>保存の成否</returns>
		public bool savePlayListRelative(string strPath, Encoding enc)
        {
			bool blnResult = false;
			try
			{
				using (System.IO.StreamWriter streamwriter = new System.IO.StreamWriter(strPath, false, enc))
				{
					streamwriter.WriteLine(M3U_HEAD);
					for (int i = 0; i < this.Count; i++)
					{
						if (this.getExtinfo(i) != "")
						{
							streamwriter.WriteLine(this.getExtinfo(i));
						}
						//書き出すときに相対パス ver φ(2007/11/24)
						string strRelativePath;
						try
						{
							// The path is made relative to the folder that will hold the playlist;
							// a path on another root raises ArgumentException and is written
							// absolute instead.
							strRelativePath = renzoku4.IO.PathUtil.PathAbsoluteRelative(Path.GetDirectoryName(strPath), this.getFile(i));
						}
						catch(System.ArgumentException)
						{
							strRelativePath = this.getFile(i);
						}
						streamwriter.WriteLine(strRelativePath);
					}
					streamwriter.Close();
				}
				changed = false;
				this.listfile = strPath;
				blnResult = true;
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.ToString());
				blnResult = false;
			}
			return blnResult;
		}

		/// <summary>
		/// 現在の再生パスを返す
		/// </summary>
		/// <returns>現在の再生パス</returns>
		public string getFile()
		{
			// In random mode, reading the current file consumes a random pick, which moves the
			// index and marks that track played.
			if (!random)
			{
				return this.getFile(intNowPlayIndex);
			}
			else
			{
				return this.getNextFile();
			}
		}

		/// <summary>
		/// 指定したインデックスの再生パスを返す
		/// </summary>
		/// <param name="intIndex"></param>
		/// <returns></returns>
		public string getFile(int intIndex)
		{
			string stPlayPath = "";
			// An index past the end falls back to the first track and moves intNowPlayIndex there;
			// an empty list gives an empty string.
			if (FilePath.Count - 1 >= intIndex)
				stPlayPath = (string)FilePath[intIndex];
			else if (FilePath.Count > 0)
			{
				intNowPlayIndex = 0;
				stPlayPath = (string)FilePath[intNowPlayIndex];
			}
			return stPlayPath;
		}

		/// <summary>
		/// FilePathに指定したStringを追加する
		/// </summary>
		/// <param name="strPath"></param>
		/// <returns></returns>
		public bool addFile(string strPath)
		{
			this.FilePath.Add(strPath);
			this.PlayedIndex.Add(false);
			// Example: if ExtInfo holds 3 entries when FilePath grows to 4, an empty info is
			// appended. Any other mismatch shows a message box and returns false, with the path
			// and played flag already added.
			if (this.FilePath.Count != this.ExtInfo.Count )
			{
				if(this.FilePath.Count == this.ExtInfo.Count + 1)
				{
					this.addExtinfo("");
				}
				else
				{
					System.Windows.Forms.MessageBox.Show("致命的エラー");
					return false;
				}
			}
			this.changed = true;
			return true;
		}

		/// <summary>
		/// FilePathの指定したインデックスの値を変更する
		/// </summary>
		/// <param name="i">FilePathのインデックス</param>
		/// <param name="strPath">インデックスで指定された領域に格納される値</param>
		/// <returns></returns>
		public bool setFile(int i, string strPath)
		{
			// Only the path changes; the info line and played flag at i stay as they were.
			this.FilePath[i] = strPath;
			this.changed = true;
			return true;
		}


		/// <summary>
		/// 指定したインデックスの値をリストから削除する
		/// </summary>
		/// <param name="intIndex"></param>
		/// <returns></returns>
		public bool delFile(int intIndex)
		{
			this.FilePath.RemoveAt(intIndex);
			this.PlayedIndex.RemoveAt(intIndex);
			this.ExtInfo.RemoveAt(intIndex);
			this.changed = true;
			return true;
		}

		public bool delFile(int intIndex, bool flag)
		{
			if (flag)
			{
				// With flag set, the file on disk is first deleted through the shell, with undo
				// allowed and no confirmation prompt. A non-zero result returns false and leaves
				// the list untouched.
				SHFile.SHFILEOPSTRUCT SFOstruct = new SHFile.SHFILEOPSTRUCT();
				SFOstruct.wFunc = SHFile.FOFunc.FO_DELETE;	//ファイルを削除
				// The shell expects the list of names to end with a double null.
				SFOstruct.pFrom = (string)this.FilePath[intIndex] + '\0' + '\0';
				SFOstruct.pTo = null;
				SFOstruct.fFlags = SHFile.FOFlags.FOF_ALLOWUNDO |		//元へ戻す機能をサポート
								SHFile.FOFlags.FOF_NOCONFIRMATION;	//[いいえ] [はい]ボタン等を表示しない
				SFOstruct.fAnyOperationsAborted = false;
				SFOstruct.hNameMappings = System.IntPtr.Zero;

				int iRet = SHFile.SHFileOperation(ref SFOstruct);
				if (iRet != 0)
				{
					return false;
				}
			}
			this.FilePath.RemoveAt(intIndex);
			this.PlayedIndex.RemoveAt(intIndex);
			this.ExtInfo.RemoveAt(intIndex);
			this.changed = true;
			return true;
		}


		/// <summary>
		/// ExtInfoから指定したインデックスの値を返す
		/// </summary>
		/// <param name="intIndex"></param>
		/// <returns></returns>
		public string getExtinfo(int intIndex)
		{
			string extinfo = "";
			// An index past the end gives an empty string instead of throwing.
			if (this.ExtInfo.Count - 1 >= intIndex)
			{
				extinfo = (string)this.ExtInfo[intIndex];
			}
			return extinfo;
		}

		/// <summary>
		/// ExtInfoに指定したStringを追加する
		/// </summary>
		/// <param name="extinfo"></param>
		/// <returns></returns>
		public bool addExtinfo(string extinfo)
		{
			this.ExtInfo.Add(extinfo);
			return true;
		}

		/// <summary>
		/// ExtInfoから指定したインデックスの値を変更する
		/// </summary>
		/// <param name="i"></param>
		/// <param name="extinfo"></param>
		/// <returns></returns>
		public bool setExtinfo(int i, string extinfo)
		{
			// Unlike the other setters, this leaves Changed alone.
			this.ExtInfo[i] = extinfo;
			return true;
		}

		public string FormatExtInfo(string extinfo)
		{
			return PlayList.FormatExtInfo2(extinfo);
		}
		/// <summary>
		/// Parses #EXTINF:&lt;seconds&gt;,&lt;artist&gt; - &lt;title&gt; into "artist - title"
		/// followed by a time. Example: #EXTINF:185,Artist - Title puts the comma at 11 and the
		/// hyphen at 19. That gives title "Title", artist Substring(12, 7) trimmed to "Artist", 185
		/// seconds, and the result "Artist - Title 3:05".
		/// </summary>
		public static string FormatExtInfo2(string extinfo)
		{
			string strTime = "";
			StringBuilder sb = new StringBuilder();

			//同じ長さのHEADを参照するようにした
			int intSecIndex = 0;
			int intSec = 0;
			int intExtinfo_Index ;
			int intSecIndex2;
			// The time starts right after whichever header is present; #EXTINFO_M: is longer than
			// #EXTINF:.
			if (extinfo.StartsWith(EXTINFO_M_HEAD))
			{
				intExtinfo_Index = EXTINFO_M_HEAD.Length;
			}
			else
			{
				intExtinfo_Index = EXTINFO_HEAD.Length;
			}
			intSecIndex=extinfo.IndexOf(",");
			// Only the first hyphen after the comma separates artist from title, so a hyphen
			// inside the artist name moves the split.
			intSecIndex2 =extinfo.IndexOf("-", intSecIndex + 1);
			string strTitle;
			if (intSecIndex2 == -1)
            {
				strTitle = "";
				// With no hyphen, all the text after the comma becomes the artist. In both
				// branches intSecIndex2 is turned from a position into a length.
				intSecIndex2= extinfo.Length- intSecIndex;
			}
            else
            {
				strTitle = extinfo.Substring(intSecIndex2 + 1);
				strTitle = strTitle.Trim();
				intSecIndex2 -= intSecIndex;
			}
			string strArtist;
			try
			{
				// If the computed range falls outside the string, the numbers are shown in a
				// message box and the artist is left empty.
				strArtist = extinfo.Substring(intSecIndex + 1, intSecIndex2 - 1);
			}
			catch (System.Exception)
			{
				System.Windows.Forms.MessageBox.Show(extinfo + System.Environment.NewLine + intSecIndex.ToString() + System.Environment.NewLine + intSecIndex2.ToString());
				strArtist = "";
			}
			strArtist = strArtist.Trim();
			// A time is read only when at least one character sits between the header and the
			// comma. A non-number becomes 0, and 0 seconds adds no time text.
			if (intSecIndex >= intExtinfo_Index + 1)
			{
				try
				{
					strTime = extinfo.Substring(intExtinfo_Index, intSecIndex - intExtinfo_Index);
					intSec = int.Parse(strTime);
				}
				catch (System.Exception)
				{
					intSec = 0;
				}
			}
			sb.Append(strArtist);
			if (strTitle != "")
			{
				sb.Append(" - " + strTitle);
			}
			if (intSec != 0)
			{
				sb.Append(" " + FormatTime.ToHMSS(intSec));
			}
			return sb.ToString();
		}

		/// <summary>
		/// ２つの要素を指定して要素の交換を行う
		/// </summary>
		/// <param name="up"></param>
		/// <param name="down"></param>
		/// <returns></returns>
		public bool Exchange(int up, int down)
		{
			changed = true;
			// The current index follows the playing track to its new position.
			if (down == intNowPlayIndex)
			{
				intNowPlayIndex = up;
			}
			else if (up == intNowPlayIndex)
			{
				intNowPlayIndex = down;
			}
			Object myObject = FilePath[up];
			FilePath[up] = FilePath[down];
			FilePath[down] = myObject;

			myObject = PlayedIndex[up];
			PlayedIndex[up] = PlayedIndex[down];
			PlayedIndex[down] = myObject;

			myObject = ExtInfo[up];
			ExtInfo[up] = ExtInfo[down];
			ExtInfo[down] = myObject;

			return true;
		}

		/// <summary>
		/// プレイリストを更新する
		/// </summary>
		/// <returns></returns>
		public bool ClearList()
		{
			//リストをクリア
			this.FilePath.Clear();
			this.FilePath.TrimToSize();
			this.PlayedIndex.Clear();
			this.PlayedIndex.TrimToSize();
			this.ExtInfo.Clear();
			this.ExtInfo.TrimToSize();
			// Changed is set here, but openPlayList resets it after loading.
			this.changed = true;
			return true;
		}

		/// <summary>
		/// 次に再生するパスを返す
		/// </summary>
		/// <returns></returns>
		public string getNextFile()
		{
			string stPlayPath = "";
			if (FilePath.Count == 0)
			{
				return stPlayPath;
			}
			if(!random)
			{
				// In order mode, the index steps forward. At the last track it wraps to 0 only
				// with repeat; otherwise the result is an empty string and the index stays.
				if (intNowPlayIndex < FilePath.Count - 1)
				{
					intNowPlayIndex++;
					stPlayPath = (string)FilePath[intNowPlayIndex];
				}
				else//nowplayindex == FilePath.Count - 1
				{
					if (repeat)
					{
						intNowPlayIndex = 0;
						stPlayPath = (string)FilePath[intNowPlayIndex];
					}
				}
			}
			else
			{
				int intRndIndex = this.getIndexRandom();
				if (intRndIndex != -1)
				{
					intNowPlayIndex = intRndIndex;
					stPlayPath = (string)FilePath[intNowPlayIndex];
				}
				else
				{
					// Every track has now been played, so all flags are rebuilt as false to the
					// current count. With repeat, the recursive call starts a new round, which
					// succeeds at once because the list is not empty. Without repeat, this call
					// returns empty and the next call starts afresh.
					this.PlayedIndex.Clear();
					for (int i = 0; i < this.FilePath.Count; i++)
					{
						this.PlayedIndex.Add(false);
					}
					if (repeat)
						stPlayPath = this.getNextFile();
				}
			}
			return stPlayPath;
		}

		/// <summary>
		/// 一つ前に再生したパスを返す
		/// </summary>
		/// <returns></returns>
		public string getPreviousFile()
		{
			string stPath = "";
			// Steps back by position only, even in random mode, and gives an empty string at the
			// first track.
			if (intNowPlayIndex > 0 && FilePath.Count > 0)
			{
				intNowPlayIndex--;
				stPath = (string)FilePath[intNowPlayIndex];
			}
			return stPath;
		}

		/// <summary>
		/// ランダム再生用にインデックスのリストからランダムにインデックスを返す
		/// </summary>
		/// <returns></returns>
		private int getIndexRandom()
		{
			int intIndex;
			ArrayList arrlestIndex = new ArrayList();

			//再生していないリストを作成
			for (int i = 0; i < PlayedIndex.Count; i++)
			{
				if (!(bool)PlayedIndex[i]) arrlestIndex.Add(i);
			}

			//再生していないリストからランダムにインデックスを選択
			if (arrlestIndex.Count > 0)
			{
				// Next(n) returns 0 to n-1, so every unplayed index has an equal chance; the pick
				// is marked played here.
				intIndex = (int)arrlestIndex[rnd.Next(arrlestIndex.Count)];
				PlayedIndex[intIndex] = true;
			}
			else
			{
				intIndex = -1;
			}
			arrlestIndex.Clear();
			return intIndex;
		}

		/// <summary>
		/// TAG情報を指定して、ヒットした場所を表すインデックスを返す
		/// ヒットしなかった場合-1を返す
		/// </summary>
		/// <param name="start"></param>
		/// <param name="word"></param>
		/// <returns></returns>
		public int searchTAGInfo(int start, string word)
		{
			//整合性チェック
			if (word == "") return -1;

			int intListCount = this.Count;
			int intReturnValue = -1;
			//正規表現対応
			word = System.Text.RegularExpressions.Regex.Escape(word);
			for (int i = start; i < intListCount; i++)
			{
				if (System.Text.RegularExpressions.Regex.IsMatch(this.FilePath[i].ToString(), word,
									System.Text.RegularExpressions.RegexOptions.IgnoreCase)
										||
										System.Text.RegularExpressions.Regex.IsMatch(this.ExtInfo[i].ToString(), word,
									System.Text.RegularExpressions.RegexOptions.IgnoreCase))
				{
					intReturnValue = i;
					break;
				}
			}
			return intReturnValue;
		}
		public int searchTAGInfoReverse(int start, string word)
		{
			//整合性チェック
			if (word == "") return -1;

			int intListCount = this.Count;
			int intReturnValue = -1;
			//正規表現対応
			word = System.Text.RegularExpressions.Regex.Escape(word);
			// Runs from start back to 0, so start must be a valid index.
			for (int i = start; i >= 0; i--)
			{
				if (System.Text.RegularExpressions.Regex.IsMatch(this.FilePath[i].ToString(), word,
									System.Text.RegularExpressions.RegexOptions.IgnoreCase)
										||
										System.Text.RegularExpressions.Regex.IsMatch(this.ExtInfo[i].ToString(), word,
									System.Text.RegularExpressions.RegexOptions.IgnoreCase))
				{
					intReturnValue = i;
					break;
				}
			}
			return intReturnValue;
		}

		/// <summary>
		/// 指定したソート方法でリスト全体をソートする
		/// </summary>
		/// <param name="order">0(昇順)or1(降順)</param>
		/// <returns></returns>
		public bool sortList(int order)
		{
			bool blnResult = false;
			// An identity index array 0..n-1, so the whole list is sorted in place.
			int[] intArrayTarget = new int[ExtInfo.Count];
			

			for (int i = 0; i < intArrayTarget.Length; i++)
			{
				intArrayTarget.SetValue(i, i);
			}
			blnResult = this.sortList(order, intArrayTarget);

			return blnResult;
		}

		/// <summary>
		/// 指定したソート方法で指定した範囲をソートする
		/// </summary>
		/// <param name="order">0(昇順)or1(降順)</param>
		/// <param name="target"></param>
		/// <returns></returns>
		public bool sortList(int order, int[] target)
		{
			bool blnResult = false;
			// Items are read from the positions in target, sorted, and written back into those
			// same positions in target order; other positions are untouched. Example: target
			// {1,4,5} only permutes the tracks at 1, 4 and 5.
			Array toSort = Array.CreateInstance(typeof(LIST_ITEM_STRUCT), target.Length);
			LIST_ITEM_STRUCT list_item_struct = new LIST_ITEM_STRUCT();
			int i;
			for (i = 0; i < toSort.Length; i++)
			{
				list_item_struct.extinfo = (string)this.ExtInfo[target[i]];
				list_item_struct.filepath = (string)this.FilePath[target[i]];
				list_item_struct.playedindex = (bool)this.PlayedIndex[target[i]];
				list_item_struct.index = target[i];
				// SetValue stores a boxed copy of the struct, so one variable can be reused for
				// every item.
				toSort.SetValue(list_item_struct, i);
			}

			IComparer myComparer;
			if (order == 0)
			{
				myComparer = new mySortAscClass();
			}
			else
			{
				myComparer = new mySortDescClass();
			}

			// Array.Sort is not stable, so items with equal display text may change order.
			Array.Sort(toSort, myComparer);

			int intNewPlayIndex = intNowPlayIndex;
			for(i = 0; i < toSort.Length; i++)
			{
				list_item_struct = (LIST_ITEM_STRUCT)toSort.GetValue(i);
				this.FilePath[target[i]] = list_item_struct.filepath;
				this.ExtInfo[target[i]] = list_item_struct.extinfo;
				this.PlayedIndex[target[i]] = list_item_struct.playedindex;
				// The original index lets the current track be found again at its new position.
				if (list_item_struct.index == intNowPlayIndex)
					intNewPlayIndex = target[i];
			}
			intNowPlayIndex = intNewPlayIndex;
			this.changed = true;
			blnResult = true;
			return blnResult;
		}

		class mySortAscClass : IComparer
		{
			#region IComparer メンバ

			/// <summary>
			/// Compares the FormatExtInfo2 display text without regard to case; the descending
			/// comparer passes the two items in reverse.
			/// </summary>
			int IComparer.Compare(object x, object y)
			{
				LIST_ITEM_STRUCT obj1 = (LIST_ITEM_STRUCT)x;
				LIST_ITEM_STRUCT obj2 = (LIST_ITEM_STRUCT)y;
				return new CaseInsensitiveComparer().Compare(FormatExtInfo2(obj1.extinfo), FormatExtInfo2(obj2.extinfo));
			}

			#endregion
		}

		class mySortDescClass : IComparer
		{
			#region IComparer メンバ

			int IComparer.Compare(object x, object y)
			{
				LIST_ITEM_STRUCT obj1 = (LIST_ITEM_STRUCT)x;
				LIST_ITEM_STRUCT obj2 = (LIST_ITEM_STRUCT)y;
				return new System.Collections.CaseInsensitiveComparer().Compare(FormatExtInfo2(obj2.extinfo), FormatExtInfo2(obj1.extinfo));
			}

			#endregion
		}

		/// <summary>
		/// Snapshot of one track across the three lists plus its original index, used while
		/// sorting.
		/// </summary>
		private struct LIST_ITEM_STRUCT
		{
			public string extinfo;
			public string filepath;
			public bool playedindex;
			public int index;
		}

	}
}
