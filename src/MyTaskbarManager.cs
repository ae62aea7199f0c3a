/*
 * Shows progress and status on the application's taskbar button through the Windows API Code Pack
 * taskbar singleton. Every method first checks platform support and returns silently where it is
 * missing, and the class keeps no state of its own.
 */
using Microsoft.WindowsAPICodePack.Taskbar;
namespace iTuxxxListConverter
{
internal class MyTaskbarManager
{
    public static void SetProgressNormalValue(int value, int max)
    {
        if (!TaskbarManager.IsPlatformSupported)
        {
            return;
        }
        // A negative value or maximum is ignored, so the bar keeps whatever state it last showed.
        if (value < 0 || max < 0)
        {
            return;
        }
        // Switching to Normal first turns an earlier error, paused or indeterminate display back
        // into a plain bar.
        TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Normal);
        TaskbarManager.Instance.SetProgressValue(value, max);
    }
    public static void ClearProgress()
    {
        if (!TaskbarManager.IsPlatformSupported)
        {
            return;
        }
        // NoProgress removes the bar from the button entirely.
        TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.NoProgress);
    }
    public static void SetError()
    {
        if (!TaskbarManager.IsPlatformSupported)
        {
            return;
        }
        TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Error);
    }
    public static void SetPaused()
    {
        if (!TaskbarManager.IsPlatformSupported)
        {
            return;
        }
        TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Paused);
    }
    public static void SetIndeterminate()
    {
        if (!TaskbarManager.IsPlatformSupported)
        {
            return;
        }
        TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Indeterminate);
    }
}
}
