using System;
using System.Runtime.InteropServices;

namespace GRemote
{
	/// <summary>
	/// Rotates the phone's display through coredll's ChangeDisplaySettingsEx.
	/// </summary>
	public class ScreenMode
	{
		/// <summary>
		/// The DEVMODE fields that a rotation sets, at their offsets in the phone's DEVMODEW.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Size = 196)]
		private struct DEVMODE
		{
			[FieldOffset(68)]
			public short dmSize;
			[FieldOffset(72)]
			public DM_Fields dmFields;
			[FieldOffset(188)]
			public DMD dmDisplayOrientation;
		}

		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		private static extern CDSRet ChangeDisplaySettingsEx(string deviceName, ref DEVMODE devMode, IntPtr hwnd, CDSFlags flags, IntPtr param);

		public void ChangeMode(int degrees)
		{
			DEVMODE mode = new DEVMODE();
			mode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
			mode.dmFields = DM_Fields.DM_DISPLAYORIENTATION;
			switch (degrees)
			{
				case 90:
					mode.dmDisplayOrientation = DMD.DMDO_90;
					break;
				case 180:
					mode.dmDisplayOrientation = DMD.DMDO_180;
					break;
				case 270:
					mode.dmDisplayOrientation = DMD.DMDO_270;
					break;
				default:
					mode.dmDisplayOrientation = DMD.DMDO_0;
					break;
			}
			ChangeDisplaySettingsEx(null, ref mode, IntPtr.Zero, 0, IntPtr.Zero);
		}
	}
}
