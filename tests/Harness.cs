using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GRemote.Tests
{
	/// <summary>
	/// The program's forms run on one thread with a message loop, as under Program.Main; each test
	/// starts from an empty registry key and ends with every form closed.
	/// </summary>
	public abstract class UiTest : IDisposable
	{
		private static readonly Control marshal = StartUiThread();

		protected static readonly RegistryKey Key;

		static UiTest()
		{
			Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\GRemote", false);
			Key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\GRemote");
		}

		protected UiTest()
		{
			foreach (string name in Key.GetValueNames())
				Key.DeleteValue(name);
		}

		public void Dispose()
		{
			Run(() =>
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				{
					GRemote panel = form as GRemote;
					if (panel != null)
					{
						panel.CommTimer.Stop();
						panel.UDPRec.StopListen();
					}
					form.Close();
					form.Dispose();
				}
			});
		}

		private static Control StartUiThread()
		{
			Control control = null;
			ManualResetEvent ready = new ManualResetEvent(false);
			Thread thread = new Thread(() =>
			{
				control = new Control();
				control.CreateControl();
				ready.Set();
				Application.Run();
			});
			thread.IsBackground = true;
			thread.Start();
			ready.WaitOne();
			return control;
		}

		protected static T Run<T>(Func<T> f)
		{
			return (T)marshal.Invoke(f);
		}

		protected static void Run(Action a)
		{
			marshal.Invoke(a);
		}

		protected static T Get<T>(object owner, string field)
		{
			FieldInfo info = owner.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			return (T)info.GetValue(owner);
		}

		/// <summary>
		/// Raises an input event on a control, as the user's tap or key does.
		/// </summary>
		protected static void Raise(Control control, string method, EventArgs e)
		{
			MethodInfo info = control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { e.GetType() }, null);
			Run(() => info.Invoke(control, new object[] { e }));
		}

		protected static void Press(Control control, string method, int x, int y)
		{
			Raise(control, method, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		}

		/// <summary>
		/// Waits for a message box, runs the check given while it is shown, closes it and returns
		/// its text once the code that showed it has gone on; null when none comes.
		/// </summary>
		protected static string Message(int seconds, Action shown = null)
		{
			for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(50))
			{
				Form box = Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"));
				if (box != null)
				{
					try
					{
						if (shown != null)
							shown();
					}
					finally
					{
						Run(box.Close);
						// The code that showed the box goes on once the box's own loop has ended.
						WaitFor(() => !box.Modal);
					}
					return Get<string>(box, "msgbox_text");
				}
			}
			return null;
		}

		/// <summary>
		/// Starts an action that shows a message box and returns the box's text.
		/// </summary>
		protected static string Message(Action a)
		{
			marshal.BeginInvoke(a);
			return Message(5);
		}

		protected static bool WaitFor(Func<bool> condition)
		{
			for (DateTime end = DateTime.Now.AddSeconds(5); DateTime.Now < end; Thread.Sleep(20))
			{
				if (Run(condition))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The panel form as Program.Main starts it for a saved profile, shown and active, once
		/// the pointer's move into the new window has passed.
		/// </summary>
		protected static GRemote Phone(int port, string password)
		{
			GRemote panel = Run(() =>
			{
				GRemote form = new GRemote("127.0.0.1", port, password, true);
				form.Show();
				return form;
			});
			Assert.True(WaitFor(() => Form.ActiveForm == panel));
			Thread.Sleep(300);
			return panel;
		}

		public static void Tilt(string xyz)
		{
			File.WriteAllText(Environment.GetEnvironmentVariable("GREMOTE_TILT"), xyz);
		}

		[DllImport("libc")]
		private static extern int dup(int fd);

		[DllImport("libc")]
		private static extern int dup2(int fd, int fd2);

		/// <summary>
		/// What the phone's native libraries write to standard error while an action runs, until
		/// the expected text comes or 5 s pass.
		/// </summary>
		protected static string NativeErrors(Action a, string expected)
		{
			string path = Path.GetTempFileName();
			int saved = dup(2);
			using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
			{
				dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);
				try
				{
					a();
					for (DateTime end = DateTime.Now.AddSeconds(5); DateTime.Now < end && !Read(path).Contains(expected);)
						Thread.Sleep(20);
				}
				finally
				{
					dup2(saved, 2);
				}
			}
			return Read(path);
		}

		protected static string Read(string path)
		{
			using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				return reader.ReadToEnd();
		}
	}

	/// <summary>
	/// A PC on loopback for one phone: it answers the phone's heartbeats while it waits for a frame.
	/// </summary>
	public sealed class FakePc : IDisposable
	{
		private static readonly IPEndPoint PhonePort = new IPEndPoint(IPAddress.Loopback, 5656);

		private readonly UdpClient socket;

		public FakePc(int port)
		{
			this.socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
		}

		public void Send(params byte[] frame)
		{
			this.socket.Send(frame, frame.Length, PhonePort);
		}

		/// <summary>
		/// A configuration frame on the reliable channel; waits for the phone's ACK.
		/// </summary>
		public void Request(params byte[] payload)
		{
			this.Send(new byte[] { 0x66, 0x33, (byte)payload.Length }.Concat(payload).ToArray());
			Assert.NotNull(this.NextWithin(1000, 0x66, 0x22));
		}

		/// <summary>
		/// The phone's next frame that starts with these bytes, or null when none comes in time.
		/// </summary>
		public byte[] NextWithin(int ms, params byte[] start)
		{
			for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end;)
			{
				this.socket.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds);
				IPEndPoint from = null;
				byte[] frame;
				try
				{
					frame = this.socket.Receive(ref from);
				}
				catch (SocketException)
				{
					return null;
				}
				if (frame[0] == 0x05)
					this.Send(0x06);
				if (frame.Take(start.Length).SequenceEqual(start))
					return frame;
			}
			return null;
		}

		public byte[] Next(params byte[] start)
		{
			return this.NextWithin(3000, start);
		}

		public void Dispose()
		{
			this.socket.Close();
		}
	}
}
