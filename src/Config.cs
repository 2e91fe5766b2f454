/*
 * Keeps the converter's five settings as key=value lines in a UTF-8 file next to the assembly,
 * with its extension changed to ini. LoadConfig first replaces the caller's reference with a
 * default Config, so the caller holds a fresh object even when loading fails. SaveConfig writes
 * every field back in the same format.
 */
using System;
using System.IO;
using System.Text;

namespace iTuxxxListConverter
{
	/// <summary>
	/// 設定（プログラムと同じ場所の iTuxxxListConverter.ini）
	/// </summary>
	public class Config
	{
		public string PrevDirectory = "";
		public int OutputTYPE = 0;	//0:M3U 1:WPL
		public bool Random = false;
		public bool Library = false;
		public bool Musiclist = false;

		private static string getIniPath()
		{
			// For an assembly at app\Conv.exe this gives app\Conv.ini.
			return Path.ChangeExtension(typeof(Config).Assembly.Location, "ini");
		}

		/// <summary>
		/// iniファイルを読み込む。iniがなければデフォルト設定。読めない値があればfalse
		/// </summary>
		public static bool LoadConfig(ref Config config)
		{
			config = new Config();
			if (!File.Exists(getIniPath()))
			{
				return true;
			}
			try
			{
				foreach (string strLine in File.ReadAllLines(getIniPath(), Encoding.UTF8))
				{
					// The line is split only at its first '=', so a value such as a path may
					// itself contain '='. Lines without an '=' and lines with unknown keys are
					// skipped.
					int intPos = strLine.IndexOf('=');
					if (intPos < 0)
					{
						continue;
					}
					string strValue = strLine.Substring(intPos + 1);
					switch (strLine.Substring(0, intPos))
					{
						case "PrevDirectory":
							config.PrevDirectory = strValue;
							break;
						case "OutputTYPE":
							// A value that does not parse throws into the catch below, and the
							// load returns false. Fields read before that line keep the values
							// they were given.
							config.OutputTYPE = int.Parse(strValue);
							break;
						case "Random":
							config.Random = bool.Parse(strValue);
							break;
						case "Library":
							config.Library = bool.Parse(strValue);
							break;
						case "Musiclist":
							config.Musiclist = bool.Parse(strValue);
							break;
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		public void SaveConfig()
		{
			File.WriteAllLines(getIniPath(), new string[] {
				"PrevDirectory=" + PrevDirectory,
				"OutputTYPE=" + OutputTYPE.ToString(),
				"Random=" + Random.ToString(),
				"Library=" + Library.ToString(),
				"Musiclist=" + Musiclist.ToString()}, Encoding.UTF8);
		}
	}
}
