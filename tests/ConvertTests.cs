/*
 * Drives MainForm's convert button against the stub library and checks the playlist files written
 * to an out folder. The tests cover M3U lines, a halt at a playlist that cannot be written, XML
 * escaping in WPL output, and shuffled order.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace iTuxxxListConverter.Tests
{
	public class ConvertTests : FormTest
	{
		private string strOut;

		public ConvertTests()
		{
			strOut = Path.Combine(strDir, "out");
			Directory.CreateDirectory(strOut);
		}

		/// <summary>
		/// The folder is given with a trailing slash, yet the files are still expected directly
		/// inside strOut.
		/// </summary>
		private void convert(MainForm form, string strRadio)
		{
			((TextBox)field(form, "textDirectory")).Text = strOut + "/";
			((RadioButton)field(form, strRadio)).Checked = true;
			click(form, "btnConvert");
		}

		private string[] readOut(string strName)
		{
			return File.ReadAllLines(Path.Combine(strOut, strName), Encoding.Default);
		}

		[Fact]
		public void M3UInOrderHoldsEachFileTrackWithItsExtinf()
		{
			string strOne = addFile("one.mp3");
			string strTwo = addFile("two.mp3");
			writeLibrary("Library\tライブラリ", "User\tRock",
				strOne + "\tOne\tAlbum\t100",
				strTwo + "\tTwo\t\t200",
				strDir + "/gone.mp3\tGone\tAlbum\t300",
				"http://example.com/radio\tRadio\t\t0",
				"User\tJazz", strTwo + "\tTwo\t\t200");
			MainForm form = showForm();
			convert(form, "radioM3U");

			// Each EXTINF line gives the duration, then "album - name", and a track without an
			// album shows its file name instead (two.mp3). gone.mp3 keeps its EXTINF line but gets
			// an empty path, because the stub reports a missing file with an empty location. The
			// URL track is left out.
			Assert.Equal(new string[] { "#EXTM3U", "#EXTINF:100,Album - One", strOne, "#EXTINF:200,two.mp3 - Two", strTwo,
				"#EXTINF:300,Album - Gone", "" }, readOut("Rock.M3U"));
			Assert.Equal(new string[] { "#EXTM3U", "#EXTINF:200,two.mp3 - Two", strTwo }, readOut("Jazz.M3U"));
			Assert.Equal(0, selectedCount(form));
			Assert.Equal("2 件変換終了しました。", ((StatusBar)field(form, "statusBar")).Text);
		}

		[Fact]
		public void ConvertStopsAtAPlaylistThatCannotBeWritten()
		{
			string strOne = addFile("one.mp3") + "\tOne\tAlbum\t100";
			// The name no/such contains a slash, so its output path points into a folder that does
			// not exist and the write fails.
			writeLibrary("Library\tライブラリ", "User\tA", strOne, "User\tno/such", strOne, "User\tB", strOne);
			MainForm form = showForm();
			convert(form, "radioM3U");

			Assert.True(File.Exists(Path.Combine(strOut, "A.M3U")));
			Assert.False(File.Exists(Path.Combine(strOut, "B.M3U")));
			// A was converted and deselected. no/such and B stay selected, so conversion stops at
			// the first failure and never tries B.
			Assert.Equal(2, selectedCount(form));
			Assert.Equal("no/such 変換失敗しました。", ((StatusBar)field(form, "statusBar")).Text);
		}

		[Fact]
		public void WPLEscapesPathsAndTakesThePlaylistNameAsTitle()
		{
			string strOdd = addFile("R&B \"live\" 'mix'.mp3");
			string strOne = addFile("one.mp3");
			writeLibrary("Library\tライブラリ", "User\tR&B", strOdd + "\tOdd\tAlbum\t100", "http://example.com/radio\tRadio\t\t0",
				strOne + "\tOne\tAlbum\t100");
			MainForm form = showForm();
			convert(form, "radioWPL");

			ArrayList aryMedia = new ArrayList();
			string[] aryLines = readOut("R&B.WPL");
			foreach (string strLine in aryLines)
			{
				if (strLine.Trim().StartsWith("<media"))
				{
					aryMedia.Add(strLine.Trim());
				}
			}
			// In the path, the ampersand and the double and single quotes become &amp;, &quot; and
			// &apos;. The URL track gives no media entry.
			Assert.Equal(new string[] { "<media src=\"" + strDir + "/R&amp;B &quot;live&quot; &apos;mix&apos;.mp3\"/>",
				"<media src=\"" + strOne + "\"/>" }, (string[])aryMedia.ToArray(typeof(string)));
			Assert.Contains("        <title>R&amp;B</title>", aryLines);
		}

		[Fact]
		public void RandomOrderShufflesTracksKeepingEachExtinfAboveItsPath()
		{
			string[] aryLibrary = new string[12];
			aryLibrary[0] = "Library\tライブラリ";
			aryLibrary[1] = "User\tMix";
			for (int i = 0; i < 10; i++)
			{
				aryLibrary[i + 2] = addFile("t" + i + ".mp3") + "\tT" + i + "\tAlbum\t" + i;
			}
			writeLibrary(aryLibrary);
			MainForm form = showForm();
			((RadioButton)field(form, "radioRandom")).Checked = true;
			convert(form, "radioM3U");

			string[] aryLines = readOut("Mix.M3U");
			// One #EXTM3U line, plus an EXTINF line and a path line for each of ten tracks, makes
			// 21 lines.
			Assert.Equal(21, aryLines.Length);
			ArrayList aryOrder = new ArrayList();
			for (int i = 1; i < aryLines.Length; i += 2)
			{
				int intTrack = int.Parse(Path.GetFileNameWithoutExtension(aryLines[i + 1]).Substring(1));
				Assert.Equal("#EXTINF:" + intTrack + ",Album - T" + intTrack, aryLines[i]);
				Assert.False(aryOrder.Contains(intTrack));
				aryOrder.Add(intTrack);
			}
			// A correct shuffle still returns 0 to 9 in order with odds of 1 in 3,628,800 (10!).
			Assert.NotEqual(new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, (int[])aryOrder.ToArray(typeof(int)));
		}
	}
}
