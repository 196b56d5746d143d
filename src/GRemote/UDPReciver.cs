using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GRemote
{
	public class ReceivedEventArgs : EventArgs
	{
		public byte[] Data;

		public int Len;

		/// <summary>
		/// The sender; its ToString is "ip:port".
		/// </summary>
		public EndPoint RemoteHost;
	}

	/// <summary>
	/// Listens on UDP port 5656, where the PC answers the phone, and raises OnDataReceived on a
	/// background thread for each datagram.
	/// </summary>
	public class UDPReciver
	{
		public const int Port = 5656;

		public IPAddress AddressIP;

		public event ReceivedHandler OnDataReceived;

		public bool Listening;

		private Socket socket;

		public void StartListen()
		{
			this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
			this.socket.Bind(new IPEndPoint(this.AddressIP, Port));
			this.Listening = true;
			Thread thread = new Thread(this.Listen);
			thread.IsBackground = true;
			thread.Start(this.socket);
		}

		/// <summary>
		/// Closes the socket, which ends the listening thread; safe when already stopped.
		/// </summary>
		public void StopListen()
		{
			this.Listening = false;
			if (this.socket != null)
			{
				this.socket.Close();
				this.socket = null;
			}
		}

		/// <summary>
		/// Asks every PC on the link to answer with EchoSearchRes.
		/// </summary>
		public void SendBroadcastMessage()
		{
			byte[] query = new byte[] { (byte)FType.EchoSearchQuery };
			this.socket.SendTo(query, new IPEndPoint(IPAddress.Broadcast, Port));
		}

		private void Listen(object state)
		{
			Socket listener = (Socket)state;
			byte[] buff = new byte[1024];
			try
			{
				while (true)
				{
					EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
					int len = listener.ReceiveFrom(buff, ref remote);
					ReceivedEventArgs e = new ReceivedEventArgs();
					e.Data = new byte[len];
					Array.Copy(buff, e.Data, len);
					e.Len = len;
					e.RemoteHost = remote;
					ReceivedHandler handler = this.OnDataReceived;
					if (handler != null)
					{
						handler(this, e);
					}
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}
	}
}
