using System;
using System.Threading;

namespace Sensors
{
	/// <summary>
	/// The orientation rule and the polling behind OrientationChanged, shared by both sensors.
	/// </summary>
	internal class OrientationWatch : IDisposable
	{
		private const int PollMs = 200;

		private readonly IGSensor sensor;

		private readonly object sync = new object();

		private OrientationChangedHandler handlers;

		private Timer timer;

		private ScreenOrientation last;

		public OrientationWatch(IGSensor sensor)
		{
			this.sensor = sensor;
		}

		/// <summary>
		/// The axis along which gravity pulls most; its sign picks one of the pair.
		/// </summary>
		public static ScreenOrientation Of(GVector v)
		{
			double x = Math.Abs(v.X), y = Math.Abs(v.Y), z = Math.Abs(v.Z);
			if (x >= y && x >= z)
				return v.X < 0 ? ScreenOrientation.Landscape : ScreenOrientation.ReverseLandscape;
			if (y >= z)
				return v.Y < 0 ? ScreenOrientation.Portrait : ScreenOrientation.ReversePortrait;
			return v.Z < 0 ? ScreenOrientation.FaceUp : ScreenOrientation.FaceDown;
		}

		/// <summary>
		/// The first handler starts the polling; removing the last one stops it.
		/// </summary>
		public void Add(OrientationChangedHandler handler)
		{
			lock (this.sync)
			{
				if (this.handlers == null)
				{
					this.last = this.sensor.Orientation;
					this.timer = new Timer(this.Poll, null, PollMs, PollMs);
				}
				this.handlers += handler;
			}
		}

		public void Remove(OrientationChangedHandler handler)
		{
			lock (this.sync)
			{
				this.handlers -= handler;
				if (this.handlers == null)
					this.Dispose();
			}
		}

		public void Dispose()
		{
			lock (this.sync)
			{
				if (this.timer != null)
					this.timer.Dispose();
				this.timer = null;
			}
		}

		private void Poll(object state)
		{
			OrientationChangedHandler changed;
			lock (this.sync)
			{
				ScreenOrientation now = this.sensor.Orientation;
				if (this.timer == null || now == this.last)
					return;
				this.last = now;
				changed = this.handlers;
			}
			changed(this.sensor);
		}
	}
}
