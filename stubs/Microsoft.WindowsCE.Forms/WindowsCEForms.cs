// Stand-in for the Compact Framework's Microsoft.WindowsCE.Forms, which only the phone has: the
// members that GRemote uses. The on-screen keyboard is shown as a line on standard error.
using System;
using System.ComponentModel;

namespace Microsoft.WindowsCE.Forms
{
	/// <summary>
	/// The phone's on-screen keyboard (SIP).
	/// </summary>
	public class InputPanel : Component
	{
		private bool enabled;

		public InputPanel(IContainer container)
		{
			container.Add(this);
		}

		public bool Enabled
		{
			get { return this.enabled; }
			set
			{
				if (value != this.enabled)
					Console.Error.WriteLine(value ? "on-screen keyboard opened" : "on-screen keyboard closed");
				this.enabled = value;
			}
		}
	}

	public enum HardwareKeys
	{
		None = 0
	}

	/// <summary>
	/// Routes one of the phone's hardware keys to a control.
	/// </summary>
	public class HardwareButton : Component
	{
		public HardwareKeys HardwareKey { get; set; }
	}
}
