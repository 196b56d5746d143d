/*
 * Lists, deletes and marks as default the connection profiles kept under HKCU\SOFTWARE\GRemote,
 * where profile i is stored as the values Name{i}, IP{i} and Password{i}, numbered upward from 0.
 * Reading stops at the first missing index, so the numbering must have no gaps. Delete keeps that
 * true by reading every profile, removing all the numbered values and writing the survivors back
 * with new numbers. Default holds a list index as text and AutoLoad holds "1" or "0". The Default
 * and Setup actions push changes back to the owning Welcome form through ParentForm.ProfilesLoad.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GRemote
{
	public class Profiles : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.MainMenu mainMenu1;

		private System.Windows.Forms.MenuItem NewBt;

		private System.Windows.Forms.MenuItem DefaultBt;

		private System.Windows.Forms.MenuItem DeleteBt;

		private System.Windows.Forms.MenuItem BackBt;

		private System.Windows.Forms.ListBox ProfilesList;

		private System.Windows.Forms.MenuItem Optionsmenu;

		private System.Windows.Forms.MenuItem AutoLoad;

		public Welcome ParentForm
		{
			set;
			get;
		}

		public Profiles()
		{
			this.InitializeComponent();
			this.ReloadList();
			this.ReloadOptions();
		}

		private void Profiles_Load(object sender, System.EventArgs e)
		{
			Util.SHFullScreen(Util.FindWindow(null, "GRemote Pro.."), Util.SHFS.SHOWSIPBUTTON | Util.SHFS.SHOWTASKBAR | Util.SHFS.SHOWSTARTICON);
			ScreenMode screenMode = new ScreenMode();
			screenMode.ChangeMode(0);
			this.ReloadList();
		}

		public void ReloadList()
		{
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");
			this.ProfilesList.Items.Clear();
			int i = 0;
			string name;
			for (;;)
			{
				// This loop ends at the first empty Name, while DeleteBt_Click and
				// Welcome.ProfilesLoad end at the first empty IP.
				name = registryKey.GetValue("Name" + i, "").ToString();
				if (name == "")
				{
					break;
				}
				this.ProfilesList.Items.Add(name);
				i++;
			}
			if (this.ProfilesList.Items.Count > 0)
			{
				this.DefaultBt.Enabled = true;
				this.DeleteBt.Enabled = true;
				// Selecting the first entry gives Default and Delete a profile to act on.
				this.ProfilesList.SelectedIndex = 0;
				return;
			}
			this.DefaultBt.Enabled = false;
			this.DeleteBt.Enabled = false;
		}

		private void BackBt_Click(object sender, System.EventArgs e)
		{
			base.Close();
		}

		private void DeleteBt_Click(object sender, System.EventArgs e)
		{
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");
			if (this.ProfilesList.SelectedIndex == -1)
			{
				return;
			}
			int index = 0;
			ArrayList profiles = new ArrayList();
			sProfile profile;
			// Each pass reads and then deletes one index's three values, including the first empty
			// index; DeleteValue is called with false, so values that are missing do not throw.
			while (true)
			{
				profile.IP = registryKey.GetValue("IP" + index, "").ToString();
				profile.Name = registryKey.GetValue("Name" + index, "").ToString();
				profile.Pass = registryKey.GetValue("Password" + index, "").ToString();
				registryKey.DeleteValue("IP" + index, false);
				registryKey.DeleteValue("Name" + index, false);
				registryKey.DeleteValue("Password" + index, false);
				if (profile.IP == "")
				{
					break;
				}
				profiles.Add(profile);
				index++;
			}
			// The list position maps to the profile read at the same registry index; e.g. with
			// three profiles and index 1 selected, profiles 0 and 2 are rewritten as 0 and 1.
			profiles.RemoveAt(this.ProfilesList.SelectedIndex);
			for (int i = 0; i < profiles.Count; i++)
			{
				registryKey.SetValue("IP" + i, ((sProfile)profiles[i]).IP);
				registryKey.SetValue("Name" + i, ((sProfile)profiles[i]).Name);
				registryKey.SetValue("Password" + i, ((sProfile)profiles[i]).Pass);
			}
			// Stored indexes shift after a removal, so Default is cleared, and Welcome then falls
			// back to the first profile.
			registryKey.SetValue("Default", "");
			this.ReloadList();
		}

		private void DefaultBt_Click(object sender, System.EventArgs e)
		{
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");
			this.ParentForm.ProfilesLoad();
			// The index is stored as decimal text: Welcome.ProfilesLoad parses it, and Program
			// adds it to the value names IP and Password.
			registryKey.SetValue("Default", this.ProfilesList.SelectedIndex.ToString());
		}

        private void NewBt_Click(object sender, System.EventArgs e)
        {
            AddProfile addProfile = new AddProfile(this);
            addProfile.ShowDialog();
            addProfile.Dispose();
            this.ReloadList();
        }

		private void ReloadOptions()
		{
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");
			// Any value other than "1", including a missing one, counts as off.
			if (registryKey.GetValue("AutoLoad", "0").ToString() == "1")
			{
				this.AutoLoad.Checked = true;
				return;
			}
			this.AutoLoad.Checked = false;
		}

		private void AutoLoad_Click(object sender, System.EventArgs e)
		{
			// The toggle lives only in the menu item until Profiles_Close writes it to the
			// registry.
			this.AutoLoad.Checked = !this.AutoLoad.Checked;
		}

		private void SetupBt_Click(object sender, System.EventArgs e)
		{
			Setup setup = new Setup();
			setup.ParentForm = this.ParentForm;
			setup.ShowDialog();
			setup.Dispose();
			this.ParentForm.ProfilesLoad();
			this.ReloadList();
		}
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.NewBt = new System.Windows.Forms.MenuItem();
            this.DefaultBt = new System.Windows.Forms.MenuItem();
            this.ProfilesList = new System.Windows.Forms.ListBox();
            this.DeleteBt = new System.Windows.Forms.MenuItem();
            this.BackBt = new System.Windows.Forms.MenuItem();
            this.Optionsmenu = new System.Windows.Forms.MenuItem();
            this.AutoLoad = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.NewBt);
            this.mainMenu1.MenuItems.Add(this.DefaultBt);
            this.mainMenu1.MenuItems.Add(this.DeleteBt);
            this.mainMenu1.MenuItems.Add(this.BackBt);
            this.mainMenu1.MenuItems.Add(this.Optionsmenu);
            // 
            // NewBt
            // 
            this.NewBt.Text = "New";
            this.NewBt.Click += new System.EventHandler(this.NewBt_Click);
            // 
            // DefaultBt
            // 
            this.DefaultBt.Text = "Default";
            this.DefaultBt.Click += new System.EventHandler(this.DefaultBt_Click);
            // 
            // ProfilesList
            // 
            this.ProfilesList.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.ProfilesList.Location = new System.Drawing.Point(14, 72);
            this.ProfilesList.Name = "ProfilesList";
            this.ProfilesList.Size = new System.Drawing.Size(207, 200);
            this.ProfilesList.TabIndex = 0;
            // 
            // DeleteBt
            // 
            this.DeleteBt.Text = "Delete";
            this.DeleteBt.Click += new System.EventHandler(this.DeleteBt_Click);
            // 
            // BackBt
            // 
            this.BackBt.Text = "Back";
            this.BackBt.Click += new System.EventHandler(this.BackBt_Click);
            // 
            // Optionsmenu
            // 
            this.Optionsmenu.MenuItems.Add(this.AutoLoad);
            this.Optionsmenu.Text = "Options";
            // 
            // AutoLoad
            // 
            this.AutoLoad.Text = "Autoload";
            this.AutoLoad.Click += new System.EventHandler(this.AutoLoad_Click);
            // 
            // Profiles
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.ProfilesList);
            this.Menu = this.mainMenu1;
            this.Text = "Profiles";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Profiles_Close);
            this.Load += new System.EventHandler(this.Profiles_Load);
            this.ResumeLayout(false);
        }

        private void Profiles_Close(object sender, CancelEventArgs e)
        {
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");
            registryKey.SetValue("AutoLoad", (!this.AutoLoad.Checked) ? "0" : "1");
        }
    }
}
