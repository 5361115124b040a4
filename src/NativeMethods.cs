using System;
using System.Runtime.InteropServices;

namespace ClockWPF
{
	/// <summary>
	/// The Win32 calls of the clock's windows.
	/// </summary>
	internal static class NativeMethods
	{
		internal const int GWL_EXSTYLE = -20;
		/// <summary>Extended window style that lets clicks pass through the window.</summary>
		internal const int WS_EX_TRANSPARENT = 0x20;
		internal const int SWP_NOACTIVATE = 0x10;
		/// <summary>AllowSetForegroundWindow's process id for any process.</summary>
		internal const int ASFW_ANY = -1;

		/// <summary>Power setting of the display: on, off or dimmed (WM_POWERBROADCAST).</summary>
		internal static readonly Guid GUID_CONSOLE_DISPLAY_STATE = new Guid("6FE69556-704A-47A0-8F24-C28D936FDA47");

		/// <summary>
		/// The lParam of PBT_POWERSETTINGCHANGE. Data is read as a DWORD, the size that the display state has.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct POWERBROADCAST_SETTING
		{
			public Guid PowerSetting;
			public int DataLength;
			public int Data;
		}

		[StructLayout(LayoutKind.Sequential)]
		struct MARGINS
		{
			public int Left, Right, Top, Bottom;
		}

		// System.Drawing.Rectangle has the layout of RECT, so its X, Y, Width and Height hold left, top,
		// right and bottom.
		[DllImport("user32.dll")]
		internal static extern bool GetClientRect(IntPtr hWnd, out System.Drawing.Rectangle lpRect);

		[DllImport("user32.dll")]
		internal static extern bool GetWindowRect(IntPtr hWnd, out System.Drawing.Rectangle lpRect);

		[DllImport("user32.dll")]
		internal static extern bool IsWindowEnabled(IntPtr hWnd);

		[DllImport("user32.dll")]
		internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		[DllImport("user32.dll")]
		internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);

		[DllImport("user32.dll")]
		internal static extern bool AllowSetForegroundWindow(int dwProcessId);

		[DllImport("wininet.dll")]
		internal static extern bool InternetGetConnectedState(out int lpdwFlags, int dwReserved);

		[DllImport("user32.dll")]
		internal static extern IntPtr RegisterPowerSettingNotification(IntPtr hRecipient, ref Guid PowerSettingGuid, int Flags);

		[DllImport("user32.dll")]
		internal static extern bool UnregisterPowerSettingNotification(IntPtr Handle);

		[DllImport("wtsapi32.dll")]
		internal static extern bool WTSRegisterSessionNotification(IntPtr hWnd, int dwFlags);

		[DllImport("wtsapi32.dll")]
		internal static extern bool WTSUnRegisterSessionNotification(IntPtr hWnd);

		[DllImport("dwmapi.dll")]
		static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);

		[DllImport("dwmapi.dll")]
		static extern int DwmGetWindowAttribute(IntPtr hwnd, int dwAttribute, out int pvAttribute, int cbAttribute);

		/// <summary>
		/// Extends the glass frame over the whole window, so its transparent pixels show what is behind it.
		/// </summary>
		internal static void SeeThroughGlass(IntPtr hwnd)
		{
			var margins = new MARGINS { Left = -1, Right = -1, Top = -1, Bottom = -1 };
			DwmExtendFrameIntoClientArea(hwnd, ref margins);
		}

		/// <summary>
		/// Whether the window is cloaked (DWMWA_CLOAKED), for example on another virtual desktop: unseen though shown.
		/// </summary>
		internal static bool IsCloaked(IntPtr hwnd)
		{
			return DwmGetWindowAttribute(hwnd, 14, out int cloaked, sizeof(int)) == 0 && cloaked != 0;
		}
	}
}
