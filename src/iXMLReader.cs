/*
 * The constructor collects every track Location from an XML library file and turns each file URI
 * into a local path, which getPathList returns. encodeXMLString escapes the five XML special
 * characters.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Collections;

namespace iTuxxxListConverter
{
    public class iXMLReader
    {
#region "クラス変数"
		//XMLElementから取得したPathをArrayList
		private ArrayList aryPath = new ArrayList();

		//XMLElement
		//数分タグ項目名を変更できないので定数を使ってミス防止
		private String KEY = "key";
		private String LOCATION = "Location";
		private String STRINGvalue = "string";
#endregion

#region "コンストラクタ"
		public iXMLReader(String XMLfile)
        {
			try
			{
				if(!System.IO.File.Exists(XMLfile))throw new System.IO.FileNotFoundException();
				using (XmlTextReader reader = new XmlTextReader(XMLfile))
				{
					// DTDs are ignored, and no external resources are resolved.
					reader.DtdProcessing = DtdProcessing.Ignore;
					reader.XmlResolver = null;
					while (reader.Read())
					{
						switch (reader.NodeType)
						{
							case XmlNodeType.Element:
								// ReadString returns the key's text. A match needs the string
								// element to be the very next node after </key>: any other node,
								// whitespace included, ends the inner loop without adding
								// anything.
								if (reader.LocalName == KEY && reader.ReadString() == LOCATION)
								{
									while (reader.Read())
									{
										if (reader.LocalName == STRINGvalue)
										{
											aryPath.Add(reader.ReadString());
											break;
										}
										else
										{
											break;
										}
									}
								}
								break;
							case XmlNodeType.EndElement:
								break;
						}
					}
				}
				//ネットワークドライブ対応(ver1.0.1.1)
				for(int i = 0;i < aryPath.Count;i++)
                {
					Uri u = new Uri(aryPath[i].ToString());
					StringBuilder sb = new StringBuilder(u.LocalPath);
					// For a loopback host, the \\host\ prefix is removed from the local path.
					if(u.IsLoopback)
                    {
						//ネットワークが\\PC名\で始まる場合
						String Authority = "\\"+"\\" + u.Authority + "\\";

						System.Console.WriteLine(Authority);
						sb.Replace(Authority, "");
					}

					// The list now holds StringBuilder objects rather than strings, so callers
					// need ToString.
					aryPath[i] = sb;
					System.Console.WriteLine(aryPath[i].ToString());
				}

			}
			catch(Exception ex)
            {
				//失敗したらどぼん
				throw ex;
            }
        }
		#endregion

#region "メソッド"
		//取得した結果を返す
		public ArrayList getPathList()
		{ return aryPath; }

		//XMLで使えない文字を置換し直す
		//ver1.0.1.0
		public static String encodeXMLString(string target)
		{
			StringBuilder sb = new StringBuilder(target);
			// & is replaced first so that the & of the later entities is not escaped twice; text
			// already holding &lt; still becomes &amp;lt;.
			sb.Replace("&", "&amp;");
			sb.Replace("<", "&lt;");
			sb.Replace(">", "&gt;");
			sb.Replace("\"", "&quot;");
			sb.Replace("'", "&apos;");
			return sb.ToString();
		}
		#endregion
	}
}
