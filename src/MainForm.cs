/*
 * Windows Forms front end that lists playlists from the iTunes library over COM and writes each
 * selected one to the chosen folder as an M3U or WPL file, in the original or a shuffled order. On
 * load it restores settings from Config, creates the iTunesCtrl wrapper and fills the list through
 * reload, which also stores each playlist's ID in aryPlayLists at the same index as its list box
 * item. Converting walks the selected items, fetches the tracks by ID, builds a renzoku4.PlayList
 * through convertPlayList and hands it to saveM3U or saveWPL. On close the current choices are
 * written back to Config.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using renzoku4;

namespace iTuxxxListConverter
{
	/// <summary>
	/// MainForm の概要の説明です。
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Settings loaded in MainForm_Load, or defaults when loading fails, and saved back in
		/// MainForm_Closed.
		/// </summary>
		Config MyConfig;
		/// <summary>
		/// Created in MainForm_Load before the check boxes are set, because their change events
		/// call reload, which uses it.
		/// </summary>
		iTuxxxListConverter.iTunes.iTunesCtrl myTunesCtrl;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioWPL;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton radioRandom;
		private System.Windows.Forms.RadioButton radioNormal;
		private System.Windows.Forms.RadioButton radioM3U;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.ListBox listPlayLists;
		private System.Windows.Forms.Button btnConvert;
		private System.Windows.Forms.Button btnSansyo;
		private System.Windows.Forms.TextBox textDirectory;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnSelectAll;
		private System.Windows.Forms.Button btnReload;
		private System.Windows.Forms.CheckBox checkLibrary;
		private System.Windows.Forms.Button btnRemoveDeadTracks;
		private System.Windows.Forms.CheckBox checkMusicList;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MainForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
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
			this.textDirectory = new System.Windows.Forms.TextBox();
			this.btnSansyo = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioWPL = new System.Windows.Forms.RadioButton();
			this.radioM3U = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.radioNormal = new System.Windows.Forms.RadioButton();
			this.radioRandom = new System.Windows.Forms.RadioButton();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.btnReload = new System.Windows.Forms.Button();
			this.listPlayLists = new System.Windows.Forms.ListBox();
			this.btnConvert = new System.Windows.Forms.Button();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btnSelectAll = new System.Windows.Forms.Button();
			this.checkLibrary = new System.Windows.Forms.CheckBox();
			this.btnRemoveDeadTracks = new System.Windows.Forms.Button();
			this.checkMusicList = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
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
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.radioWPL,
																					this.radioM3U});
			this.groupBox1.Location = new System.Drawing.Point(296, 112);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(232, 80);
			this.groupBox1.TabIndex = 5;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "変換形式";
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
			this.radioM3U.Size = new System.Drawing.Size(104, 24);
			this.radioM3U.TabIndex = 5;
			this.radioM3U.TabStop = true;
			this.radioM3U.Text = "M3U形式";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.radioNormal,
																					this.radioRandom});
			this.groupBox2.Location = new System.Drawing.Point(296, 200);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(232, 90);
			this.groupBox2.TabIndex = 6;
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
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(11, 56);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(540, 20);
			this.progressBar.TabIndex = 7;
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 373);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(566, 22);
			this.statusBar.SizingGrip = false;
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
			// listPlayLists
			// 
			this.listPlayLists.HorizontalScrollbar = true;
			this.listPlayLists.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.listPlayLists.ItemHeight = 12;
			this.listPlayLists.Location = new System.Drawing.Point(11, 136);
			this.listPlayLists.Name = "listPlayLists";
			this.listPlayLists.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listPlayLists.Size = new System.Drawing.Size(264, 232);
			this.listPlayLists.TabIndex = 11;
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
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(11, 120);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(128, 20);
			this.label2.TabIndex = 13;
			this.label2.Text = "【iTuxxx再生リスト】";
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
			// checkLibrary
			// 
			this.checkLibrary.Location = new System.Drawing.Point(296, 300);
			this.checkLibrary.Name = "checkLibrary";
			this.checkLibrary.Size = new System.Drawing.Size(256, 32);
			this.checkLibrary.TabIndex = 15;
			this.checkLibrary.Text = "ライブラリも対象とする(登録ファイル数によっては処理に時間がかかります）";
			this.checkLibrary.CheckStateChanged += new System.EventHandler(this.checkLibrary_CheckStateChanged);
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
			// checkMusicList
			// 
			this.checkMusicList.Location = new System.Drawing.Point(296, 340);
			this.checkMusicList.Name = "checkMusicList";
			this.checkMusicList.Size = new System.Drawing.Size(256, 32);
			this.checkMusicList.TabIndex = 17;
			this.checkMusicList.Text = "\"ミュージック\"も対象とする(これも登録ファイル数が多いと処理に時間がかかります…)";
			this.checkMusicList.CheckStateChanged += new System.EventHandler(this.checkLibrary_CheckStateChanged);
			// 
			// MainForm
			// 
			this.AcceptButton = this.btnConvert;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(566, 395);
			this.Controls.Add(this.checkMusicList);
			this.Controls.Add(this.btnRemoveDeadTracks);
			this.Controls.Add(this.checkLibrary);
			this.Controls.Add(this.btnSelectAll);
			this.Controls.Add(this.listPlayLists);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textDirectory);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnReload);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnSansyo);
			this.Controls.Add(this.btnConvert);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "iTuxxxListConverter";
			this.Closed += new System.EventHandler(this.MainForm_Closed);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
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
			Application.Run(new MainForm());
		}


		/// <summary>
		/// 保存先参照ボタンが押された際の処理
		/// </summary>
		private void btnSansyo_Click(object sender, System.EventArgs e)
		{
			string strDirectory;
			string strPath = "";
			strDirectory = textDirectory.Text;
			// A path that does not exist, such as a folder removed since the last run, opens the
			// dialog at its parent folder; an empty box is passed to the dialog unchanged.
			if (!Directory.Exists(strDirectory) && !strDirectory.Equals("")) //フォルダがない場合は親フォルダを使用する
			{
				strPath = Path.GetDirectoryName(strDirectory);
			}
			else
			{
				strPath = strDirectory;
			}
			folderBrowserDialog1.SelectedPath = strPath;
			DialogResult result = folderBrowserDialog1.ShowDialog();
			if (result == DialogResult.OK) 
			{
				textDirectory.Text = folderBrowserDialog1.SelectedPath;
			}
		}

		/// <summary>
		/// Overload for callers without extra track info; no extinfo is set on any entry.
		/// </summary>
		private renzoku4.PlayList convertPlayList(string[] strTracks)
		{
			return convertPlayList(strTracks, null);
		}
		/// <summary>
		/// 曲ファイル名配列をランダム再生対応リストに変換する
		/// </summary>
		private renzoku4.PlayList convertPlayList(string[] strTracks, string[] strExtinfos)
		{
			//ランダム再生対応リスト作成
			renzoku4.PlayList _PlayList = new renzoku4.PlayList();
			int i;

			// Progress runs from 0 to Length-1 because Value is set to the loop index; for a
			// single track Maximum is 0.
			progressBar.Maximum = strTracks.Length -1;
			progressBar.Value = 0;
			for (i = 0; i < strTracks.Length; i++)
			{//リストに曲を追加していく
				_PlayList.addFile(strTracks[i]);
				// Extinfos are applied only when a non-empty array is given; getTracks returns an
				// empty one for WPL, so WPL lists carry paths only. When given, it must be at
				// least as long as strTracks, since it is indexed by the same i.
				if (strExtinfos != null && strExtinfos.Length > 0)
				{
					_PlayList.setExtinfo(i, strExtinfos[i]);
				}
				progressBar.Value = i;
			}
			statusBar.Text = "プレイリスト読込終了";

			// Shuffling turns on the PlayList's Random mode, draws Count files with getFile() and
			// reads the extinfo at intNowPlayIndex right after each draw so each file keeps its
			// own info, then clears the list and re-adds the pairs in the drawn order, which is
			// the order the saved file follows.
			if (radioRandom.Checked) //ランダム再生をするなら並び替える
			{
				statusBar.Text = "並び替え実行開始";
				_PlayList.Random = true;
				ArrayList arrayList_tmp = new ArrayList();
				ArrayList arrayList_Exinfo = new ArrayList();
				progressBar.Maximum = _PlayList.Count -1;
				progressBar.Value = 0;
				for (i = 0; i < _PlayList.Count; i++)
				{
					arrayList_tmp.Add(_PlayList.getFile());
					arrayList_Exinfo.Add(_PlayList.getExtinfo(_PlayList.intNowPlayIndex));
					progressBar.Value = i;
				}
				_PlayList.ClearList();
				progressBar.Maximum = arrayList_tmp.Count -1;
				progressBar.Value = 0;
				for (i = 0; i < arrayList_tmp.Count; i++)
				{
					_PlayList.addFile(arrayList_tmp[i].ToString());
					_PlayList.setExtinfo(i, arrayList_Exinfo[i].ToString());
					progressBar.Value = i;
				}
				statusBar.Text = "並び替え実行終了";
			}

			return _PlayList;
		}

		/// <summary>
		/// M3Uとして保存する
		/// </summary>
		private bool saveM3U(renzoku4.PlayList playList, string XMLfile)
		{
			bool result = false;

			// The caller passes a name already ending in .M3U, so folder\Rock.M3U stays as it is;
			// this only forces the extension.
			string strM3UPath = Path.ChangeExtension(XMLfile, "M3U");
			result = playList.savePlayList(strM3UPath);

			return result;
		}

		/// <summary>
		/// WPLとして保存する
		/// </summary>
		private bool saveWPL(renzoku4.PlayList playList, string XMLfile)
		{
			bool result = false;

			// Forces the .WPL extension on the caller's path; the title below uses the same name
			// without its extension, e.g. Rock for folder\Rock.WPL.
			string strWPLPath = Path.ChangeExtension(XMLfile, "WPL");
			string strTmp;
			System.Text.StringBuilder strWPLHead = new System.Text.StringBuilder();
			System.Text.StringBuilder strWPLTail = new System.Text.StringBuilder();

			// Head and tail are built once; each track is written between them as a media element
			// inside seq.
			strWPLHead.Append("<?wpl version=\"1.0\"?>");
			strWPLHead.Append(Environment.NewLine);
			strWPLHead.Append("<smil>");
			strWPLHead.Append(Environment.NewLine);
			strWPLHead.Append("    <head>");
			strWPLHead.Append(Environment.NewLine);
			strWPLHead.AppendFormat("        <meta name=\"Generator\" content=\"{0}\"/>", (Application.ProductName + " -- " + Application.ProductVersion));
			strWPLHead.Append(Environment.NewLine);
			strWPLHead.AppendFormat("        <title>{0}</title>",(iXMLReader.encodeXMLString(Path.GetFileNameWithoutExtension(XMLfile))));
			strWPLHead.Append(Environment.NewLine);
			strWPLHead.Append("    </head>");
			strWPLHead.Append(Environment.NewLine);
			strWPLHead.Append("    <body>");
			strWPLHead.Append(Environment.NewLine);
			strWPLHead.Append("        <seq>");

			strWPLTail.Append("        </seq>");
			strWPLTail.Append(Environment.NewLine);
			strWPLTail.Append("    </body>");
			strWPLTail.Append(Environment.NewLine);
			strWPLTail.Append("</smil>");

			try
			{
				// Opened with append set to false, so an existing file of the same name is
				// replaced; written as UTF-8.
				StreamWriter sw = new StreamWriter(strWPLPath, false, System.Text.Encoding.UTF8);
				try
				{
					sw.WriteLine(strWPLHead.ToString());

					for (int i = 0; i < playList.Count; i++) 
					{
						strTmp = playList.getFile(i);
						// Each path goes through iXMLReader.encodeXMLString before being placed in
						// the src attribute, as the title is.
						strTmp = iXMLReader.encodeXMLString(strTmp);
						sw.WriteLine("            <media src=\"{0}\"/>", strTmp);
						statusBar.Text = strTmp;
					}

					sw.WriteLine(strWPLTail.ToString());
					sw.Close();
				}
				finally
				{
					if (sw != null) sw.Dispose();
				}
				result = true;
			}
			catch(Exception ex)
			{
				// An error from opening or writing is reported here and becomes a false result,
				// which makes btnConvert_Click stop the batch.
				exceptionMessage("WPLファイル書き込みでエラーが発生しました。", ex);
				result = false;
			}
			return result;
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			this.Text = Application.ProductName + " " + Application.ProductVersion;

			// LoadConfig fills MyConfig by reference; on failure the user is told and a fresh
			// Config with its defaults is used instead.
			bool checkConfig = Config.LoadConfig(ref MyConfig);
			if (!checkConfig)
			{
				System.Windows.Forms.MessageBox.Show("iniファイルの読み込みに失敗しました。\nデフォルト設定をロードします。", "確認", MessageBoxButtons.OK, MessageBoxIcon.Error);
				MyConfig = new Config();
			}

			textDirectory.Text = MyConfig.PrevDirectory;
			// Output type 0 selects M3U; 1 and any unknown value select WPL.
			switch (MyConfig.OutputTYPE) 
			{
				case 0:
					this.radioM3U.Checked = true;
					break;
				case 1:
					this.radioWPL.Checked = true;
					break;
				default:
					this.radioWPL.Checked = true;
					break;
			}
			this.radioRandom.Checked = MyConfig.Random;

			// Showing and painting the form first lets it appear before the COM connection and
			// playlist fetch below, which can take a while.
			this.Show();
			this.Update();

			statusBar.Text = "iTu○○○との接続確認中...";
			myTunesCtrl = new iTuxxxListConverter.iTunes.iTunesCtrl();
			// Setting these fires checkLibrary_CheckStateChanged, and so reload, only when a
			// stored value is true, since the designer starts both unchecked.
			checkLibrary.CheckState = MyConfig.Library ? CheckState.Checked : CheckState.Unchecked;
			checkMusicList.CheckState = MyConfig.Musiclist ? CheckState.Checked : CheckState.Unchecked;

			// When both are stored as true the two change events have already reloaded, so this
			// call is skipped; otherwise it makes sure the list is filled at least once.
			if (!MyConfig.Library || !MyConfig.Musiclist)
			{
				reload();
			}

			statusBar.Text = "【準備完了！】";
		}

		/// <summary>
		/// Pairs a playlist's COM ID with its name; aryPlayLists holds these at the same indexes as
		/// the list box items.
		/// </summary>
		private struct PLAYLISTS
		{
			public int intPlayListID;
			public string strPlayListName;
		}

		/// <summary>
		/// Rebuilt on every reload; convert looks entries up by list box index.
		/// </summary>
		private PLAYLISTS[] aryPlayLists;

		private void MainForm_Closed(object sender, System.EventArgs e)
		{
			MyConfig.PrevDirectory = textDirectory.Text;
			// Saved as 0 for M3U and 1 otherwise, the same mapping MainForm_Load reads.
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
			MyConfig.SaveConfig();
		}

		/// <summary>
		/// Converts the playlist at list box position index and returns false on any failure so the
		/// caller stops; a playlist with no file tracks writes no file and still returns true.
		/// </summary>
		private bool convert(int index)
		{
			bool blnOutput = true;
			int intTrackCount = 0;
			string[] strTracks = null;
			string[] strExtinfos = null;
			//出力先確認
			textDirectory.Text = renzoku4.IO.PathUtil.RemoveEndsSeparator(textDirectory.Text);
			if (!Directory.Exists(textDirectory.Text))
			{
				blnOutput = false;
				MessageBox.Show("保存先ディレクトリが存在しません。", "保存エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return blnOutput;
			}
			string strFilePath = textDirectory.Text;
			string strPlayListName;
			try
			{
				// An out-of-range index or a null array ends here as a reported error.
				strPlayListName = aryPlayLists[index].strPlayListName;
			}
			catch (Exception ex)
			{
				exceptionMessage("プレイリスト名取得時にエラーが発生しました。", ex);
				return false;
			}

			statusBar.Text = strPlayListName + " トラック取得開始";

			try
			{
				// The count is only shown in the status bar; conversion uses whatever getTracks
				// returns.
				intTrackCount = myTunesCtrl.getTrackCount(aryPlayLists[index].intPlayListID);
				statusBar.Text = strPlayListName + " トラック取得開始 ： " + intTrackCount.ToString() + "トラック";

				// M3U asks getTracks for #EXTINF lines as well; WPL only needs the paths.
				if (radioM3U.Checked)
				{
					myTunesCtrl.getTracks(true, aryPlayLists[index].intPlayListID, out strTracks ,out strExtinfos);
				}
				else if (radioWPL.Checked)
				{
					myTunesCtrl.getTracks(false, aryPlayLists[index].intPlayListID, out strTracks ,out strExtinfos);
				}

			}
			catch(Exception ex)
			{
				exceptionMessage(strPlayListName + " のトラック取得時にエラーが発生しました。", ex);
				return false;
			}

			statusBar.Text = strPlayListName + " トラック取得終了";

			if (strTracks != null && strTracks.Length > 0)
			{
				renzoku4.PlayList _PlayList = convertPlayList(strTracks, strExtinfos);
				if (radioM3U.Checked)
				{
					// File name is folder plus playlist name, e.g. C:\out and Rock give
					// C:\out\Rock.M3U.
					blnOutput = saveM3U(_PlayList, strFilePath +"\\"+ strPlayListName + ".M3U");
				}
				else if (radioWPL.Checked)
				{
					blnOutput = saveWPL(_PlayList, strFilePath +"\\"+ strPlayListName + ".WPL");
				}

				if (blnOutput)
				{
					statusBar.Text = strPlayListName + " 変換成功しました。";
				}
				else
				{
					statusBar.Text = strPlayListName + " 変換失敗しました。";
				}
			}

			return blnOutput;
		}

		private void btnReload_Click(object sender, System.EventArgs e)
		{
			reload();
		}

		/// <summary>
		/// Fetches the playlists allowed by the two check boxes, rebuilds aryPlayLists and the list
		/// box from them in the same order and selects all; any failure, including a null result,
		/// is shown through exceptionMessage and skips the completion status.
		/// </summary>
		private void reload()
		{
			statusBar.Text = "iTu○○○のプレイリスト一覧を取得中...";
			try
			{
				int[] aryID = null;
				string[] aryName = null;

				myTunesCtrl.getPlayListInfo(checkLibrary.Checked, checkMusicList.Checked, ref aryID, ref aryName);

				aryPlayLists = new PLAYLISTS[aryID.Length];

				// The old items are cleared even when there are no playlists, so the list box never
				// shows entries that aryPlayLists no longer holds.
				listPlayLists.Items.Clear();
				if (aryPlayLists.Length > 0)
				{
					for (int i = 0; i < aryPlayLists.Length; i++)
					{
						aryPlayLists[i].intPlayListID = aryID[i];
						aryPlayLists[i].strPlayListName = aryName[i];
					}
					// BeginUpdate and EndUpdate keep the list box from redrawing for each added
					// name and each selection.
					listPlayLists.BeginUpdate();
					listPlayLists.Items.AddRange(aryName);
					
					setSelectedAll(true);	//デフォルトで全選択する
					listPlayLists.EndUpdate();
				}
				myTunesCtrl.disconnect();
			}
			catch(Exception ex)
			{
				exceptionMessage("iTu○○○との接続に失敗したようです。実行不能です。", ex);
				return;
			}
			statusBar.Text = "iTu○○○のプレイリスト一覧を取得完了しました。";
		}

		private void setSelectedAll(bool value)
		{
			for (int i = 0; i < listPlayLists.Items.Count; i++)
			{
				listPlayLists.SetSelected(i, value);
			}
		}

		/// <summary>
		/// Converts every selected playlist in list order, deselecting each one after it succeeds,
		/// so after a failure the still-selected items are the failed one and those not yet tried.
		/// </summary>
		private void btnConvert_Click(object sender, System.EventArgs e)
		{
			int intCount = 0;
			bool blnOutput = true;
			progressBar.Value = 0;
			for (int i = 0; i < listPlayLists.Items.Count; i++)
			{
				if (listPlayLists.GetSelected(i))
				{
					intCount ++;
					blnOutput = convert(i);
					if (!blnOutput)
					{
						break;
					}
					listPlayLists.SetSelected(i, false);
					// Repaints the list after every fifth conversion (5, 10, ...) so deselections
					// show during long batches.
					if (Math.IEEERemainder(intCount, 5) == 0)
					{
						listPlayLists.Update();
					}
				}
			}
			listPlayLists.Update();
			// Releases the COM connection once the batch ends.
			myTunesCtrl.disconnect();
			if (intCount == 0)
			{
				MessageBox.Show("変換対象リストが選択されていません。", "未選択", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			// After a failure the status bar keeps what convert reported.
			if (blnOutput)
			{
				statusBar.Text =  intCount + " 件変換終了しました。";
			}
		}

		private void btnSelectAll_Click(object sender, System.EventArgs e)
		{
			setSelectedAll(true);
		}

		/// <summary>
		/// Shared by both check boxes: changing either filter refetches the playlist list, which
		/// also resets the selection to all.
		/// </summary>
		private void checkLibrary_CheckStateChanged(object sender, System.EventArgs e)
		{
			reload();
		}

		private void btnRemoveDeadTracks_Click(object sender, System.EventArgs e)
		{
			// Only Yes proceeds; with YesNo buttons No is the only other result.
			DialogResult result = System.Windows.Forms.MessageBox.Show("実体が存在しないトラックをライブラリからを消去します。実行しますか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
			switch(result)
			{
				case DialogResult.Yes:
					break;
				case DialogResult.No:
					return;
			}
			statusBar.Text = "RemoveDeadTracks実行中...";
			// The progress handler is attached only for this run and removed on both the success
			// and error paths, so repeated clicks never stack handlers.
			myTunesCtrl.eProgressRemoveDeadTracks += new iTuxxxListConverter.iTunes.iTunesCtrl.intDelegate(iTunesCtrl_ProgressRemoveDeadTracks);
			int intCount = 0;
			try
			{
				// Maximum is the total library count, while progress events count only file
				// tracks, so the reported value stays within it.
				progressBar.Maximum = myTunesCtrl.getAllTrackCount();
				intCount = myTunesCtrl.removeDeadTracks();
			}
			catch(Exception ex)
			{
				myTunesCtrl.eProgressRemoveDeadTracks -= new iTuxxxListConverter.iTunes.iTunesCtrl.intDelegate(iTunesCtrl_ProgressRemoveDeadTracks);
				exceptionMessage("RemoveDeadTracks実行中にエラーが発生しました。", ex);
				return;
			}
			myTunesCtrl.eProgressRemoveDeadTracks -= new iTuxxxListConverter.iTunes.iTunesCtrl.intDelegate(iTunesCtrl_ProgressRemoveDeadTracks);
			statusBar.Text = "RemoveDeadTracks実行完了。";
			if (intCount > 0)
			{
				System.Windows.Forms.MessageBox.Show(intCount.ToString() + "個の実体が存在しないトラックをライブラリから消去しました。", "RemoveDeadTracks", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				System.Windows.Forms.MessageBox.Show("実体が存在しないトラックはライブラリにないみたいです。", "RemoveDeadTracks", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Runs on each progress event from removeDeadTracks with the number of file tracks checked
		/// before it.
		/// </summary>
		private void iTunesCtrl_ProgressRemoveDeadTracks(int arg)
		{
			progressBar.Value = arg;
		}

		/// <summary>
		/// Shows the given text with the exception message and full exception text, and leaves the
		/// given text in the status bar.
		/// </summary>
		private void exceptionMessage(string msg, Exception ex)
		{
			MessageBox.Show(msg + Environment.NewLine + ex.Message + Environment.NewLine + ex.ToString(), "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
			statusBar.Text = msg;
		}

	}
}
