/*
 * Holds the output file path and text encoding for the conversion.
 */
using System.Text;

namespace iTuxxxListConverter
{
	/// <summary>
	/// 変換処理に渡す保存先と文字コード
	/// </summary>
	public class Parameters
	{
		public string SavePath;

		public Encoding SaveEncoding;
	}
}
