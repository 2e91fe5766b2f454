using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using iTuxxxListConverter;
using Xunit;

// WinForms runs on one thread only.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace iTuxxxListConverter.Tests
{
	/// <summary>
	/// A temporary folder with a library file for the iTunes stand-in, and MainForm shown on it.
	/// No ini is left behind.
	/// </summary>
	public class FormTest : IDisposable
	{
		protected string strDir;
		private ArrayList aryForms = new ArrayList();

		public FormTest()
		{
			strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(strDir);
			File.Delete(iniPath());
		}

		public void Dispose()
		{
			foreach (Form form in aryForms)
			{
				form.Close();
			}
			File.Delete(iniPath());
			Directory.Delete(strDir, true);
		}

		protected static string iniPath()
		{
			return Path.ChangeExtension(typeof(MainForm).Assembly.Location, "ini");
		}

		/// <summary>
		/// A real file in the temporary folder, for a live track.
		/// </summary>
		protected string addFile(string strName)
		{
			string strPath = Path.Combine(strDir, strName);
			File.WriteAllText(strPath, "");
			return strPath;
		}

		/// <summary>
		/// Writes a new library file and points the iTunes stand-in at it.
		/// </summary>
		protected void writeLibrary(params string[] aryLines)
		{
			string strPath = Path.Combine(strDir, Guid.NewGuid().ToString() + ".txt");
			File.WriteAllLines(strPath, aryLines, Encoding.UTF8);
			Environment.SetEnvironmentVariable("ITUNES_LIBRARY", strPath);
		}

		protected MainForm showForm()
		{
			MainForm form = new MainForm();
			aryForms.Add(form);
			form.Show();
			return form;
		}

		protected static object field(MainForm form, string strName)
		{
			return typeof(MainForm).GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		protected static void click(MainForm form, string strButton)
		{
			((Button)field(form, strButton)).PerformClick();
		}

		protected static string[] items(MainForm form)
		{
			ListBox list = (ListBox)field(form, "listPlayLists");
			string[] aryItems = new string[list.Items.Count];
			list.Items.CopyTo(aryItems, 0);
			return aryItems;
		}

		protected static int selectedCount(MainForm form)
		{
			return ((ListBox)field(form, "listPlayLists")).SelectedIndices.Count;
		}
	}
}
