/*
 * Path helpers. PathAbsoluteRelative rewrites an absolute target as a path relative to a base
 * directory: it trims separators, splits both paths after their common root and counts the shared
 * leading segments. GetAbsolutePath resolves a relative path against a base file through Uri.
 * GetValidFileName rewrites characters that a file name may not hold.
 */
using System;
using System.IO;
using System.Text;

namespace renzoku4.IO
{
	public class PathUtil
	{

		/// <summary>
		/// 基準になるパスから見た相対パスを対象パスから求める。
		/// </summary>
		/// <param name="BasePath">基準になるパス</param>
		/// <param name="TargetPath">対象パス</param>
		/// <returns>基準になるパスから見た相対パス</returns>
		public static String PathAbsoluteRelative(String BasePath, String TargetPath)
		{
			String BaseDrive = Path.GetPathRoot(BasePath);
			String TargetDrive = Path.GetPathRoot(TargetPath);
			// Paths with different roots, such as two drive letters, cannot be related, so this
			// throws; savePlayListRelative catches it and writes the absolute path instead.
			if (BaseDrive != TargetDrive)
				throw new ArgumentException("双方のパスが関連のないパスです。", "BasePath TargetPath");

			//セパレーターで区切る
			String[] Base = RemoveStartsSeparator(RemoveEndsSeparator(BasePath).Substring(BaseDrive.Length)).Split(Path.DirectorySeparatorChar);
			String[] Target = RemoveStartsSeparator(RemoveEndsSeparator(TargetPath).Substring(TargetDrive.Length)).Split(Path.DirectorySeparatorChar);
			//同じフォルダを除外する
			int i = 0;
			for (i = 0; i < Base.Length; i++)
			{
				// Counts the shared leading segments. Example: base C:\a\b and target C:\a\c\d.mp3
				// split into [a,b] and [a,c,d.mp3], so i stops at 1.
				if (Target.Length <= i || Base[i] != Target[i])
					break;
			}

			bool Backward = false;
			bool Forward = false;
			// A base that splits into one empty segment has nothing to climb out of, so only
			// forward steps are written. Otherwise, if both lists are longer than i, the result
			// climbs up and then descends. If only the base is longer, it only climbs; if only the
			// target is longer, it only descends. Equal paths give an empty string.
			if (Base.Length == 1 && Base[0] == "")
			{
				Forward = true;
			}
			else if (Base.Length > i && Target.Length > i)
			{
				Backward = true;
				Forward = true;
			}
			else if (Base.Length > i)
			{
				Backward = true;
			}
			else if (Target.Length > i)
			{
				Forward = true;
			}
			else
			{
				return "";
			}

			String Result = "";
			//後方移動数を足す
			if (Backward)
			{
				// One ".." is added per unmatched base segment. The example gives "..", and
				// appending c and d.mp3 then yields ..\c\d.mp3.
				for (int j = 0; j < Base.Length - i; j++)
				{
					if (Result != "")
						Result = Path.Combine(Result, "..");
					else
						Result = "..";
				}
			}
			//前方移動数を足す
			if (Forward)
			{
				for (int j = i; j < Target.Length;j++)
				{
					Result = Path.Combine(Result,Target[j]);
				}
			}
			return Result;
		}


		/// <summary>
		/// String型文字列の終端にセパレータを追加。
		/// </summary>
		/// <param name="path">文字列</param>
		/// <returns>string</returns>
		public static String AddEndsSeparator(String path)
		{
			if (path == null)
				throw new System.ArgumentNullException("path", "pathにnullは指定できません");
			else if (path == String.Empty)
				return String.Empty;
			else if(path.EndsWith(Path.DirectorySeparatorChar.ToString()))
				return path;
			else
				return path + Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// String型文字列の終端にセパレータを削除。
		/// </summary>
		/// <param name="path">文字列</param>
		/// <returns>string</returns>
		public static String RemoveEndsSeparator(String path)
		{
			if (path == null)
				throw new System.ArgumentNullException("path", "pathにnullは指定できません");
			else if (path == String.Empty)
				return String.Empty;
			else if (path.EndsWith(Path.DirectorySeparatorChar.ToString()))
				return path.Substring(0, path.Length - 1);
			else
				return path;
		}

		/// <summary>
		/// String型文字列の始点のセパレータを削除
		/// </summary>
		/// <param name="path">文字列</param>
		/// <returns>string</returns>
		public static String RemoveStartsSeparator(String path)
		{
			if (path == null)
				throw new System.ArgumentNullException("path", "pathにnullは指定できません");
			else if (path == String.Empty)
				return String.Empty;
			else if (path[0] == '\\')
				return path.Substring(1);
			else
				return path;
		}

		public static String GetAbsolutePath(String BasePath ,String TargetPath)
        {
			System.Uri BasePathUri = new Uri(BasePath);
			// # is escaped so Uri does not read it as a fragment, and LocalPath unescapes it
			// again. The last segment of BasePath is replaced, so passing a playlist file resolves
			// against that file's folder.
			System.Uri AbsolutePathUri = new Uri(BasePathUri, TargetPath.Replace("#", "%23"));
			String AbsolutePath = AbsolutePathUri.LocalPath;
			return AbsolutePath;
		}
		public static string GetValidFileName(string target)
        {
			//レンゾクは\/:*?"<>|でファイル名を置き換えるみたいだ
			StringBuilder sb = new StringBuilder(target);
			sb.Replace("\\", "￥");
			sb.Replace("/", "／");
			sb.Replace(":", "：");
			sb.Replace("*", "＊");
			sb.Replace("?", "？");
			sb.Replace("|", "｜");
			sb.Replace("\"", "”");
			sb.Replace("<", "＜");
			sb.Replace(">", "＞");
			//ムリポな繰り返し対策
			char[] invalidchars = System.IO.Path.GetInvalidFileNameChars();
			// The reserved characters above have become full-width lookalikes that stay valid;
			// anything else the platform rejects becomes an underscore.
			foreach (char c in invalidchars)
			{
				sb.Replace(c,'_');
			}
			return sb.ToString();
		}
	}
}
