/*
 * Trims all trailing slashes and backslashes: "a/b\/" becomes "a/b".
 */
using System;

namespace renzoku4.IO
{
	public class PathUtil
	{
		/// <summary>
		/// パス末尾のディレクトリ区切り文字を取り除く
		/// </summary>
		public static string RemoveEndsSeparator(string strPath)
		{
			return strPath.TrimEnd('\\', '/');
		}
	}
}
