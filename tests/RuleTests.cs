/*
 * Tests three phone-side parts on their own: the UDP frame channel against a fake PC on a local
 * port, the tick-counting stopwatch, and the tilt sensors fed through UiTest.Tilt. A frame is 0x66
 * 0x33, a length byte, then that many payload bytes, and an ack is 0x66 0x22.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Sensors;
using Xunit;

namespace GRemote.Tests
{
	public class GCommTests
	{
		[Fact]
		public void FramesAreSentOneAtATimeAndResentUntilAcked()
		{
			using (FakePc pc = new FakePc(5621))
			{
				// It is built with one port, then SetEP points it at the fake PC's port, so every
				// frame, resend and ack reaches pc.
				tGComm comm = new tGComm("127.0.0.1", 5656);
				comm.SetEP("127.0.0.1", 5621);
				comm.Export(new byte[] { 1, 2, 3, 4 }, 4);
				comm.Export(new byte[] { 9 }, 1);
				byte[] first = { 0x66, 0x33, 4, 1, 2, 3, 4 };
				Assert.Equal(first, pc.Next(0x66));
				// A request from the PC is acked and leaves the resend of the own frame running.
				comm.Import(new byte[] { 0x66, 0x33, 1, 5 }, 4);
				Assert.NotNull(pc.Next(0x66, 0x22));
				// Two more copies, each arriving within 400 ms, show that the unacked frame
				// repeats. Only an imported ack releases the queued one-byte frame.
				Assert.Equal(first, pc.NextWithin(400, 0x66));
				Assert.Equal(first, pc.NextWithin(400, 0x66));
				comm.Import(new byte[] { 0x66, 0x22 }, 2);
				Assert.Equal(new byte[] { 0x66, 0x33, 1, 9 }, pc.NextWithin(400, 0x66));
				comm.Import(new byte[] { 0x66, 0x22 }, 2);
				Assert.Null(pc.NextWithin(400, 0x66));

				// Ten frames fill the ring; an eleventh is dropped, not written over them.
				for (byte b = 1; b <= 11; b++)
					comm.Export(new byte[] { b }, 1);
				for (byte b = 1; b <= 10; b++)
				{
					Assert.Equal(new byte[] { 0x66, 0x33, 1, b }, pc.NextWithin(400, 0x66));
					comm.Import(new byte[] { 0x66, 0x22 }, 2);
				}
				Assert.Null(pc.NextWithin(400, 0x66));
			}
		}

		[Fact]
		public void WellFormedFramesAreAckedAndHandedOnWrongLengthsDropped()
		{
			using (FakePc pc = new FakePc(5622))
			{
				// Here the constructor's port is the fake PC's, so acks reach pc without SetEP.
				tGComm comm = new tGComm("127.0.0.1", 5622);
				List<byte[]> payloads = new List<byte[]>();
				comm.OnRecive += (buff, len) => payloads.Add(buff.Take(len).ToArray());
				// The length byte says 3 but only two payload bytes follow. The frame is dropped
				// with no ack and no OnRecive, which the single payload checked below confirms.
				comm.Import(new byte[] { 0x66, 0x33, 3, 7, 8 }, 5);
				Assert.Null(pc.NextWithin(300, 0x66));
				comm.Import(new byte[] { 0x66, 0x33, 2, 7, 8 }, 5);
				Assert.Equal(new byte[] { 0x66, 0x22 }, pc.Next(0x66));
				Assert.Equal(new[] { new byte[] { 7, 8 } }, payloads);
			}
		}
	}

	public class StoperTests
	{
		[Fact]
		public void TimesOutAfterItsTicksAndNotAfterStop()
		{
			cStoper stoper = new cStoper();
			int timeouts = 0;
			stoper.OnTimeout += () => timeouts++;
			// CoutFromStart counts five ticks and OnTimeout fires once after 300 ms, so the run
			// ends at its count rather than repeating.
			stoper.Start(10, 5);
			Thread.Sleep(300);
			Assert.Equal(1, timeouts);
			Assert.Equal(5, stoper.CoutFromStart);
			stoper.Start(10, 5);
			Thread.Sleep(20);
			stoper.Stop();
			Thread.Sleep(200);
			Assert.Equal(1, timeouts);
		}
	}

	public class SensorTests
	{
		[Fact]
		public void FactoryHandsOutASensorThatReadsTheTiltAndItsOrientation()
		{
			using (IGSensor sensor = GSensorFactory.CreateGSensor())
			using (HTCGSensor htc = new HTCGSensor())
			{
				UiTest.Tilt("0.5 0 -0.8");
				foreach (IGSensor s in new[] { sensor, htc })
				{
					// Tilt is given in g and readings come back times 9.8. For example, 0.5 gives
					// 4.9 and -0.8 gives -7.84, and both sensor classes agree.
					GVector v = s.GetGVector();
					Assert.Equal(new[] { 4.9, 0, -7.84 }, new[] { v.X, v.Y, v.Z }.Select(d => System.Math.Round(d, 2)));
				}
				// The axis with the largest magnitude and its sign pick the orientation. For
				// example, y 0.9 beats x 0.5 for ReversePortrait, and z 1 beats y 0.3 for
				// FaceDown.
				var orientations = new Dictionary<string, ScreenOrientation>
				{
					{ "-1 0.2 0.2", ScreenOrientation.Landscape }, { "1 0 0", ScreenOrientation.ReverseLandscape },
					{ "0 -1 0", ScreenOrientation.Portrait }, { "0.5 0.9 0", ScreenOrientation.ReversePortrait },
					{ "0 0 -1", ScreenOrientation.FaceUp }, { "0 0.3 1", ScreenOrientation.FaceDown },
				};
				foreach (var pair in orientations)
				{
					UiTest.Tilt(pair.Key);
					Assert.Equal(pair.Value, sensor.Orientation);
				}

				IGSensor changed = null;
				ManualResetEvent fired = new ManualResetEvent(false);
				OrientationChangedHandler handler = s => { changed = s; fired.Set(); };
				sensor.OrientationChanged += handler;
				// The table's last tilt left the sensor at FaceDown, so Portrait is a change, and
				// the event passes the sensor itself.
				UiTest.Tilt("0 -1 0");
				Assert.True(fired.WaitOne(2000));
				Assert.Same(sensor, changed);
				sensor.OrientationChanged -= handler;
			}
		}
	}
}
