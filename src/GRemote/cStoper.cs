using System.Threading;

namespace GRemote
{
	/// <summary>
	/// Counts CoutFromStart up by one every interval; on reaching the given ticks it stops and
	/// raises OnTimeout. Any thread may start or stop it, and a handler may start it again from
	/// inside OnTimeout. OnTimeout runs on the thread that started it when that thread has a
	/// synchronization context, as a form's thread does, and on a thread-pool thread otherwise.
	/// </summary>
	public class cStoper
	{
		public event delegateOnTimerCallback OnTimeout;

		public int CoutFromStart;

		private readonly object sync = new object();

		private System.Threading.Timer timer;

		/// <summary>
		/// Marks the current run, so a tick already queued before Stop or a new Start is dropped.
		/// </summary>
		private object run;

		private int Ticks;

		private SynchronizationContext context;

		public void Start(int intervalMs, int ticks)
		{
			lock (this.sync)
			{
				this.Stop();
				this.CoutFromStart = 0;
				this.Ticks = ticks;
				this.context = SynchronizationContext.Current;
				this.run = new object();
				this.timer = new System.Threading.Timer(this.Tick, this.run, intervalMs, intervalMs);
			}
		}

		public void Stop()
		{
			lock (this.sync)
			{
				this.run = null;
				if (this.timer != null)
				{
					this.timer.Dispose();
					this.timer = null;
				}
			}
		}

		private void Tick(object state)
		{
			SynchronizationContext owner;
			lock (this.sync)
			{
				if (state != this.run)
				{
					return;
				}
				this.CoutFromStart++;
				if (this.CoutFromStart < this.Ticks)
				{
					return;
				}
				this.Stop();
				owner = this.context;
			}
			if (owner != null)
			{
				owner.Send(this.Raise, null);
			}
			else
			{
				this.Raise(null);
			}
		}

		private void Raise(object state)
		{
			delegateOnTimerCallback handler = this.OnTimeout;
			if (handler != null)
			{
				handler();
			}
		}
	}
}
