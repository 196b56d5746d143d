// Stand-in for the PC server that a GRemote phone drives: it accepts a phone that knows the
// password given on its command line, prints a line for each frame the phone sends instead of
// moving a pointer or typing keys, and sends its operator's commands (typed on standard input)
// to the accepted phone. It speaks the phone's own protocol through the project's tGComm and
// AuthUtils.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using GRemote;

namespace GRemoteServer
{
	internal static class Program
	{
		private const int Port = 5656;

		private const string Usage = "commands: keyboard 0|1, ibm 0|1, exit, panel N, sip, touchpad P R G B, scroll P R G B, gmouse 0|1, grace 0|1, demo, quit";

		private static Socket socket;

		private static string password;

		/// <summary>
		/// The phones that sent a heartbeat, by address; all of this state is locked by it.
		/// </summary>
		private static readonly Dictionary<IPAddress, Phone> phones = new Dictionary<IPAddress, Phone>();

		/// <summary>
		/// The phone that the operator's commands go to: the last one accepted.
		/// </summary>
		private static Phone accepted;

		private static void Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: GRemoteServer.exe PASSWORD");
				Environment.Exit(2);
			}
			password = args[0];
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			socket.Bind(new IPEndPoint(IPAddress.Any, Port));
			Console.WriteLine("listening on UDP port {0}; {1}", Port, Usage);
			Thread receiver = new Thread(Receive);
			receiver.IsBackground = true;
			receiver.Start();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
					continue;
				if (words[0] == "quit")
					Environment.Exit(0);
				byte[] frame = Command(words);
				lock (phones)
				{
					if (frame == null)
						Console.WriteLine(Usage);
					else if (accepted == null)
						Console.WriteLine("no phone accepted yet");
					else
						accepted.Comm.Export(frame, frame.Length);
				}
			}
			// Without an operator it goes on serving the phone.
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>
		/// The configuration frame of one command: its code, then its numbers; null when unknown.
		/// </summary>
		private static byte[] Command(string[] words)
		{
			FConfig code;
			int count = 0;
			switch (words[0])
			{
				case "keyboard": code = FConfig.KeyboardMode; count = 1; break;
				case "ibm": code = FConfig.IbmTP; count = 1; break;
				case "exit": code = FConfig.Exit2Welcome; break;
				case "panel": code = FConfig.SwitchToPanel; count = 1; break;
				case "sip": code = FConfig.OpenSipKeyboard; break;
				case "touchpad": code = FConfig.TouchPadEn; count = 4; break;
				case "scroll": code = FConfig.ScrollEn; count = 4; break;
				case "gmouse": code = FConfig.GMouseEn; count = 1; break;
				case "grace": code = FConfig.GRaceEn; count = 1; break;
				case "demo": code = FConfig.DemoFrame; break;
				default: return null;
			}
			if (words.Length != count + 1)
				return null;
			byte[] frame = new byte[count + 1];
			frame[0] = (byte)code;
			for (int i = 1; i <= count; i++)
			{
				if (!byte.TryParse(words[i], out frame[i]))
					return null;
			}
			return frame;
		}

		private static void Receive()
		{
			byte[] buff = new byte[1024];
			while (true)
			{
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				int len = socket.ReceiveFrom(buff, ref from);
				if (len == 0)
					continue;
				lock (phones)
				{
					Handle(((IPEndPoint)from).Address, buff, len);
				}
			}
		}

		private static void Handle(IPAddress ip, byte[] buff, int len)
		{
			Phone phone;
			phones.TryGetValue(ip, out phone);
			IPEndPoint reply = new IPEndPoint(ip, Port);
			switch ((FType)buff[0])
			{
				case FType.EchoSearchQuery:
					byte[] name = Encoding.ASCII.GetBytes(Dns.GetHostName());
					socket.SendTo(new byte[] { (byte)FType.EchoSearchRes }.Concat(name).ToArray(), reply);
					return;
				case FType.EchoPing:
					if (phone == null)
					{
						Console.WriteLine("{0} heartbeat: sending the password challenge", ip);
						phones[ip] = new Phone(ip);
					}
					else if (phone.Accepted)
					{
						socket.SendTo(new byte[] { (byte)FType.EchoAck }, reply);
					}
					return;
				case FType.Logout:
					Console.WriteLine("{0} Logout", ip);
					if (phone != null)
					{
						phone.Comm.Cancel();
						phones.Remove(ip);
					}
					if (accepted == phone)
						accepted = null;
					return;
			}
			if (buff[0] == 0x66)
			{
				if (phone != null)
					phone.Comm.Import(buff, len);
				return;
			}
			Console.WriteLine("{0} {1} {2}", ip, (FType)buff[0], Describe(buff));
		}

		private static string Describe(byte[] b)
		{
			switch ((FType)b[0])
			{
				case FType.MouseDown:
				case FType.MouseUp:
					return string.Format("panel {0}, colour {1} {2} {3}", b[1], b[2], b[3], b[4]);
				case FType.TouchPadMove:
				case FType.TouchpadDiff:
					return string.Format("dx {0}, dy {1}, clicks {2}", b[1] - 128, b[2] - 128, b[3]);
				case FType.TouchPadUp:
					return "clicks " + b[1];
				case FType.ScrollWheel:
					return "ticks " + (b[1] - 128);
				case FType.KeyDown:
				case FType.KeyUp:
					return string.Format("key {0}, ctrl {1}, alt {2}, shift {3}, panel {4}", b[1], b[2], b[3], b[4], b[5]);
				case FType.KeyPress:
					return string.Format("char '{0}', panel {1}", (char)b[1], b[2]);
				case FType.GMouseBase:
				case FType.MouseMove:
				case FType.GRaceXYZ:
					return string.Format("x {0:0.0}, y {1:0.0}, z {2:0.0} m/s²", (b[1] - 128) / 10.0, (b[2] - 128) / 10.0, (b[3] - 128) / 10.0);
			}
			return "";
		}

		/// <summary>
		/// One phone: its end of the reliable channel and where its handshake stands.
		/// </summary>
		private class Phone
		{
			public readonly tGComm Comm;

			public bool Accepted;

			private readonly IPAddress ip;

			/// <summary>
			/// The AuthReq frame: its command byte, then 32 random bytes.
			/// </summary>
			private readonly byte[] challenge = new byte[33];

			public Phone(IPAddress ip)
			{
				this.ip = ip;
				this.Comm = new tGComm(ip.ToString(), Port);
				this.Comm.OnRecive += this.OnPayload;
				using (RandomNumberGenerator random = RandomNumberGenerator.Create())
				{
					random.GetBytes(this.challenge);
				}
				this.challenge[0] = (byte)FConfig.AuthReq;
				this.Comm.Export(this.challenge, this.challenge.Length);
			}

			private void OnPayload(byte[] buff, int len)
			{
				switch ((FConfig)buff[0])
				{
					case FConfig.AuthRes:
						if (len != 33)
							return;
						byte[] expected = new AuthUtils().GenerateHashedPass(this.challenge, password);
						this.Accepted = expected.SequenceEqual(buff.Skip(1).Take(32));
						Console.WriteLine("{0} password {1}", this.ip, this.Accepted ? "accepted" : "rejected");
						if (this.Accepted)
							accepted = this;
						this.Comm.Export(new byte[] { (byte)(this.Accepted ? FConfig.AuthAck : FConfig.AuthRej) }, 1);
						return;
					case FConfig.PVersion:
						Console.WriteLine("{0} version frame: {1}", this.ip, string.Join(" ", buff.Take(len).Skip(1)));
						return;
				}
			}
		}
	}
}
