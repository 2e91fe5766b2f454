/*
 * Holds a list of file paths, each paired with an extended-info line at the same index. It hands
 * them out one at a time, either in sequence or as a shuffle that visits every file once per
 * round. addFile keeps the two lists the same length, and savePlayList writes them as an M3U text
 * file in the system's default encoding.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace renzoku4
{
	/// <summary>
	/// ランダム再生対応のプレイリスト
	/// </summary>
	public class PlayList
	{
		private ArrayList aryFiles = new ArrayList();
		private ArrayList aryExtinfos = new ArrayList();
		// ランダム再生でまだ再生していないファイルの番号
		private ArrayList aryRest = new ArrayList();
		private System.Random rnd = new System.Random();

		/// <summary>
		/// trueの間、getFile()はランダムな順序で返す
		/// </summary>
		public bool Random = false;
		/// <summary>
		/// getFile()が最後に返したファイルの番号
		/// </summary>
		public int intNowPlayIndex = -1;

		public int Count
		{
			get { return aryFiles.Count; }
		}

		public void addFile(string strFile)
		{
			aryFiles.Add(strFile);
			aryExtinfos.Add("");
		}

		public string getFile(int index)
		{
			return (string)aryFiles[index];
		}

		public void setExtinfo(int index, string strExtinfo)
		{
			aryExtinfos[index] = strExtinfo;
		}

		public string getExtinfo(int index)
		{
			return (string)aryExtinfos[index];
		}

		public void ClearList()
		{
			aryFiles.Clear();
			aryExtinfos.Clear();
			aryRest.Clear();
			intNowPlayIndex = -1;
		}

		/// <summary>
		/// 次に再生するファイルを返す。ランダムなら全ファイルを一度ずつ返してから次の周に入る
		/// </summary>
		public string getFile()
		{
			if (Random)
			{
				if (aryRest.Count == 0)
				{
					// When a round runs out, the pool is refilled with every index. With three
					// files the picks might run 2, 0, 1 before the next refill.
					for (int i = 0; i < aryFiles.Count; i++)
					{
						aryRest.Add(i);
					}
				}
				int intPick = rnd.Next(aryRest.Count);
				intNowPlayIndex = (int)aryRest[intPick];
				aryRest.RemoveAt(intPick);
			}
			else
			{
				// Starting from -1, the first call gives index 0, and the index wraps to 0 after
				// the last file. On an empty list this throws, since % 0 divides by zero.
				intNowPlayIndex = (intNowPlayIndex + 1) % aryFiles.Count;
			}
			return getFile(intNowPlayIndex);
		}

		/// <summary>
		/// 拡張M3U形式で保存する
		/// </summary>
		public bool savePlayList(string path)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("#EXTM3U");
			sb.Append(Environment.NewLine);
			for (int i = 0; i < aryFiles.Count; i++)
			{
				// A file whose extinfo is empty gets only its path line, with no info line above
				// it.
				if (getExtinfo(i) != "")
				{
					sb.Append(getExtinfo(i));
					sb.Append(Environment.NewLine);
				}
				sb.Append(getFile(i));
				sb.Append(Environment.NewLine);
			}
			try
			{
				File.WriteAllText(path, sb.ToString(), Encoding.Default);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}
	}
}
