/*
 * Start-up screen: a full-screen background picture plus a combo box of saved profiles, with a Go
 * area that opens the GRemote form for the selected profile. ProfilesLoad fills TabProfiles and
 * ProfilesCombo in the same order from the registry, so a combo index is also a TabProfiles index.
 * The Settings menu opens the Profiles form, which calls back into ProfilesLoad. One GRemote
 * instance is created on first use and reused after that with the newly selected address and
 * password.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime;
using System.Windows.Forms;

namespace GRemote
{
	public class Welcome : System.Windows.Forms.Form
	{	
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.MainMenu mainMenu1;

		private System.Windows.Forms.MenuItem ExitBtn;

		private System.Windows.Forms.ComboBox ProfilesCombo;

		private System.Windows.Forms.MenuItem SettingsBt;

		private System.Windows.Forms.PictureBox Tlo;

		public GRemote gremote;

		public Profiles profiles;

		public bool AuthFail;

		private int GoX1;

		private int GoX2;

		private int GoY1;

		private int GoY2;

		private bool ForceReloadApplet;

		private ArrayList TabProfiles = new ArrayList();

		public Welcome()
		{
			this.InitializeComponent();
		}

		private void ExitBtn_Click(object sender, System.EventArgs e)
		{
			base.Close();
			Application.Exit();
		}

		private void Welcome_Load(object sender, System.EventArgs e)
		{
			IntPtr foregroundWindow = Util.GetForegroundWindow();
			Util.SHFullScreen(foregroundWindow, Util.SHFS.SHOWSIPBUTTON | Util.SHFS.SHOWTASKBAR | Util.SHFS.SHOWSTARTICON);
			Util.UnhideTaskbar();
			ScreenMode screenMode = new ScreenMode();
			this.ProfilesLoad();
			screenMode.ChangeMode(0);
			int width = base.Width;
			// Only widths 240, 320 and 480 resize the picture, each to a height of 1.45 times the
			// width; any other width keeps the designer size of 240×348.
			if (width != 240)
			{
				if (width != 320)
				{
					if (width == 480)
					{
						this.Tlo.Width = 480;
						this.Tlo.Height = 696;
					}
				}
				else
				{
					this.Tlo.Width = 320;
					this.Tlo.Height = 464;
				}
			}
			else
			{
				this.Tlo.Width = 240;
				this.Tlo.Height = 348;
			}
			// The Go area is defined for a 480-wide screen and scaled by the actual width on both
			// axes; e.g. width 240 gives X 120–230 and Y 125–170.
			this.GoX1 = 240 * base.Width / 480;
			this.GoX2 = 460 * base.Width / 480;
			this.GoY1 = 250 * base.Width / 480;
			this.GoY2 = 340 * base.Width / 480;
		}

		private void Profiles_Click(object sender, System.EventArgs e)
		{
			if (this.profiles == null)
			{
				this.profiles = new Profiles();
				this.profiles.ParentForm = this;
			}
			this.profiles.Show();
		}

		public void ProfilesLoad()
		{
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");
			sProfile profile = default(sProfile);
			this.ProfilesCombo.Items.Clear();
			this.TabProfiles.Clear();
			int i = 0;
			for (;;)
			{
				string ip = registryKey.GetValue("IP" + i, "").ToString();
				string name = registryKey.GetValue("Name" + i, "").ToString();
				string password = registryKey.GetValue("Password" + i, "").ToString();
				if (ip == "")
				{
					break;
				}
				profile.IP = ip;
				profile.Name = name;
				profile.Pass = password;
				this.TabProfiles.Add(profile);
				this.ProfilesCombo.Items.Add(name + "(" + ip + ")");
				i++;
			}
			// With no Default value, the first profile is selected.
			if (registryKey.GetValue("Default", "").ToString() == "")
			{
				if (this.ProfilesCombo.Items.Count > 0)
				{
					this.ProfilesCombo.SelectedIndex = 0;
				}
			}
			else
			{
				try
				{
					// A non-numeric or out-of-range Default throws and is ignored; since
					// Items.Clear ran above, this leaves the combo with no selection.
					this.ProfilesCombo.SelectedIndex = int.Parse(registryKey.GetValue("Default", "-1").ToString());
				}
				catch
				{
				}
			}
		}

		private void ProfilesBt_Click(object sender, System.EventArgs e)
		{
			if (this.profiles == null)
			{
				this.profiles = new Profiles();
				this.profiles.ParentForm = this;
			}
			this.profiles.Show();
			// Marks the applets for reloading on the next Go that reuses an existing GRemote.
			this.ForceReloadApplet = true;
		}

		private void Welcome_Activated(object sender, System.EventArgs e)
		{
			ScreenMode screenMode = new ScreenMode();
			// The communication timer is stopped each time Welcome becomes active again.
			if (this.gremote != null && this.gremote.CommTimer != null)
			{
				this.gremote.CommTimer.Stop();
			}
			screenMode.ChangeMode(0);
			if (this.AuthFail)
			{
				this.AuthFail = false;
				MessageBox.Show("Authorization fail!!!", "Error");
			}
		}

		private void Tlo_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Go does nothing while no profile is selected, as after an out-of-range Default.
			if (this.ProfilesCombo.Items.Count == 0 || this.ProfilesCombo.SelectedIndex < 0)
			{
				return;
			}
			// All four bounds are exclusive.
			if (e.X > this.GoX1 && e.X < this.GoX2 && e.Y > this.GoY1 && e.Y < this.GoY2)
			{
				if (this.gremote == null)
				{
					this.gremote = new GRemote(((sProfile)this.TabProfiles[this.ProfilesCombo.SelectedIndex]).IP, 5656, ((sProfile)this.TabProfiles[this.ProfilesCombo.SelectedIndex]).Pass, false);
					this.gremote.ParentForm = this;
				}
				else
				{
					// Reuse keeps the port given at creation and replaces only the IP and
					// password.
					this.gremote.UDP.IP = ((sProfile)this.TabProfiles[this.ProfilesCombo.SelectedIndex]).IP;
					this.gremote.Password = ((sProfile)this.TabProfiles[this.ProfilesCombo.SelectedIndex]).Pass;
					if (this.ForceReloadApplet)
					{
						this.gremote.LoadApplets();
						this.ForceReloadApplet = false;
					}
				}
				this.gremote.Show();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Welcome));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.ExitBtn = new System.Windows.Forms.MenuItem();
			this.SettingsBt = new System.Windows.Forms.MenuItem();
			this.ProfilesCombo = new System.Windows.Forms.ComboBox();
			this.Tlo = new System.Windows.Forms.PictureBox();
			base.SuspendLayout();
			this.mainMenu1.MenuItems.Add(this.ExitBtn);
			this.mainMenu1.MenuItems.Add(this.SettingsBt);
			this.ExitBtn.Text = "Exit";
			this.ExitBtn.Click += new System.EventHandler(this.ExitBtn_Click);
			this.SettingsBt.Text = "Settings";
			this.SettingsBt.Click += new System.EventHandler(this.ProfilesBt_Click);
			this.ProfilesCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ProfilesCombo.Font = new System.Drawing.Font("Tahoma", 10f, System.Drawing.FontStyle.Bold);
			this.ProfilesCombo.Location = new System.Drawing.Point(11, 94);
			this.ProfilesCombo.Name = "ProfilesCombo";
			this.ProfilesCombo.Size = new System.Drawing.Size(217, 24);
			this.ProfilesCombo.TabIndex = 12;
			this.Tlo.Image = (System.Drawing.Image)resources.GetObject("Tlo.Image");
			this.Tlo.Location = new System.Drawing.Point(0, 0);
			this.Tlo.Name = "Tlo";
			this.Tlo.Size = new System.Drawing.Size(240, 348);
			this.Tlo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.Tlo.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Tlo_MouseUp);
			base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.ControlDark;
			base.ClientSize = new System.Drawing.Size(240, 268);
			base.Controls.Add(this.ProfilesCombo);
			base.Controls.Add(this.Tlo);
			base.Menu = this.mainMenu1;
			base.Name = "Welcome";
			this.Text = "GRemote Pro";
			base.Load += new System.EventHandler(this.Welcome_Load);
			base.Activated += new System.EventHandler(this.Welcome_Activated);
			base.ResumeLayout(false);
		}
	}
}
