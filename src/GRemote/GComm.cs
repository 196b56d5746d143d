/*
 * Sends payloads to one UDP peer with stop-and-wait acknowledgement and also accepts frames from
 * that peer. Export wraps each payload in a three-byte header (GCOMM_HEADER, REQ, payload length)
 * and queues the frame in a ten-slot ring. Only the frame at Tail is on the wire, and it is resent
 * each time the cStoper times out. Import handles an ACK by freeing the Tail slot and sending the
 * next queued frame; any other frame gets a two-byte ACK and its payload goes to OnRecive
 * subscribers. Head, Tail and WaitForAck are shared by Export, Import and the timeout callback.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

namespace GRemote
{
	public struct tUDPSender
	{
		public int Port;

		public string IP;

		public EndPoint EP;

		public Socket Socket;
	}

	internal class tGComm
	{
		private cStoper Timer;

		private tUDPSender UDP;

		private readonly byte GCOMM_HEADER = 102;

		private readonly byte ACK = 34;

		private readonly byte REQ = 51;

		/// <summary>
		/// Set by the first send and cleared when the ring drains; while it is true, Head == Tail
		/// means the ring is full, not empty.
		/// </summary>
		private bool WaitForAck;

		/// <summary>
		/// Export writes the next frame into slot Head, and slot Tail holds the frame waiting for
		/// its ACK; both indexes wrap back to 0 at FifoBuffers.
		/// </summary>
		private int Head;

		private int Tail;

		private readonly int FifoBuffers = 10;

		private tCommBuff[] CommFifo;

		private delegateGCommOnRecive handlers;

		public event delegateGCommOnRecive OnRecive
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.handlers = (delegateGCommOnRecive)Delegate.Combine(this.handlers, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.handlers = (delegateGCommOnRecive)Delegate.Remove(this.handlers, value);
			}
		}

		public tGComm(string IP, int port)
		{
			this.Timer = new cStoper();
			this.Timer.OnTimeout += new delegateOnTimerCallback(this.Timer_OnTimeout);
			this.SetEP(IP, port);
			this.CommFifo = new tCommBuff[this.FifoBuffers];
			for (int i = 0; i < this.FifoBuffers; i++)
			{
				this.CommFifo[i].len = 0;
				// 255 bytes hold the 3-byte header plus up to 252 payload bytes.
				this.CommFifo[i].buff = new byte[255];
			}
			this.Head = this.Tail = 0;
			this.WaitForAck = false;
			this.handlers = null;
		}

		public void SetEP(string IP, int port)
		{
			this.UDP.IP = IP;
			this.UDP.Port = port;
			this.UDP.Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			this.UDP.EP = new IPEndPoint(IPAddress.Parse(this.UDP.IP), port);
		}

		/// <summary>
		/// Resend path: sends the unacknowledged Tail frame again and rearms the timer with the
		/// same arguments as every other send; a Tail slot with len 0 ends the retries.
		/// </summary>
		private void Timer_OnTimeout()
		{
			this.Timer.Stop();
			if (this.CommFifo[this.Tail].len <= 0)
			{
				return;
			}
			this.UDP.Socket.SendTo(this.CommFifo[this.Tail].buff, this.CommFifo[this.Tail].len, SocketFlags.None, this.UDP.EP);
			this.Timer.Start(250, 1);
		}

		public void Import(byte[] buff, int len)
		{
			if (buff[1] == this.ACK)
			{
				// An ACK cancels the pending resend first; a request from the peer leaves it running.
				this.Timer.Stop();
				if (!this.WaitForAck)
				{
					return;
				}
				this.CommFifo[this.Tail].len = 0;
				this.Tail++;
				if (this.Tail >= this.FifoBuffers)
				{
					this.Tail = 0;
				}
				if (this.Tail == this.Head)
				{
					this.WaitForAck = false;
					return;
				}
				this.UDP.Socket.SendTo(this.CommFifo[this.Tail].buff, this.CommFifo[this.Tail].len, SocketFlags.None, this.UDP.EP);
				this.Timer.Start(250, 1);
			}
			else
			{
				byte[] ack = new byte[5];
				byte[] payload = new byte[len];
				// The length byte must equal the bytes after the header, e.g. len 7 needs buff[2]
				// == 4; a frame that fails this check is dropped without an ACK.
				if (buff[2] != len - 3)
				{
					return;
				}
				ack[0] = this.GCOMM_HEADER;
				ack[1] = this.ACK;
				// Only the first two bytes of the five-byte array are sent.
				this.UDP.Socket.SendTo(ack, 2, SocketFlags.None, this.UDP.EP);
				Array.Copy(buff, 3, payload, 0, len - 3);
				if (this.handlers != null)
				{
					// Subscribers get an array of len bytes, of which only the first len - 3 hold
					// the payload.
					this.handlers(payload, len - 3);
				}
			}
		}

		public void Export(byte[] buff, int len)
		{
			// Head back at Tail with a frame in flight means the ring is full: the payload is
			// dropped rather than written over the queued frames.
			if (this.WaitForAck && this.Head == this.Tail)
			{
				return;
			}
			this.CommFifo[this.Head].buff[0] = this.GCOMM_HEADER;
			this.CommFifo[this.Head].buff[1] = this.REQ;
			// Example: a 4-byte payload gives the frame {GCOMM_HEADER, REQ, 4, p0, p1, p2, p3}
			// with len 7.
			this.CommFifo[this.Head].buff[2] = (byte)len;
			for (int i = 0; i < len; i++)
			{
				this.CommFifo[this.Head].buff[i + 3] = buff[i];
			}
			this.CommFifo[this.Head].len = len + 3;
			this.Head++;
			if (this.Head >= this.FifoBuffers)
			{
				this.Head = 0;
			}
			if (this.WaitForAck)
			{
				return;
			}
			this.WaitForAck = true;
			// A new transfer starts from Tail, which is the frame just queued because the ring was
			// empty.
			this.UDP.Socket.SendTo(this.CommFifo[this.Tail].buff, this.CommFifo[this.Tail].len, SocketFlags.None, this.UDP.EP);
			this.Timer.Start(250, 1);
		}

		public void Cancel()
		{
			this.Timer.Stop();
		}

		private struct tCommBuff
		{
			public byte[] buff;

			public int len;
		}
	}
}
