using System;
using System.Runtime.InteropServices;

namespace Sensors
{
	/// <summary>
	/// The accelerometer of Samsung's mobile SDK, SamsungMobileSdk_1.dll.
	/// </summary>
	public class SamsungGSensor : IGSensor
	{
		/// <summary>
		/// Acceleration in g.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct SmiAccelerometerVector
		{
			public float x;
			public float y;
			public float z;
		}

		/// <summary>
		/// Returns 0 on success.
		/// </summary>
		[DllImport("SamsungMobileSdk_1.dll")]
		private static extern int SmiAccelerometerGetVector(out SmiAccelerometerVector vector);

		private readonly OrientationWatch watch;

		/// <summary>
		/// Throws when the SDK isn't there or gives no reading, so GSensorFactory tries the next
		/// sensor.
		/// </summary>
		public SamsungGSensor()
		{
			this.GetGVector();
			this.watch = new OrientationWatch(this);
		}

		public GVector GetGVector()
		{
			SmiAccelerometerVector v;
			int result = SmiAccelerometerGetVector(out v);
			if (result != 0)
				throw new InvalidOperationException("Samsung accelerometer error " + result);
			return GVector.FromG(v.x, v.y, v.z);
		}

		public ScreenOrientation Orientation
		{
			get { return OrientationWatch.Of(this.GetGVector()); }
		}

		public event OrientationChangedHandler OrientationChanged
		{
			add { this.watch.Add(value); }
			remove { this.watch.Remove(value); }
		}

		public void Dispose()
		{
			this.watch.Dispose();
		}
	}
}
