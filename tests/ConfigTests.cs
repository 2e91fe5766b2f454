/*
 * Checks that settings chosen on one window are saved when it closes and restored by the next
 * window. It also checks that a malformed value in the ini file makes LoadConfig report failure.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace iTuxxxListConverter.Tests
{
	public class ConfigTests : FormTest
	{
		[Fact]
		public void SettingsSavedOnCloseComeBackInTheNextWindow()
		{
			writeLibrary("Library\tライブラリ", "User\tミュージック", "User\tA");
			MainForm form = showForm();
			((TextBox)field(form, "textDirectory")).Text = strDir;
			((RadioButton)field(form, "radioWPL")).Checked = true;
			((RadioButton)field(form, "radioRandom")).Checked = true;
			((CheckBox)field(form, "checkLibrary")).CheckState = CheckState.Checked;
			((CheckBox)field(form, "checkMusicList")).CheckState = CheckState.Checked;
			// Closing the form is the step that saves the settings, and the second showForm reads
			// them back.
			form.Close();

			form = showForm();
			Assert.Equal(strDir, ((TextBox)field(form, "textDirectory")).Text);
			Assert.True(((RadioButton)field(form, "radioWPL")).Checked);
			Assert.True(((RadioButton)field(form, "radioRandom")).Checked);
			Assert.True(((CheckBox)field(form, "checkLibrary")).Checked);
			Assert.True(((CheckBox)field(form, "checkMusicList")).Checked);
			// Both check boxes come back checked, so the list again shows the library and ミュージック
			// playlists ahead of the user playlist.
			Assert.Equal(new string[] { "ライブラリ", "ミュージック", "A" }, items(form));
		}

		[Fact]
		public void AValueThatDoesNotParseFailsTheLoad()
		{
			File.WriteAllLines(iniPath(), new string[] { "PrevDirectory=" + strDir, "OutputTYPE=abc" });
			Config config = null;
			Assert.False(Config.LoadConfig(ref config));
		}
	}
}
