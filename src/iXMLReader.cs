using System;

namespace iTuxxxListConverter
{
	public class iXMLReader
	{
		/// <summary>
		/// XMLの属性値に使えるように &amp; &lt; &gt; " ' をエスケープする
		/// </summary>
		public static string encodeXMLString(string strValue)
		{
			return System.Security.SecurityElement.Escape(strValue);
		}
	}
}
