// Stand-in for Microsoft.WindowsAPICodePack.Taskbar: there is no Windows taskbar here.
// IsPlatformSupported answers false, as the real library does where the taskbar is missing,
// so MyTaskbarManager does nothing; the other members are there for the build only.
using System;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
	public enum TaskbarProgressBarState
	{
		NoProgress,
		Indeterminate,
		Normal,
		Error,
		Paused
	}

	public class TaskbarManager
	{
		public static bool IsPlatformSupported { get { return false; } }

		public static TaskbarManager Instance { get { throw new PlatformNotSupportedException(); } }

		public void SetProgressState(TaskbarProgressBarState state)
		{
			throw new PlatformNotSupportedException();
		}

		public void SetProgressValue(int currentValue, int maximumValue)
		{
			throw new PlatformNotSupportedException();
		}
	}
}
