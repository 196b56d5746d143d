/*
 * Static P/Invoke declarations for the phone's window, power and full-screen calls, plus two
 * helpers that find the window of class HHTaskBar and hide or show it.
 */
using System;
using System.Runtime.InteropServices;

namespace GRemote
{
	/// <summary>
	/// The phone's shell and power calls in coredll.dll and aygshell.dll.
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// Flags can be OR-ed together for one SHFullScreen call, e.g. SHOWTASKBAR | HIDESIPBUTTON
		/// is 0x9.
		/// </summary>
		[Flags]
		public enum SHFS
		{
			SHOWTASKBAR = 0x1,
			SHOWSIPBUTTON = 0x4,
			HIDESIPBUTTON = 0x8,
			SHOWSTARTICON = 0x10,
			HIDESTARTICON = 0x20
		}

		private const int SW_HIDE = 0;

		private const int SW_SHOW = 5;

		[DllImport("coredll.dll")]
		public static extern IntPtr GetForegroundWindow();

		[DllImport("coredll.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr FindWindow(string className, string windowName);

		[DllImport("coredll.dll")]
		private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		public static extern int SetSystemPowerState(string state, int stateFlags, int options);

		[DllImport("aygshell.dll")]
		public static extern bool SHFullScreen(IntPtr hwnd, SHFS state);

		public static void HideTaskbar()
		{
			// FindWindow matches on the class name alone; the null window name accepts any title.
			ShowWindow(FindWindow("HHTaskBar", null), SW_HIDE);
		}

		public static void UnhideTaskbar()
		{
			ShowWindow(FindWindow("HHTaskBar", null), SW_SHOW);
		}
	}
}
