/*
 * Shared enums, delegates and small structs for the GRemote namespace. CDSFlags, CDSRet, DMD,
 * DM_Fields and DM_Orient carry the numeric values of the Windows display-settings API:
 * ChangeDisplaySettingsEx flags, its DISP_CHANGE result codes and the DEVMODE orientation fields.
 * FConfig and FType number two sets of message kinds as plain integers. The delegates fix the
 * callback signatures for received data, power events and timer expiry.
 */
using System;
using System.Drawing;

namespace GRemote
{
	internal enum CDSFlags
	{
		CDS_TEST = 2,
		CDS_VIDEOPARAMETERS = 32,
		/// <summary>
		/// 1073741824 is bit 30 (0x40000000).
		/// </summary>
		CDS_RESET = 1073741824
	}

	internal enum CDSRet
	{
		DISP_CHANGE_SUCCESSFUL = 0,
		DISP_CHANGE_RESTART = 1,
		DISP_CHANGE_FAILED = -1,
		DISP_CHANGE_BADMODE = -2,
		DISP_CHANGE_NOTUPDATED = -3,
		DISP_CHANGE_BADFLAGS = -4,
		DISP_CHANGE_BADPARAM = -5
	}

	/// <summary>
	/// DMDO_0 is zero and so sets no bit; the rotations are the single bits 1, 2 and 4 and can be
	/// tested with a bitwise AND.
	/// </summary>
	[Flags]
	public enum DMD
	{
		DMDO_0 = 0,
		DMDO_90 = 1,
		DMDO_180 = 2,
		DMDO_270 = 4
	}

	public enum DM_Fields
	{
		/// <summary>
		/// These are the single bits 1 &lt;&lt; 23 and 1 &lt;&lt; 24.
		/// </summary>
		DM_DISPLAYORIENTATION = 8388608,
		DM_DISPLAYQUERYORIENTATION = 16777216
	}

	public enum DM_Orient
	{
		DMORIENT_PORTRAIT = 1,
		DMORIENT_LANDSCAPE = 2
	}

	internal enum FConfig
	{
		PVersion = 0,
		AuthReq = 1,
		AuthRes = 2,
		AuthRej = 3,
		AuthAck = 4,
		ConnectionEstablished = 5,
		KeyboardMode = 6,
		KeyboardAuto = 7,
		IbmTP = 8,
		Exit2Welcome = 9,
		SwitchToPanel = 10,
		OpenSipKeyboard = 11,
		TouchPadEn = 12,
		ScrollEn = 13,
		GMouseEn = 14,
		GRaceEn = 15,
		DemoFrame = 16
	}

	public enum FType
	{
		GMouseBase = 1,
		MouseDown = 2,
		MouseUp = 3,
		MouseMove = 4,
		EchoPing = 5,
		EchoAck = 6,
		ScrollWheel = 7,
		EchoSearchQuery = 8,
		EchoSearchRes = 9,
		KeyDown = 10,
		KeyUp = 11,
		KeyPress = 12,
		TouchPadMove = 13,
		TouchPadUp = 14,
		TouchPadDown = 15,
		TouchpadDiff = 16,
		Logout = 17,
		ConfigFrame = 18,
		GRaceXYZ = 19
	}

	public delegate void ReceivedHandler(object o, ReceivedEventArgs e);

	/// <summary>
	/// The signature of tGComm.OnRecive: the payload array and the count of meaningful bytes in it,
	/// which can be smaller than the array length.
	/// </summary>
	public delegate void delegateGCommOnRecive(byte[] buff, int len);

	public delegate void delegateOnPowerEvent(tSystemStateMsg msg);

	/// <summary>
	/// cStoper.OnTimeout takes this type, and tGComm uses it to resend its unacknowledged frame.
	/// </summary>
	public delegate void delegateOnTimerCallback();

	public struct tAppletInfo
	{
		public Image Img;

		public Bitmap Mask;

		public Rectangle ImgContainer;
	}

	public enum tSelectedControler
	{
		GMouse = 0,
		Keyboard = 1,
		GCenter = 2,
		Welcome = 3,
		GPad = 4,
		GMedia = 5,
		Touchpad = 6,
		GRace = 7,
		Mouse = 8
	}

	public enum tSystemStateMsg
	{
		PowerNull = 0,
		PowerOn = 1,
		PowerOff = 2,
		PowerCritical = 3,
		PowerBoot = 4,
		PowerIdle = 5,
		PowerSuspend = 6,
		PowerReset = 7
	}

	public enum tTimerState
	{
		Idle = 0,
		Repaint = 1
	}

	public struct tTouchPadInfo
	{
		public bool CanScroll;

		public bool CanMove;

		public int MoveXPos;

		public int MoveYPos;

		public cStoper ClickStoper;
	}
}
