/*
 * Drives a GRemote panel form against a FakePc on loopback, each test on its own PC port. Tests
 * send configuration frames on the reliable channel, raise input events by reflection, and check
 * the exact bytes the phone sends back. NextWithin drops every frame whose leading bytes differ
 * from the ones asked for.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace GRemote.Tests
{
	public class PanelTests : UiTest
	{
		/// <summary>
		/// Sends AuthReq, checks the hash in the phone's AuthRes and ACKs it.
		/// </summary>
		private static void Challenge(FakePc pc, string password)
		{
			// The challenge bytes are 40 to 71. The phone hashes them with the password and skips
			// the leading request byte, because GenerateHashedPass copies from index 1.
			byte[] challenge = Enumerable.Range(40, 32).Select(i => (byte)i).ToArray();
			pc.Request(new byte[] { 1 }.Concat(challenge).ToArray());
			byte[] hash = SHA256.Create().ComputeHash(challenge.Concat(Encoding.UTF8.GetBytes(password)).ToArray());
			// The reply's 33-byte payload is one code byte followed by the 32-byte hash.
			Assert.Equal(new byte[] { 0x66, 0x33, 33, 2 }.Concat(hash), pc.Next(0x66, 0x33));
			pc.Send(0x66, 0x22);
		}

		[Fact]
		public void HandshakeAnswersTheChallengeAndSendsTheVersionOnAck()
		{
			using (FakePc pc = new FakePc(5611))
			{
				// A non-ASCII password checks that the phone hashes it as UTF-8.
				Phone(5611, "pässword");
				Assert.NotNull(pc.Next(0x05));
				Challenge(pc, "pässword");
				pc.Request(4);
				Assert.Equal(new byte[] { 0x66, 0x33, 5, 0, 1, 0, 1, 49 }, pc.Next(0x66, 0x33));
			}
		}

		[Fact]
		public void RejectedPasswordAndSilentServerEndInTheirMessages()
		{
			using (FakePc pc = new FakePc(5612))
			{
				GRemote panel = Phone(5612, "wrong");
				Challenge(pc, "wrong");
				pc.Request(3);
				Assert.Equal("Authorization fail!!!", Message(15));
				Assert.True(WaitFor(() => panel.ParentForm.Visible && !panel.Visible));
			}
			// This closes every form. With no PC on port 5613, the next phone's heartbeats go
			// unanswered until it times out.
			Dispose();
			Phone(5613, "pw");
			Assert.Equal("Connection timeout!!!", Message(15));
		}

		[Fact]
		public void HeartbeatAnswerResetsTheTimeout()
		{
			using (FakePc pc = new FakePc(5614))
			{
				GRemote panel = Phone(5614, "pw");
				Thread.Sleep(500);
				Assert.InRange(panel.CommTimer.CoutFromStart, 5, 250);
				// The count rises while no answer comes; an 0x06 answer sets it back under 5.
				pc.Send(0x06);
				Assert.True(WaitFor(() => panel.CommTimer.CoutFromStart < 5));
			}
		}

		[Fact]
		public void TapsSendTheMaskColourOfThePanel()
		{
			using (FakePc pc = new FakePc(5615))
			{
				GRemote panel = Phone(5615, "pw");
				// Each paint draws the skin, not only the first.
				string skin = Path.Combine(Path.GetDirectoryName(typeof(GRemote).Assembly.Location), "skins/default-QVGA/0.png");
				Bitmap drawn = new Bitmap(240, 320);
				Run(() => panel.DrawToBitmap(drawn, new Rectangle(0, 0, 240, 320)));
				Run(() => panel.DrawToBitmap(drawn, new Rectangle(0, 0, 240, 320)));
				Assert.Equal(new Bitmap(skin).GetPixel(40, 35), drawn.GetPixel(40, 35));
				Press(panel, "OnMouseDown", 40, 35);
				Assert.Equal(new byte[] { 2, 0, 255, 0, 0 }, pc.Next(2));
				Press(panel, "OnMouseUp", 40, 35);
				Assert.Equal(new byte[] { 3, 0, 255, 0, 0 }, pc.Next(3));
				// A tap at (3, 3) must send no frame beginning with 2, or the next assertion would
				// read it.
				Press(panel, "OnMouseDown", 3, 3);
				Press(panel, "OnMouseDown", 190, 35);
				Assert.Equal(new byte[] { 2, 0, 0, 0, 255 }, pc.Next(2));
			}
		}

		[Fact]
		public void TouchpadAndScrollStripOnceEnabled()
		{
			using (FakePc pc = new FakePc(5616))
			{
				GRemote panel = Phone(5616, "pw");
				pc.Request(12, 0, 255, 255, 0);
				pc.Request(13, 0, 0, 255, 255);
				Assert.Equal(240, panel.Width);
				Press(panel, "OnMouseDown", 100, 150);
				Assert.Equal(new byte[] { 0x0f }, pc.Next(0x0f));
				Press(panel, "OnMouseMove", 110, 145);
				// The move from (100, 150) to (110, 145) is dx 10, dy -5, sent as 128 + 10 = 138
				// and 128 - 5 = 123.
				Assert.Equal(new byte[] { 0x0d, 138, 123 }, pc.Next(0x0d).Take(3));
				Press(panel, "OnMouseUp", 110, 145);
				Assert.Equal(2, pc.Next(0x0e).Length);

				pc.Request(8, 1);
				Press(panel, "OnMouseDown", 100, 100);
				Press(panel, "OnMouseMove", 10, 300);
				Assert.Equal(new byte[] { 0x10, 38, 248 }, pc.Next(0x10).Take(3));
				Press(panel, "OnMouseUp", 10, 300);

				Press(panel, "OnMouseDown", 215, 250);
				Press(panel, "OnMouseMove", 215, 220);
				Press(panel, "OnMouseMove", 215, 190);
				// After two 30-pixel upward drags at x 215, the first frame beginning with 7
				// carries 130, which is 2 above the 128 offset.
				Assert.Equal(new byte[] { 7, 130 }, pc.Next(7));
			}
		}

		[Fact]
		public void KeysSendTheirFrames()
		{
			using (FakePc pc = new FakePc(5617))
			{
				TextBox keys = Get<TextBox>(Phone(5617, "pw"), "kh");
				Raise(keys, "OnKeyDown", new KeyEventArgs(Keys.A | Keys.Shift));
				// The key code is followed by ctrl, alt, shift and the panel, so Shift alone gives
				// 0, 0, 1.
				Assert.Equal(new byte[] { 0x0a, 65, 0, 0, 1, 0 }, pc.Next(0x0a));
				Raise(keys, "OnKeyUp", new KeyEventArgs(Keys.A | Keys.Control | Keys.Alt));
				Assert.Equal(new byte[] { 0x0b, 65, 1, 1, 0, 0 }, pc.Next(0x0b));
				Raise(keys, "OnKeyPress", new KeyPressEventArgs('a'));
				Assert.Equal(new byte[] { 0x0c, 97, 0 }, pc.Next(0x0c));
			}
		}

		[Fact]
		public void ServerCommandsSwitchPanelsStreamTheSensorAndExit()
		{
			using (FakePc pc = new FakePc(5618))
			{
				GRemote panel = Phone(5618, "pw");
				pc.Request(10, 2);
				// Asking for panel 2 leaves the active panel at 0. Panel 1 both switches and
				// rotates the display by 90 degrees.
				Assert.Equal(0, Get<int>(panel, "ActivePanel"));
				Assert.Contains("display orientation 90 degrees", NativeErrors(() => pc.Request(10, 1), "display orientation 90"));
				Assert.Equal(1, Get<int>(panel, "ActivePanel"));

				Tilt("0 -1 0");
				pc.Request(14, 1);
				// A tilt of -1 g on y is -9.8 m/s², sent in tenths offset by 128: 128 - 98 = 30.
				Assert.Equal(new byte[] { 4, 128, 30, 128 }, pc.Next(4));
				pc.Request(15, 1);
				Assert.Equal(new byte[] { 0x13, 128, 30, 128 }, pc.Next(0x13));
				pc.NextWithin(200, 0xff);
				// After request 15, no frame beginning with 4 follows.
				Assert.Null(pc.NextWithin(300, 4));

				pc.Request(9);
				Assert.NotNull(pc.Next(0x11));
				Assert.True(WaitFor(() => panel.ParentForm.Visible && !panel.Visible));
			}
		}
	}
}
