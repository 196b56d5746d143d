using System;
using System.Runtime.InteropServices;

namespace Sensors
{
	/// <summary>
	/// Specifies the physical orientation of the device
	/// </summary>
	public enum ScreenOrientation
	{
		/// <summary>
		/// Landscape
		/// </summary>
		Landscape,
		/// <summary>
		/// Reverse Landscape
		/// </summary>
		ReverseLandscape, 
		/// <summary>
		/// Portrait
		/// </summary>
		Portrait, 
		/// <summary>
		/// Reverse Portrait
		/// </summary>
		ReversePortrait,
		/// <summary>
		/// Face Down
		/// </summary>
		FaceDown,
		/// <summary>
		/// Face Up
		/// </summary>
		FaceUp
	}

	/// <summary>
	/// Explicit offsets fix the byte layout the native side fills in. The last field ends at 0x14,
	/// so the struct spans 20 bytes; moving or resizing one field shifts every value after it.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	internal struct HTCGSensorData
	{
		[FieldOffset(0x00)]
		public Int16 TiltX;
		[FieldOffset(0x02)]
		public Int16 TiltY;
		[FieldOffset(0x04)]
		public Int16 TiltZ;
		[FieldOffset(0x06)]
		public Int16 Unknown1;
		[FieldOffset(0x08)]
		public Int32 AngleY;
		[FieldOffset(0x0C)]
		public Int32 AngleX;
		[FieldOffset(0x10)]
		public Int32 Unknown2;
	}

	/// <summary>
	/// The sensor passes itself, so a handler can read Orientation or call GetGVector without
	/// keeping its own reference.
	/// </summary>
	public delegate void OrientationChangedHandler(IGSensor sender);

	/// <summary>
	/// Represents the HTC Gravity Sensor
	/// </summary>
	public interface IGSensor : IDisposable
	{
		/// <summary>
		/// Gets the GForce Vector from the Gravity VS Measurement Sensor
		/// </summary>
		/// <returns>A GVector</returns>
		GVector GetGVector();

		/// <summary>
		/// Gets the current orientation
		/// </summary>
		ScreenOrientation Orientation {get;}

		/// <summary>
		/// Fires when the device orientation changes
		/// </summary>
		event OrientationChangedHandler OrientationChanged;
	}

	/// <summary>
	/// Represents HTC Sensors
	/// </summary>
	public enum HTCSensor : uint
	{
		/// <summary>
		/// Gravity Sensor
		/// </summary>
		GSensor = 0x1,
		/// <summary>
		/// Light Sensor
		/// </summary>
		Light = 0x2,
		Something = 0x0,
		Another = 0x3
	}
}
