using System;
using System.Runtime.InteropServices;

namespace GRemote
{
	/// <summary>
	/// A low-level keyboard hook through coredll that hands each key on.
	/// </summary>
	public class HookKeys
	{
		private const int WH_KEYBOARD_LL = 20;

		private delegate int HookProc(int code, IntPtr wParam, IntPtr lParam);

		[DllImport("coredll.dll")]
		private static extern IntPtr SetWindowsHookEx(int idHook, HookProc proc, IntPtr hMod, int threadId);

		[DllImport("coredll.dll")]
		private static extern bool UnhookWindowsHookEx(IntPtr hook);

		[DllImport("coredll.dll")]
		private static extern int CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Kept in a field so the delegate lives as long as the hook.
		/// </summary>
		private HookProc proc;

		private IntPtr hook;

		public void Start()
		{
			this.proc = this.OnKey;
			this.hook = SetWindowsHookEx(WH_KEYBOARD_LL, this.proc, IntPtr.Zero, 0);
		}

		public void Stop()
		{
			UnhookWindowsHookEx(this.hook);
			this.hook = IntPtr.Zero;
		}

		private int OnKey(int code, IntPtr wParam, IntPtr lParam)
		{
			return CallNextHookEx(this.hook, code, wParam, lParam);
		}
	}
}
