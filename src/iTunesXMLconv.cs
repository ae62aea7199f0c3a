using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Taskbar;
using System.Text;
using System.IO;

namespace iTuxxxListConverter
{
	/// <summary>
	/// MainForm の概要の説明です。
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Settings loaded in MainForm_Load (or replaced by defaults if loading fails) and written
		/// back by MainForm_FormClosing.
		/// </summary>
		private renzoku4.Config MyConfig;
		
		/// <summary>
		/// Filled by btnConvert_Click on the UI thread just before the worker starts, so convert
		/// and saveM3U can read the folder and encoding without touching controls.
		/// </summary>
		private Parameters myParameter = new Parameters();
		
		/// <summary>
		/// Created in MainForm_Load before any checkbox is assigned, because those assignments can
		/// fire reload(), which uses it.
		/// </summary>
		private iTuxxxListConverter.iTunes.iTunesCtrl myTunesCtrl;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.Button btnConvert;
		private System.Windows.Forms.Button btnSansyo;
		private System.Windows.Forms.TextBox textDirectory;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnSelectAll;
		private System.Windows.Forms.Button btnReload;
		private System.Windows.Forms.Button btnRemoveDeadTracks;
		private System.Windows.Forms.Panel panel2;
		private UserListBox listPlayLists;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.CheckBox checkMusicList;
		private System.Windows.Forms.CheckBox checkLibrary;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton radioNormal;
		private System.Windows.Forms.RadioButton radioRandom;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioWPL;
		private System.Windows.Forms.RadioButton radioM3U;
		private System.Windows.Forms.CheckBox checkCheckedOnly;
		private System.Windows.Forms.ComboBox cmbEncoding;
		private System.Windows.Forms.ToolTip toolTip1;
		private BackgroundWorker backgroundWorkerConvert;
		private BackgroundWorker backgroundWorkerRemoveDeadTracks;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// One playlist's player ID and display name, kept in aryPlayLists.
		/// </summary>
		private struct PLAYLISTS
		{
			public int intPlayListID;
			public string strPlayListName;
		}
		
		/// <summary>
		/// Built by reload() in the same order as listPlayLists.Items, so a list box index can be
		/// used directly as an index into this array.
		/// </summary>
		private PLAYLISTS[] aryPlayLists;
		
		public MainForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.textDirectory = new System.Windows.Forms.TextBox();
			this.btnSansyo = new System.Windows.Forms.Button();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.btnReload = new System.Windows.Forms.Button();
			this.btnConvert = new System.Windows.Forms.Button();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.label1 = new System.Windows.Forms.Label();
			this.btnSelectAll = new System.Windows.Forms.Button();
			this.btnRemoveDeadTracks = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.checkCheckedOnly = new System.Windows.Forms.CheckBox();
			this.checkMusicList = new System.Windows.Forms.CheckBox();
			this.checkLibrary = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.radioNormal = new System.Windows.Forms.RadioButton();
			this.radioRandom = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cmbEncoding = new System.Windows.Forms.ComboBox();
			this.radioWPL = new System.Windows.Forms.RadioButton();
			this.radioM3U = new System.Windows.Forms.RadioButton();
			this.listPlayLists = new iTuxxxListConverter.UserListBox();
			this.label2 = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.backgroundWorkerConvert = new System.ComponentModel.BackgroundWorker();
			this.backgroundWorkerRemoveDeadTracks = new System.ComponentModel.BackgroundWorker();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// textDirectory
			// 
			this.textDirectory.Location = new System.Drawing.Point(11, 29);
			this.textDirectory.Name = "textDirectory";
			this.textDirectory.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
			this.textDirectory.Size = new System.Drawing.Size(472, 19);
			this.textDirectory.TabIndex = 1;
			this.textDirectory.Text = "C:\\My Documents\\Borland Studio Projects\\iTunesXMLconv";
			// 
			// btnSansyo
			// 
			this.btnSansyo.Location = new System.Drawing.Point(491, 24);
			this.btnSansyo.Name = "btnSansyo";
			this.btnSansyo.Size = new System.Drawing.Size(64, 24);
			this.btnSansyo.TabIndex = 3;
			this.btnSansyo.Text = "参照";
			this.btnSansyo.Click += new System.EventHandler(this.btnSansyo_Click);
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(11, 56);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(540, 20);
			this.progressBar.Step = 1;
			this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.progressBar.TabIndex = 7;
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 410);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(573, 22);
			this.statusBar.TabIndex = 8;
			// 
			// btnReload
			// 
			this.btnReload.Location = new System.Drawing.Point(259, 84);
			this.btnReload.Name = "btnReload";
			this.btnReload.Size = new System.Drawing.Size(140, 24);
			this.btnReload.TabIndex = 10;
			this.btnReload.Text = "プレイリスト一覧再取得";
			this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
			// 
			// btnConvert
			// 
			this.btnConvert.Location = new System.Drawing.Point(11, 84);
			this.btnConvert.Name = "btnConvert";
			this.btnConvert.Size = new System.Drawing.Size(96, 24);
			this.btnConvert.TabIndex = 0;
			this.btnConvert.Text = "変換";
			this.btnConvert.Click += new System.EventHandler(this.btnConvert_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(11, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 20);
			this.label1.TabIndex = 12;
			this.label1.Text = "【保存先】";
			// 
			// btnSelectAll
			// 
			this.btnSelectAll.Location = new System.Drawing.Point(125, 84);
			this.btnSelectAll.Name = "btnSelectAll";
			this.btnSelectAll.Size = new System.Drawing.Size(116, 24);
			this.btnSelectAll.TabIndex = 14;
			this.btnSelectAll.Text = "全選択";
			this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
			// 
			// btnRemoveDeadTracks
			// 
			this.btnRemoveDeadTracks.Location = new System.Drawing.Point(416, 84);
			this.btnRemoveDeadTracks.Name = "btnRemoveDeadTracks";
			this.btnRemoveDeadTracks.Size = new System.Drawing.Size(120, 24);
			this.btnRemoveDeadTracks.TabIndex = 16;
			this.btnRemoveDeadTracks.Text = "RemoveDeadTracks";
			this.btnRemoveDeadTracks.Click += new System.EventHandler(this.btnRemoveDeadTracks_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.panel1);
			this.panel2.Controls.Add(this.listPlayLists);
			this.panel2.Controls.Add(this.label2);
			this.panel2.Location = new System.Drawing.Point(8, 112);
			this.panel2.MinimumSize = new System.Drawing.Size(540, 288);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(540, 288);
			this.panel2.TabIndex = 19;
			this.panel2.SizeChanged += new System.EventHandler(this.panel2_SizeChanged);
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.Controls.Add(this.checkCheckedOnly);
			this.panel1.Controls.Add(this.checkMusicList);
			this.panel1.Controls.Add(this.checkLibrary);
			this.panel1.Controls.Add(this.groupBox2);
			this.panel1.Controls.Add(this.groupBox1);
			this.panel1.Location = new System.Drawing.Point(276, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(264, 288);
			this.panel1.TabIndex = 22;
			// 
			// checkCheckedOnly
			// 
			this.checkCheckedOnly.Location = new System.Drawing.Point(4, 252);
			this.checkCheckedOnly.Name = "checkCheckedOnly";
			this.checkCheckedOnly.Size = new System.Drawing.Size(256, 32);
			this.checkCheckedOnly.TabIndex = 22;
			this.checkCheckedOnly.Text = "チェックマークのある項目だけリストに書き込む";
			this.checkCheckedOnly.CheckedChanged += new System.EventHandler(this.checkCheckedOnly_CheckedChanged);
			// 
			// checkMusicList
			// 
			this.checkMusicList.Location = new System.Drawing.Point(4, 220);
			this.checkMusicList.Name = "checkMusicList";
			this.checkMusicList.Size = new System.Drawing.Size(256, 32);
			this.checkMusicList.TabIndex = 21;
			this.checkMusicList.Text = "\"ミュージック\"も対象とする(これも登録ファイル数が多いと処理に時間がかかります…)";
			this.checkMusicList.CheckedChanged += new System.EventHandler(this.checkLibrary_CheckStateChanged);
			// 
			// checkLibrary
			// 
			this.checkLibrary.Location = new System.Drawing.Point(4, 188);
			this.checkLibrary.Name = "checkLibrary";
			this.checkLibrary.Size = new System.Drawing.Size(256, 32);
			this.checkLibrary.TabIndex = 20;
			this.checkLibrary.Text = "ライブラリも対象とする(登録ファイル数によっては処理に時間がかかります）";
			this.checkLibrary.CheckedChanged += new System.EventHandler(this.checkLibrary_CheckStateChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.radioNormal);
			this.groupBox2.Controls.Add(this.radioRandom);
			this.groupBox2.Location = new System.Drawing.Point(4, 88);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(248, 90);
			this.groupBox2.TabIndex = 19;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "順序";
			// 
			// radioNormal
			// 
			this.radioNormal.Checked = true;
			this.radioNormal.Location = new System.Drawing.Point(16, 19);
			this.radioNormal.Name = "radioNormal";
			this.radioNormal.Size = new System.Drawing.Size(112, 32);
			this.radioNormal.TabIndex = 1;
			this.radioNormal.TabStop = true;
			this.radioNormal.Text = "元の順序に従う";
			// 
			// radioRandom
			// 
			this.radioRandom.Location = new System.Drawing.Point(16, 52);
			this.radioRandom.Name = "radioRandom";
			this.radioRandom.Size = new System.Drawing.Size(144, 32);
			this.radioRandom.TabIndex = 0;
			this.radioRandom.Text = "ランダムな順序にする";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.cmbEncoding);
			this.groupBox1.Controls.Add(this.radioWPL);
			this.groupBox1.Controls.Add(this.radioM3U);
			this.groupBox1.Location = new System.Drawing.Point(4, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(248, 80);
			this.groupBox1.TabIndex = 18;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "変換形式";
			// 
			// cmbEncoding
			// 
			this.cmbEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbEncoding.DropDownWidth = 300;
			this.cmbEncoding.FormattingEnabled = true;
			this.cmbEncoding.Location = new System.Drawing.Point(90, 21);
			this.cmbEncoding.Name = "cmbEncoding";
			this.cmbEncoding.Size = new System.Drawing.Size(152, 20);
			this.cmbEncoding.TabIndex = 7;
			// 
			// radioWPL
			// 
			this.radioWPL.Location = new System.Drawing.Point(8, 42);
			this.radioWPL.Name = "radioWPL";
			this.radioWPL.Size = new System.Drawing.Size(216, 34);
			this.radioWPL.TabIndex = 6;
			this.radioWPL.Text = "WPL形式（WMPのリスト形式）";
			// 
			// radioM3U
			// 
			this.radioM3U.Checked = true;
			this.radioM3U.Location = new System.Drawing.Point(8, 18);
			this.radioM3U.Name = "radioM3U";
			this.radioM3U.Size = new System.Drawing.Size(76, 24);
			this.radioM3U.TabIndex = 5;
			this.radioM3U.TabStop = true;
			this.radioM3U.Text = "M3U形式";
			// 
			// listPlayLists
			// 
			this.listPlayLists.HorizontalScrollbar = true;
			this.listPlayLists.IgnoreClick = false;
			this.listPlayLists.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.listPlayLists.ItemHeight = 12;
			this.listPlayLists.Location = new System.Drawing.Point(0, 16);
			this.listPlayLists.Name = "listPlayLists";
			this.listPlayLists.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listPlayLists.Size = new System.Drawing.Size(264, 268);
			this.listPlayLists.TabIndex = 20;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(0, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(128, 20);
			this.label2.TabIndex = 21;
			this.label2.Text = "【iTuxxx再生リスト】";
			// 
			// backgroundWorkerConvert
			// 
			this.backgroundWorkerConvert.WorkerReportsProgress = true;
			this.backgroundWorkerConvert.WorkerSupportsCancellation = true;
			this.backgroundWorkerConvert.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerConvert_DoWork);
			this.backgroundWorkerConvert.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerConvert_RunWorkerCompleted);
			this.backgroundWorkerConvert.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerConvert_ProgressChanged);
			// 
			// backgroundWorkerRemoveDeadTracks
			// 
			this.backgroundWorkerRemoveDeadTracks.WorkerSupportsCancellation = true;
			this.backgroundWorkerRemoveDeadTracks.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerRemoveDeadTracks_DoWork);
			this.backgroundWorkerRemoveDeadTracks.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerRemoveDeadTracks_RunWorkerCompleted);
			// 
			// MainForm
			// 
			this.AcceptButton = this.btnConvert;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(573, 432);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.btnRemoveDeadTracks);
			this.Controls.Add(this.btnSelectAll);
			this.Controls.Add(this.textDirectory);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnReload);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.btnSansyo);
			this.Controls.Add(this.btnConvert);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(581, 459);
			this.Name = "MainForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "iTuxxxListConverter";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// [STAThread] gives the UI thread the single-threaded apartment that Windows Forms
			// dialogs such as FolderBrowserDialog need.
			Application.Run(new MainForm());
		}

		/// <summary>
		/// btnSansyo_click : 参照（フォルダダイアログ）起動
		/// </summary>
		private void btnSansyo_Click(object sender, System.EventArgs e)
		{
			string strFileName;
			string strDirPrev = "";

			strFileName = textDirectory.Text;

			// An existing folder or an empty box is used as is; a path that does not exist falls
			// back to its parent, e.g. "C:\Music\New" with no such folder opens the dialog at
			// "C:\Music".
			if (System.IO.Directory.Exists(strFileName) == false && strFileName != "")
			{
				//	存在しないフォルダが入力されていれば、上のフォルダを前のフォルダにしてみる
				strDirPrev = System.IO.Path.GetDirectoryName(strFileName);
			}
			else
			{
				strDirPrev = strFileName;
			}

			folderBrowserDialog1.SelectedPath = strDirPrev;

			DialogResult ret = folderBrowserDialog1.ShowDialog();

			// On Cancel the text box is left unchanged.
			if (ret == DialogResult.OK)
			{
				textDirectory.Text = folderBrowserDialog1.SelectedPath;
			}
		}
		
		/// <summary>
		/// 変換処理（引数一つの時）
		/// </summary>
		/// <param name="strTracks">曲リスト</param>
		private renzoku4.PlayList convertPlayList(string[] strTracks)
		{
			return convertPlayList(strTracks, null);
		}
		
		/// <summary>
		/// 変換処理（引数二つ使うとき）
		/// </summary>
		/// <param name="strTracks">曲リスト</param>
		/// <param name="strExtinfos">Extinfoリスト</param>
		private renzoku4.PlayList convertPlayList(string[] strTracks, string[] strExtinfos)
		{
			renzoku4.PlayList playList = new renzoku4.PlayList();
			// The maximum is Length - 1 because the loop sets values 0 to Length - 1; for 5 tracks
			// the maximum is 4 and the last step sets 4. convert only calls this with at least one
			// track.
			SetProgressBarMaximum(strTracks.Length - 1, progressBar);
			SetProgressBarValue(0, progressBar);
			for (int i = 0; i < strTracks.Length; i++)
			{
				playList.addFile(strTracks[i]);
				// strExtinfos is read at the same index as strTracks, so the two arrays pair up
				// entry by entry.
				if (strExtinfos != null && strExtinfos.Length > 0)
				{
					playList.setExtinfo(i, strExtinfos[i]);
				}
				
				SetProgressBarValue(i, progressBar);
			}
			
			SetStatusBarText("プレイリスト読込終了");
			
			if (radioRandom.Checked)
			{
				//	ランダムに並び替え
				SetStatusBarText("並び替え実行開始");
				// With Random set, the list is read back through getFile() once per entry, and
				// each read is paired with the extinfo at intNowPlayIndex at that moment,
				// collecting the tracks in the order the playlist hands them out.
				playList.Random = true;
				ArrayList arrTracks = new ArrayList();
				ArrayList arrExtinfos = new ArrayList();
				SetProgressBarMaximum(playList.Count - 1, progressBar);
				SetProgressBarValue(0, progressBar);
				for (int i = 0; i < playList.Count; i++)
				{
					arrTracks.Add(playList.getFile());
					arrExtinfos.Add(playList.getExtinfo(playList.intNowPlayIndex));
					SetProgressBarValue(i, progressBar);
				}
				
				// The list is then cleared and rebuilt in the collected order, so index-based
				// reads such as getFile(i) in saveWPL see the new order.
				playList.ClearList();

				SetProgressBarMaximum(arrTracks.Count - 1, progressBar);
				SetProgressBarValue(0, progressBar);
				
				for (int i = 0; i < arrTracks.Count; i++)
				{
					playList.addFile(arrTracks[i].ToString());
					playList.setExtinfo(i, arrExtinfos[i].ToString());
					SetProgressBarValue(i, progressBar);
				}
				
				SetStatusBarText("並び替え実行終了");
			}
			
			return playList;
		}
		
		/// <summary>
		/// 出力先ディレクトリ設定時のM3U保存ロジック
		/// </summary>
		/// <param name="playList">曲リスト</param>
		/// <param name="XMLfile">XMLファイルのフルパス</param>
		private bool saveM3U(renzoku4.PlayList playList, string XMLfile)
		{
			bool blnRet = false;
			
			// convert passes a path that already ends in ".M3U", so ChangeExtension leaves it as
			// is, e.g. "Rock.M3U" stays "Rock.M3U".
			string strM3UFile = System.IO.Path.ChangeExtension(XMLfile, "M3U");

            // The return value of savePlayList is passed straight back to convert as the success
            // flag.
            blnRet = playList.savePlayList(strM3UFile, myParameter.SaveEncoding);

			return blnRet;
		}
		
		/// <summary>
		/// 出力先ディレクトリ設定時のWPL保存ロジック
		/// </summary>
		/// <param name="playList">曲リスト</param>
		/// <param name="XMLfile">XMLファイルのフルパス</param>
		private bool saveWPL(renzoku4.PlayList playList, string XMLfile)
		{
			bool blnRet = false;
			
			string strWPLFile = System.IO.Path.ChangeExtension(XMLfile, "WPL");

			string encodedStr;
			StringBuilder sbFileHeader = new StringBuilder();
			StringBuilder sbFileFooter = new StringBuilder();
			
			// The header ends with "<seq>" without a newline, because WriteLine adds it when the
			// header is written.
			sbFileHeader.AppendLine("<?wpl version=\"1.0\"?>");
			sbFileHeader.AppendLine("<smil>");
			sbFileHeader.AppendLine("    <head>");
			sbFileHeader.AppendFormat("        <meta name=\"Generator\" content=\"{0} -- {1}\"/>", Application.ProductName, Application.ProductVersion);
			sbFileHeader.AppendLine();
			// The title is the output file name without its extension, escaped for XML.
			sbFileHeader.AppendFormat("        <title>{0}</title>", iXMLReader.encodeXMLString(System.IO.Path.GetFileNameWithoutExtension(XMLfile)));
			sbFileHeader.AppendLine();
			sbFileHeader.AppendLine("    </head>");
			sbFileHeader.AppendLine("    <body>");
			sbFileHeader.Append("        <seq>");

			sbFileFooter.AppendLine("        </seq>");
			sbFileFooter.AppendLine("    </body>");
			sbFileFooter.Append("</smil>");

			// The file is always written as UTF-8; the encoding chosen in cmbEncoding is used only
			// by saveM3U.
			try
			{
				//書き込むファイルを開く
				//文字コードをUTF-8に設定して、書き込む
				using (System.IO.StreamWriter wr = new System.IO.StreamWriter(strWPLFile, false, Encoding.UTF8))
				{
					//出力
					wr.WriteLine(sbFileHeader.ToString());
					for (int i = 0; i < playList.Count; i++)
					{
						// Each path is escaped for XML so characters such as & or quotes do not
						// break the src attribute.
						encodedStr = iXMLReader.encodeXMLString(playList.getFile(i));
						wr.WriteLine("            <media src=\"{0}\"/>", encodedStr);
						SetStatusBarText(encodedStr);
					}
					wr.WriteLine(sbFileFooter.ToString());
					
					//閉じる
					wr.Close();
				}
				
				blnRet = true;
			}
			catch (Exception ex)
			{
				// exceptionMessage goes through Invoke, so this catch works when saveWPL runs on
				// the worker thread.
				exceptionMessage("WPLファイル書き込みでエラーが発生しました。", ex);
				blnRet = false;
			}

			return blnRet;

		}

		/// <summary>
		/// フォームロード時イベント
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			this.Text = Application.ProductName + " " + Application.ProductVersion;
			
			// 常に設定ファイルを読み込む
			bool blnRet = renzoku4.Config.LoadConfig(ref MyConfig);
			if (!blnRet)
			{
				MessageBox.Show("iniファイルの読み込みに失敗しました。"
					+ Environment.NewLine + "デフォルト設定をロードします。",
								"確認",
								MessageBoxButtons.OK,
								MessageBoxIcon.Error);
				MyConfig = new renzoku4.Config();
				
			}
			
			textDirectory.Text = MyConfig.PrevDirectory;
			
			// 0 selects M3U; 1 and any other stored value select WPL.
			switch (MyConfig.OutputTYPE)
			{
				case 0:
					radioM3U.Checked = true;
					break;
				case 1:
					radioWPL.Checked = true;
					break;
				default:
					radioWPL.Checked = true;
					break;
			}
			
			radioRandom.Checked = MyConfig.Random;

			//
			//  文字コードコンボボックス設定
			//
			EncodingInfo[] etmp = Encoding.GetEncodings();
			// One extra slot is used so the system default encoding can appear at index 0 as well
			// as in its usual place in the list.
			EncodingInfo[] es = new EncodingInfo[etmp.Length + 1];
			for (int i = 0; i < etmp.Length; i++)
			{
				//  先頭にはシステムのデフォルトを設定する
				if (etmp[i].CodePage == Encoding.Default.CodePage)
				{
					es[0] = etmp[i];
				}
				es[i + 1] = etmp[i];
			}

			cmbEncoding.DataSource = es;

			cmbEncoding.ValueMember = "CodePage";
			cmbEncoding.DisplayMember = "DisplayName";

			// If the saved code page matches no entry, SelectedValue stays null and index 0 (the
			// system default) is selected instead.
			cmbEncoding.SelectedValue = MyConfig.M3UCodePage;

			if (cmbEncoding.SelectedValue == null)
			{
				cmbEncoding.SelectedIndex = 0;
			}
			
			MainForm_SizeChanged(null, null);

			// Show and Update paint the form before the player connection is made in the following
			// lines.
			Show();
			Update();
			
			statusBar.Text = "iTu○○○との接続確認中...";
			myTunesCtrl = new iTuxxxListConverter.iTunes.iTunesCtrl();

			// Changing Checked fires checkLibrary_CheckStateChanged and so reload(), but only when
			// the value differs from the designer default of unchecked. When both settings are
			// true, those events have already loaded the list; otherwise the reload() below makes
			// sure it is loaded at least once.
			checkLibrary.Checked = MyConfig.Library;
			checkMusicList.Checked = MyConfig.Musiclist;
			if (!MyConfig.Library || !MyConfig.Musiclist)
			{
				//	ライブラリかミュージックを列挙しないならこの時に再生リスト取得
				reload();
			}
			
			checkCheckedOnly.Checked = MyConfig.CheckedOnly;
			// Set explicitly because assigning an unchanged Checked value raises no CheckedChanged
			// event.
			myTunesCtrl.CheckedOnly = checkCheckedOnly.Checked;
			
			myTunesCtrl.eProgressBarWithMSG += new iTuxxxListConverter.iTunes.iTunesCtrl.ProgressBarEventHandlerWithMSG(this.iTunesCtrl_ProgressPerformWithMSG);
			
			statusBar.Text = "【準備完了！】";
			
			toolTip1.SetToolTip(cmbEncoding, "文字コードの設定はM3Uファイルのときだけ有効です");
			toolTip1.SetToolTip(btnRemoveDeadTracks, "iTu○○○に登録されているけど存在しないトラック（削除したとか移動したとか）をライブラリから消去します");
		}

		/// <summary>
		/// フォームクローズ時イベント
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// IsBusy only clears once the worker's completion has been delivered on this UI
			// thread, and the worker's Invoke calls also need this thread. The loop therefore
			// pumps messages with DoEvents instead of blocking.
			if (backgroundWorkerConvert.IsBusy)
			{
				backgroundWorkerConvert.CancelAsync();

				while (backgroundWorkerConvert.IsBusy)
				{
					Application.DoEvents();
				}
			}
			if (backgroundWorkerRemoveDeadTracks.IsBusy)
			{
				backgroundWorkerRemoveDeadTracks.CancelAsync();

				while (backgroundWorkerRemoveDeadTracks.IsBusy)
				{
					Application.DoEvents();
				}
			}
			//	設定値をファイルに出力
			MyConfig.PrevDirectory = textDirectory.Text;
			
			if (radioM3U.Checked)
			{
				MyConfig.OutputTYPE = 0;
			}
			else if (radioWPL.Checked)
			{
				MyConfig.OutputTYPE = 1;
			}
			else
			{
				MyConfig.OutputTYPE = 1; 
			}
			MyConfig.Random = radioRandom.Checked;
			MyConfig.Library = checkLibrary.Checked;
			MyConfig.Musiclist = checkMusicList.Checked;
			MyConfig.CheckedOnly = checkCheckedOnly.Checked;

			// SelectedValue is the CodePage of the chosen EncodingInfo, because ValueMember is
			// "CodePage".
			MyConfig.M3UCodePage = Int32.Parse(cmbEncoding.SelectedValue.ToString());

			MyConfig.SaveConfig();
			if ( myTunesCtrl != null )
				myTunesCtrl.disconnect();
			
			System.GC.Collect();
		}
		
		/// <summary>
		/// Runs on the convert worker thread for one list box index. It returns false to stop the
		/// batch; an empty playlist writes nothing and still returns true, so the batch moves on.
		/// </summary>
		private bool convert(int index)
		{
			//	変換処理本体
			bool blnRet = true;
			
			string savePath = myParameter.SavePath;
			string strPlayListName = null;
			if (!System.IO.Directory.Exists(savePath))
			{
				blnRet = false;
				// A message box shown from the worker thread must go through Invoke, hence
				// InvokeShowMessageBox.
				InvokeShowMessageBox("保存先ディレクトリが存在しません。",
								"保存エラー",
								MessageBoxButtons.OK,
								MessageBoxIcon.Error);
				
				return blnRet;
			}
			
			try
			{
				strPlayListName = aryPlayLists[index].strPlayListName;
			
				//	ファイル名に使えない文字を変換する
				strPlayListName = renzoku4.IO.PathUtil.GetValidFileName(strPlayListName);
			}
			catch (Exception ex)
			{
				exceptionMessage("プレイリスト名取得時にエラーが発生しました。", ex);
				return false;
			}
			
			SetStatusBarText(strPlayListName + " トラック取得開始");
			//	再生リスト内の曲を取得する
			string[] tracks = null;
			string[] extinfos = null;
			
			int trackCount;
			try
			{
				// The progress bar maximum is set to the track count here, and later
				// convertPlayList resets it for its own loop.
				trackCount = myTunesCtrl.getTrackCount(aryPlayLists[index].intPlayListID);
				SetStatusBarText(strPlayListName + " トラック取得開始 ： " + trackCount + "トラック");
				SetProgressBarMaximum(trackCount, progressBar);
				
				// M3U and WPL call getTracks with true and false respectively. If neither radio
				// button is checked, tracks stays null and nothing is saved.
				if ( radioM3U.Checked )
					myTunesCtrl.getTracks(true, aryPlayLists[index].intPlayListID, out tracks, out extinfos);
				else if ( radioWPL.Checked )
					myTunesCtrl.getTracks(false, aryPlayLists[index].intPlayListID, out tracks, out extinfos);
			}
			catch (Exception ex)
			{
				exceptionMessage(strPlayListName + " のトラック取得時にエラーが発生しました。", ex);
				return false;
			}
			
			SetStatusBarText(strPlayListName + " トラック取得終了");
			
			//	変換処理
			renzoku4.PlayList playList;
			// Skipping the empty case also keeps convertPlayList from setting a progress maximum
			// of -1.
			if (tracks != null && tracks.Length > 0)
			{
				playList = convertPlayList(tracks, extinfos);
				
				if ( radioM3U.Checked )
					blnRet = saveM3U(playList, System.IO.Path.Combine(savePath, strPlayListName + ".M3U"));
				else if ( radioWPL.Checked )
					blnRet = saveWPL(playList, System.IO.Path.Combine(savePath, strPlayListName + ".WPL"));
				
				if (blnRet )
				{
					SetStatusBarText(strPlayListName + " 変換成功しました。");
				}
				else
				{
					SetStatusBarText(strPlayListName + " 変換失敗しました。");
				}
			}

			return blnRet;
		}
		
		private void btnReload_Click(object sender, System.EventArgs e)
		{
			//	プレイリスト再ロード
			reload();
		}
		
		/// <summary>
		/// Loads playlist IDs and names from the player with the current library and music-list
		/// options, and rebuilds aryPlayLists and the list box in matching order.
		/// </summary>
		private void reload()
		{
			//	プレイリスト再ロード
			int[] ids = null;
			string[] names = null;
			
			statusBar.Text = "iTu○○○のプレイリスト一覧を取得中...";
			
			try
			{
				// ids and names are parallel arrays filled by reference; names[i] is the playlist
				// whose ID is ids[i].
				myTunesCtrl.getPlayListInfo(checkLibrary.Checked, checkMusicList.Checked, ref ids, ref names);
			
				aryPlayLists = new PLAYLISTS[ids.Length];
			
				if (aryPlayLists.Length > 0)
				{
					for(int i = 0; i < aryPlayLists.Length; i++)
					{
						aryPlayLists[i].intPlayListID = ids[i];
						aryPlayLists[i].strPlayListName = names[i];
					}

					listPlayLists.BeginUpdate();
					listPlayLists.Items.Clear();
					listPlayLists.Items.AddRange(names);
				
					// Every playlist starts selected after a reload.
					setSelectedAll(true);
					listPlayLists.EndUpdate();
				}
				else
					listPlayLists.Items.Clear();
			}
			catch (Exception ex)
			{
				exceptionMessage("iTu○○○との接続に失敗したようです。実行不能です。", ex);
				return;
			}
			finally
			{
				// finally disconnects after both success and failure, including the early return
				// from the catch block.
				myTunesCtrl.disconnect();
			}
			
			statusBar.Text = "iTu○○○のプレイリスト一覧を取得完了しました。";
		}
		
		/// <summary>
		/// 全プレイリストの選択状態を操作するメソッド
		/// </summary>
		/// <param name="value">trueなら全選択、falseなら全非選択</param>
		private void setSelectedAll(bool value)
		{
			for (int i = 0; i < listPlayLists.Items.Count; i++)
			{
				listPlayLists.SetSelected(i, value);
			}
		}
		
		private void btnConvert_Click(object sender, System.EventArgs e)
		{
			// Both workers are checked so a conversion and a dead-track removal never run at the
			// same time.
			if (backgroundWorkerConvert.IsBusy || backgroundWorkerRemoveDeadTracks.IsBusy)
			{
				return;
			}
			
			//	変換ボタンを押されたとき処理
			
			//	選択されているリストがなければ終了
			if (listPlayLists.SelectedItems.Count == 0)
			{
				MessageBox.Show("変換対象リストが選択されていません。", "未選択", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			
			//	選択リスト取得
			int[] indices = new int[listPlayLists.SelectedItems.Count];
			int n = 0;
			// Indices are gathered in ascending list order, and n ends equal to
			// SelectedItems.Count, so every slot of indices is filled.
			for (int i = 0; i < listPlayLists.Items.Count; i++)
			{
				if (listPlayLists.GetSelected(i))
				{
					indices[n] = i;
					n++;
				}
			}
			
			// The trailing separator is removed and the cleaned path is written back to the text
			// box, so the saved setting matches what convert uses.
			textDirectory.Text = renzoku4.IO.PathUtil.RemoveEndsSeparator(textDirectory.Text);
			myParameter.SavePath = textDirectory.Text;

			myParameter.SaveEncoding = ((EncodingInfo)cmbEncoding.SelectedItem).GetEncoding();
			
			try
			{
				// Controls are disabled before the worker starts; if RunWorkerAsync throws, the
				// catch enables them again.
				SetControlEnabled(false);
				//	バッチ実行
				backgroundWorkerConvert.RunWorkerAsync(indices);
			}
			catch (Exception ex)
			{
				SetControlEnabled(true);
				exceptionMessage("変換中にエラーが発生しました。", ex);
			}
		}
		
		private void btnSelectAll_Click(object sender, System.EventArgs e)
		{
			//	全選択ボタンを押されたとき処理
			setSelectedAll(true);
		}
		
		/// <summary>
		/// ライブラリ対象有無が設定された時に
		/// プレイリスト再ロード
		/// </summary>
		private void checkLibrary_CheckStateChanged(object sender, System.EventArgs e)
		{
			reload();
		}
		
		/// <summary>
		/// ライブラリから実体の無いトラックを消去するメソッド
		/// </summary>
		private void btnRemoveDeadTracks_Click(object sender, EventArgs e)
		{
			if (backgroundWorkerRemoveDeadTracks.IsBusy || backgroundWorkerConvert.IsBusy)
			{
				return;
			}
			
			if (MessageBox.Show("実体が存在しないトラックをライブラリからを消去します。実行しますか？", "確認",
						   MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)
				== DialogResult.No)
			{
				return;
			}
			
			// Runs on the UI thread before the worker starts, so the progress bar can be set
			// directly here.
			progressBar.Value = 0;
			
			try
			{
				SetControlEnabled(false);
				backgroundWorkerRemoveDeadTracks.RunWorkerAsync();
			}
			catch (Exception ex)
			{
				SetControlEnabled(true);
				exceptionMessage("RemoveDeadTracks実行中にエラーが発生しました。", ex);
			}
		}
		
		/// <summary>
		/// iTunesCtrlイベント処理メソッド
		/// </summary>
		/// <param name="unit">プログレスバーのステップ値</param>
		/// <param name="msg">ステータスバーに表示する文字列</param>
		private void iTunesCtrl_ProgressPerformWithMSG(int unit, string msg)
		{
			// Setting Step to unit and then calling PerformStep advances the bar by exactly unit.
			// Both go through the Invoke helpers because iTunesCtrl may raise this event from a
			// worker thread.
			SetProgressBarStep(unit, progressBar);
			ProgressBarPerformStep(progressBar);
			
			SetStatusBarText(msg);
		}
		
		private void SetStatusBarText(string msg)
		{
			//別のスレッドから呼び出されたからInvokeRequireだって言われるのでその処理
			if (this.statusBar.InvokeRequired)
			{
				// Invoke runs the same method again on the UI thread and waits for it, where
				// InvokeRequired is false. A null msg leaves the status text as it was.
				SetStatusBarTextCallback d = new SetStatusBarTextCallback(SetStatusBarText);
				this.Invoke(d, new object[] { msg });
			}
			else
			{
			    if (msg != null)
			        statusBar.Text = msg;
			}
		}
		
		private void SetProgressBarStep(int unit, ProgressBar targetProgressBar)
		{
			//別のスレッドから呼び出されたからInvokeRequireだって言われるのでその処理
			if (targetProgressBar.InvokeRequired)
			{
				SetStepCallback d = new SetStepCallback(SetProgressBarStep);
				this.Invoke(d, new object[] { unit, targetProgressBar });
			}
			else
			{
				targetProgressBar.Step = unit;
			}
		}
		
		private void SetProgressBarValue(int value, ProgressBar targetProgressBar)
		{
			//別のスレッドから呼び出されたからInvokeRequireだって言われるのでその処理
			if (targetProgressBar.InvokeRequired)
			{
				SetValueCallback d = new SetValueCallback(SetProgressBarValue);
				this.Invoke(d, new object[] { value, targetProgressBar });
			}
			else
			{
				targetProgressBar.Value = value;
			}
		}
		
		private void SetProgressBarMaximum(int maximum, ProgressBar targetProgressBar)
		{
			//別のスレッドから呼び出されたからInvokeRequireだって言われるのでその処理
			if (targetProgressBar.InvokeRequired)
			{
				SetMaximumCallback d = new SetMaximumCallback(SetProgressBarMaximum);
				this.Invoke(d, new object[] { maximum, targetProgressBar });
			}
			else
			{
				targetProgressBar.Maximum = maximum;
			}
		}
		
		private void ProgressBarPerformStep(ProgressBar targetProgressBar)
		{
			//別のスレッドから呼び出されたからInvokeRequireだって言われるのでその処理
			if (targetProgressBar.InvokeRequired)
			{
				PerformStepCallback d = new PerformStepCallback(ProgressBarPerformStep);
				this.Invoke(d, new object[] { targetProgressBar });
			}
			else
			{
				targetProgressBar.PerformStep();
			}
		}
		
		//例外処理の共通メッセージボックス
		public void exceptionMessage(string msg, Exception ex)
		{
			// The box shows the caller's text, then the exception message, then the full exception
			// text with its stack trace. Because it goes through Invoke, this method can be called
			// from either thread.
			InvokeShowMessageBox(msg + Environment.NewLine
								+ ex.Message + Environment.NewLine
								+ ex.ToString(),
								"エラー", MessageBoxButtons.OK, MessageBoxIcon.Error );

			SetStatusBarText(msg);
		}
		
		//チェックマークに関係のあるプレイリストのみ処理対象にするかどうか
		private void checkCheckedOnly_CheckedChanged(object sender, EventArgs e)
		{
			myTunesCtrl.CheckedOnly = checkCheckedOnly.Checked;
		}
		
		//フォームサイズ変更時
		private void MainForm_SizeChanged(object sender, EventArgs e)
		{
			// panel2 fills the client area below its top edge and above the status bar; at the
			// initial 573x432 client size this gives a height of 432 - 112 - 22 = 298 and a width
			// of 573 - 8 = 565.
			panel2.Height = ClientSize.Height - panel2.Top - statusBar.Height;
			
			panel2.Width = ClientSize.Width - panel2.Left;
		}
		
		private void panel2_SizeChanged(object sender, EventArgs e)
		{
			// The list box takes the width panel1 leaves over, since panel1 is anchored to the
			// right. With panel2 at 565x298 the list box becomes 301 wide and 282 high.
			listPlayLists.Height = panel2.Height - listPlayLists.Top;
			
			listPlayLists.Width = panel2.Width - panel1.Width;
		}

		private void backgroundWorkerConvert_DoWork(object sender, DoWorkEventArgs e)
		{
			//	バッチ処理本体
			
			int convertSuccessCount = 0;
			
			//バー初期化
			SetProgressBarValue(0, progressBar);
			
		    // The argument is the array of selected list box indices built by btnConvert_Click.
		    int[] indices = (int[])e.Argument;

		    for (int i = 0; i < indices.Length; i++)
		    {
		        SetProgressBarValue(0, progressBar);
		        // The batch stops at the first playlist that fails; the lists that already
		        // succeeded stay counted.
		        if (!convert(indices[i]))
		        {
		            break;
		        }

		        // Cancellation is checked only between playlists, so a playlist in progress is
		        // always finished first.
		        if (backgroundWorkerConvert.CancellationPending)
		        {
		            e.Cancel = true;
		            break;
		        }

		        // Reporting the index lets ProgressChanged deselect that playlist on the UI
		        // thread, so after a stop the lists still selected are the ones not yet converted.
		        backgroundWorkerConvert.ReportProgress(0, indices[i]);
		        convertSuccessCount++;
		        // The taskbar shows finished playlists out of the total, e.g. 2 of 5 after the
		        // second success.
		        MyTaskbarManager.SetProgressNormalValue(convertSuccessCount, indices.Length);
		    }

		    e.Result = convertSuccessCount;
		    
		    MyTaskbarManager.ClearProgress();
		}

		private void backgroundWorkerConvert_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (e.UserState != null)
			{
				listPlayLists.SetSelected((int)e.UserState, false);
			}
		}

		private void backgroundWorkerConvert_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			SetControlEnabled(true);
			listPlayLists.Update();
			myTunesCtrl.disconnect();
			
			progressBar.Value = 0;
			
			string convertCount = "？";
			
			if (e.Error != null)
			{
				exceptionMessage("変換中にエラーが発生しました。", e.Error);
				return;
			}
			
			// Cancelled is checked before Result is read, because reading Result from a cancelled
			// run throws.
			if (e.Cancelled)
			{
				return;
			}
			
			if (e.Result != null)
			{
				convertCount = ((int)e.Result).ToString();
				statusBar.Text = convertCount + " 件変換終了しました。";
			}

		}
		
		/// <summary>
		/// panel1 holds all the option controls, so disabling it locks them all at once. The list
		/// box stays enabled and only its IgnoreClick flag is flipped.
		/// </summary>
		private void SetControlEnabled(bool blnEnabled)
		{
			btnConvert.Enabled = blnEnabled;
			btnReload.Enabled = blnEnabled;
			btnSelectAll.Enabled = blnEnabled;
			btnRemoveDeadTracks.Enabled = blnEnabled;
			panel1.Enabled = blnEnabled;
			listPlayLists.IgnoreClick = !blnEnabled;
		}
		
		/// <summary>
		/// These delegate types match the signatures of the helpers they re-invoke on the UI
		/// thread.
		/// </summary>
		private delegate void PerformStepCallback(ProgressBar targetProgressBar);
		
		private delegate void SetMaximumCallback(int Maximum, ProgressBar targetProgressBar);
		
		private delegate void SetStatusBarTextCallback(string text);
		
		private delegate void SetStepCallback(int unit, ProgressBar targetProgressBar);
		
		private delegate void SetValueCallback(int value, ProgressBar targetProgressBar);
		
		private delegate void ShowMessageBoxCallback(
			string msg,
			string caption,
			MessageBoxButtons buttons,
			MessageBoxIcon icon);
		
		private void InvokeShowMessageBox(
			string msg,
			string caption,
			MessageBoxButtons buttons,
			MessageBoxIcon icon)
		{
			ShowMessageBoxCallback d = new ShowMessageBoxCallback(ShowMessageBox);
			// Invoke is synchronous, so a worker thread that calls this waits until the user
			// closes the box.
			this.Invoke(d, new object[] {msg,
								caption,
								buttons,
								icon });
		}
		
		private void ShowMessageBox(
			string msg,
			string caption,
			MessageBoxButtons buttons,
			MessageBoxIcon icon)
		{
			MessageBox.Show(msg, caption, buttons, icon);
		}

        private void backgroundWorkerRemoveDeadTracks_DoWork(object sender, DoWorkEventArgs e)
        {
            // The maximum is the total library track count; the bar then moves through
            // iTunesCtrl's eProgressBarWithMSG event.
            SetProgressBarMaximum(myTunesCtrl.getAllTrackCount(), progressBar);
            // The result is the number of tracks removed, which the completion handler casts back
            // to int.
            e.Result = myTunesCtrl.removeDeadTracks();

        }

        private void backgroundWorkerRemoveDeadTracks_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SetControlEnabled(true);
            SetStatusBarText("RemoveDeadTracks実行完了。");
            myTunesCtrl.disconnect();
            
            if (e.Error != null)
            {
                // On error, the taskbar is set to its error state before the message is shown;
                // ClearProgress at the end then runs on every path.
                MyTaskbarManager.SetError();
                exceptionMessage("RemoveDeadTracks実行中にエラーが発生しました。", e.Error);
            }
            else if (!e.Cancelled)
            {
                if (e.Result != null)
                {
                    int rettmp = (int)e.Result;
                    
                    // A count above zero reports how many tracks were removed; zero reports that
                    // no missing tracks were found.
                    if (rettmp > 0)
                    {
                        MessageBox.Show(rettmp + "個の実体が存在しないトラックをライブラリから消去しました。", "RemoveDeadTracks", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show("実体が存在しないトラックはライブラリにないみたいです。", "RemoveDeadTracks", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);                        
                    }
                }
            }
            
            MyTaskbarManager.ClearProgress();
        }
    }
}
