using System;
using System.Runtime.InteropServices;

namespace Sensors
{
	/// <summary>
	/// The HTC gravity sensor, read through HTCSensorSDK.
	/// </summary>
	public class HTCGSensor : HTCSensorBase, IGSensor
	{
		[DllImport("HTCSensorSDK", EntryPoint = "HTCSensorGetDataOutput")]
		private static extern IntPtr HTCSensorGetDataOutput(IntPtr handle, out HTCGSensorData data);

		private IntPtr handle;

		private readonly OrientationWatch watch;

		/// <summary>
		/// Throws when the sensor can't be opened, so GSensorFactory tries the next one.
		/// </summary>
		public HTCGSensor()
		{
			this.handle = HTCSensorOpen(HTCSensor.GSensor);
			if (this.handle == IntPtr.Zero)
				throw new InvalidOperationException("HTC gravity sensor not found");
			this.watch = new OrientationWatch(this);
		}

		/// <summary>
		/// TiltX, TiltY and TiltZ are thousandths of g.
		/// </summary>
		public GVector GetGVector()
		{
			HTCGSensorData data;
			HTCSensorGetDataOutput(this.handle, out data);
			return GVector.FromG(data.TiltX / 1000.0, data.TiltY / 1000.0, data.TiltZ / 1000.0);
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
			HTCSensorClose(this.handle);
			this.handle = IntPtr.Zero;
		}
	}
}
