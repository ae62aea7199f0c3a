/*
 * Declares the P/Invoke enums, struct and entry point that call the shell file operation to delete
 * files.
 */
using System;
using System.Runtime.InteropServices;

namespace renzoku4
{
	/// <summary>
	/// shell32のSHFileOperation（ごみ箱へのファイル削除など）
	/// </summary>
	public class SHFile
	{
		public enum FOFunc : uint
		{
			FO_DELETE = 0x0003
		}

		[Flags]
		public enum FOFlags : ushort
		{
			FOF_NOCONFIRMATION = 0x0010,
			FOF_ALLOWUNDO = 0x0040
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct SHFILEOPSTRUCT
		{
			public IntPtr hwnd;
			public FOFunc wFunc;
			/// <summary>
			/// The shell reads this as a list of paths ended by two null characters, so a single
			/// path needs an extra trailing null.
			/// </summary>
			public string pFrom;
			public string pTo;
			public FOFlags fFlags;
			public bool fAnyOperationsAborted;
			public IntPtr hNameMappings;
			public string lpszProgressTitle;
		}

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		public static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);
	}
}
