/*
 * Drives the app's forms end to end through UiTest's helpers: Welcome's profile combo and Go area,
 * the settings form's profile list, Find and the skins tab. Profiles are stored as numbered Name,
 * IP and Password values under Key, with Default and AutoLoad beside them. The tests write those
 * values to set up the forms and read them to check saves. Go is a mouse-up on the Tlo picture at
 * 175,150. The leaving test pairs each action with a line counted in the server's log.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Diagnostics;
using System.Windows.Forms;
using Xunit;

namespace GRemote.Tests
{
	public class ScreenTests : UiTest
	{
		/// <summary>
		/// The form is built and shown inside Run, then returned so later helpers can reach its
		/// controls.
		/// </summary>
		private static Welcome ShowWelcome()
		{
			return Run(() =>
			{
				Welcome welcome = new Welcome();
				welcome.Show();
				return welcome;
			});
		}

		private static Profiles OpenSettings(Welcome welcome)
		{
			// Clicking SettingsBt opens the settings form, which Welcome keeps in its profiles
			// field, so the field is read only after the click.
			Run(Get<MenuItem>(welcome, "SettingsBt").PerformClick);
			return welcome.profiles;
		}

		private static string[] Items(ListControl list)
		{
			return Run(() => (list is ListBox ? (System.Collections.IList)((ListBox)list).Items : ((ComboBox)list).Items).Cast<object>().Select(i => i.ToString()).ToArray());
		}

		private static void SaveProfile(int i, string name, string ip)
		{
			// A profile occupies slot i as Name, IP and Password with i appended, and this helper
			// always writes the password pw.
			Key.SetValue("Name" + i, name);
			Key.SetValue("IP" + i, ip);
			Key.SetValue("Password" + i, "pw");
		}

		[Fact]
		public void WelcomeListsTheSavedProfilesAndSelectsTheDefault()
		{
			SaveProfile(0, "home", "10.56.56.3");
			SaveProfile(1, "work", "10.56.56.4");
			// Default holds a slot index as text, so 1 selects the second entry. Entries show as
			// name(ip).
			Key.SetValue("Default", "1");
			Welcome welcome = ShowWelcome();
			ComboBox combo = Get<ComboBox>(welcome, "ProfilesCombo");
			Assert.Equal(new[] { "home(10.56.56.3)", "work(10.56.56.4)" }, Items(combo));
			Assert.Equal(1, Run(() => combo.SelectedIndex));

			// An out-of-range Default selects nothing, and Go then does nothing.
			Key.SetValue("Default", "5");
			Run(welcome.ProfilesLoad);
			Press(Get<PictureBox>(welcome, "Tlo"), "OnMouseUp", 175, 150);
			Assert.Null(welcome.gremote);

			Key.SetValue("Default", "");
			Run(welcome.ProfilesLoad);
			Assert.Equal(0, Run(() => combo.SelectedIndex));

			// Picked through the list's keyboard, as the user does; Go connects to that profile.
			Run(() =>
			{
				combo.Focus();
				combo.DroppedDown = true;
				// Starting from index 0, one DOWN then ENTER leaves the second profile selected,
				// and its address ends up in the panel's UDP.
				SendKeys.SendWait("{DOWN}{ENTER}");
			});
			Press(Get<PictureBox>(welcome, "Tlo"), "OnMouseUp", 175, 150);
			Assert.Equal("10.56.56.4", welcome.gremote.UDP.IP);
		}

		private static void Go(Welcome welcome, int profile)
		{
			Run(() => Get<ComboBox>(welcome, "ProfilesCombo").SelectedIndex = profile);
			Press(Get<PictureBox>(welcome, "Tlo"), "OnMouseUp", 175, 150);
		}

		/// <summary>
		/// Runs an action and waits until the stand-in server (test.sh's, at 10.56.56.1) has said
		/// this once more.
		/// </summary>
		private static void ServerSays(string said, Action a)
		{
			string log = Environment.GetEnvironmentVariable("GREMOTE_SERVER_LOG");
			// Counting matching lines before and after the action means older identical log lines
			// cannot satisfy the wait.
			Func<int> count = () => Read(log).Split('\n').Count(l => l.EndsWith(said));
			int before = count();
			a();
			Assert.True(WaitFor(() => count() > before), "the server did not say '" + said + "'");
		}

		/// <summary>
		/// Runs a way of leaving the panel and checks that it has done what leaving does, as on the
		/// phone: Welcome is shown and the panel's listener stopped, already while the error's
		/// message box (where one comes) is shown.
		/// </summary>
		private static void Leaves(Welcome welcome, Action a, string message = null)
		{
			// Leaving means Welcome is visible again and the panel's UDPRec has stopped listening.
			Action left = () => Assert.True(WaitFor(() => welcome.Visible && !welcome.gremote.UDPRec.Listening), "the panel did not leave");
			a();
			if (message == null)
				left();
			else
				Assert.Equal(message, Message(15, left));
		}

		[Fact]
		public void EachWayOfLeavingThePanelEndsInLogoutAndTheNextGoIsAccepted()
		{
			SaveProfile(0, "pc", "10.56.56.1");
			// Slot 0 gets the password the server accepts. Slot 1 points at an address with no
			// server, and slot 2 at the server with the wrong password pw.
			Key.SetValue("Password0", "test-password");
			SaveProfile(1, "nobody", "10.56.56.7");
			SaveProfile(2, "wrong", "10.56.56.1");
			Welcome welcome = ShowWelcome();
			Action none = () => { };
			using (FakePc pc = new FakePc(5603))
			{
				// The server's commands, sent to the phone as the server does.
				Action exit = () => pc.Send(0x66, 0x33, 1, 9), demo = () => pc.Send(0x66, 0x33, 1, 16);
				// Three rounds, each left once by exit and once by demo, show that a Go after
				// every kind of leave is accepted again.
				for (int round = 0; round < 3; round++)
				{
					ServerSays("password accepted", () => Go(welcome, 0));
					ServerSays("Logout", () => Leaves(welcome, exit));
					ServerSays("password accepted", () => Go(welcome, 0));
					ServerSays("Logout", () => Leaves(welcome, demo, "This is a DEMO version"));
				}
				// Nothing answers profile 1, so there is no server line to wait for, only the
				// timeout message.
				Go(welcome, 1);
				Leaves(welcome, none, "Connection timeout!!!");
				ServerSays("password accepted", () => Go(welcome, 0));
				ServerSays("Logout", () => Leaves(welcome, exit));
				// A rejected password still ends in Logout on the server, and the next Go is
				// accepted.
				ServerSays("password rejected", () => Go(welcome, 2));
				ServerSays("Logout", () => Leaves(welcome, none, "Authorization fail!!!"));
				ServerSays("password accepted", () => Go(welcome, 0));
			}
		}

		[Fact]
		public void SettingsAddsSavesDeletesAndMarksTheDefault()
		{
			Welcome welcome = ShowWelcome();
			Profiles settings = OpenSettings(welcome);
			TextBox name = Get<TextBox>(settings, "EdProfile"), ip = Get<TextBox>(settings, "EdAddressIP");
			Button add = Get<Button>(settings, "BtAdd");
			ListBox list = Get<ListBox>(settings, "ProfileList");

			// Add stays disabled until the address has four parts.
			Run(() => ip.Text = "10.0.0");
			Assert.False(add.Enabled);
			Run(() => ip.Text = "10.0.0.7");
			Assert.True(add.Enabled);
			// With an address but no name, Add shows this message instead of adding.
			Assert.Equal("Enter profile name!!!", Message(add.PerformClick));
			Run(() =>
			{
				name.Text = "pc";
				Get<TextBox>(settings, "EdPassword").Text = "secret";
				add.PerformClick();
				ip.Text = "10.0.0.8";
				name.Text = "lab";
				add.PerformClick();
				ip.Text = "10.0.0.9";
				name.Text = "den";
				add.PerformClick();
				// Setting the second row as default marks it with a trailing star.
				list.SelectedIndex = 1;
				Get<MenuItem>(settings, "btSetAsDefault").PerformClick();
				Get<CheckBox>(settings, "LoadChb").Checked = true;
			});
			Assert.Equal(new[] { "pc(10.0.0.7)", "lab(10.0.0.8)*", "den(10.0.0.9)" }, Items(list));
			Run(Get<MenuItem>(settings, "Save").PerformClick);
			// Save writes each slot's triple, Default as the slot index 1, and AutoLoad as 1 from
			// the checkbox.
			Assert.Equal(new object[] { "pc", "10.0.0.7", "secret", "lab", "1", "1" }, new[] { "Name0", "IP0", "Password0", "Name1", "Default", "AutoLoad" }.Select(v => Key.GetValue(v)));

			// A delete stays after Cancel: the later profiles move down a slot, the default with them.
			foreach (string then in new[] { "Cancel", "Save" })
			{
				settings = OpenSettings(welcome);
				list = Get<ListBox>(settings, "ProfileList");
				Run(() =>
				{
					list.SelectedIndex = 0;
					Get<MenuItem>(settings, "btDelete").PerformClick();
				});
				// In the Cancel round only pc is gone. In the Save round lab, the default, is
				// deleted as well, leaving den alone.
				Assert.Equal(then == "Cancel" ? new[] { "lab(10.0.0.8)*", "den(10.0.0.9)" } : new[] { "den(10.0.0.9)" }, Items(list));
				Run(Get<MenuItem>(settings, then).PerformClick);
			}
			Assert.Equal(new[] { "den(10.0.0.9)" }, Items(Get<ComboBox>(welcome, "ProfilesCombo")));
			// After both deletes den sits in slot 0 and slot 1 has no IP. Default is -1 because
			// the profile it named was deleted.
			Assert.Equal(new[] { "den", "10.0.0.9", null, "-1" }, new[] { "Name0", "IP0", "IP1", "Default" }.Select(v => Key.GetValue(v)));
		}

		[Fact]
		public void FindFillsInThePcOrSaysNotFound()
		{
			Profiles settings = OpenSettings(ShowWelcome());
			TextBox ip = Get<TextBox>(settings, "EdAddressIP");
			Button find = Get<Button>(settings, "BtFind");
			Run(find.PerformClick);
			// With the PC on the link, Find fills the IP box with the server's address and the
			// profile name with the host name Dns reports.
			Assert.Equal("10.56.56.1", Run(() => ip.Text));
			Assert.Equal(Dns.GetHostName(), Run(() => Get<TextBox>(settings, "EdProfile").Text));

			// With no PC on its link the phone's broadcast comes back to itself alone.
			Process.Start("ip", "route replace 255.255.255.255/32 dev lo").WaitForExit();
			try
			{
				Run(find.PerformClick);
				Assert.Equal("Not found.", Run(() => ip.Text));
			}
			finally
			{
				// The route is restored in finally, so later tests can still reach the PC even
				// when the assert fails.
				Process.Start("ip", "route replace 255.255.255.255/32 dev gr-phone").WaitForExit();
			}
		}

		[Fact]
		public void SkinsTabPreviewsEachSkinAndThePanelLoadsConsecutivePanels()
		{
			string skins = Path.Combine(Path.GetDirectoryName(typeof(Welcome).Assembly.Location), "skins");
			string gap = Path.Combine(skins, "gap"), empty = Path.Combine(skins, "empty");
			// gap gets panels 0 and 2, with 2 copied from panel 1, so panel 1 is missing. empty
			// gets no files.
			Directory.CreateDirectory(gap);
			Directory.CreateDirectory(empty);
			try
			{
				foreach (string file in new[] { "0.png", "0-mask.png" })
					File.Copy(Path.Combine(skins, "default-QVGA", file), Path.Combine(gap, file));
				foreach (string file in new[] { ".png", "-mask.png" })
					File.Copy(Path.Combine(skins, "default-QVGA", "1" + file), Path.Combine(gap, "2" + file));

				Profiles settings = OpenSettings(ShowWelcome());
				ComboBox combo = Get<ComboBox>(settings, "cbSkins");
				Label info = Get<Label>(settings, "labSkinInfo");
				// The names are sorted before comparing, so the check does not depend on listing
				// order.
				Assert.Equal(new[] { "default-QVGA", "empty", "gap" }, Items(combo).OrderBy(s => s));
				Assert.Equal("default-QVGA", Run(() => combo.Text));
				Assert.Equal("Designed for QVGA display", Run(() => info.Text));
				Run(() => combo.SelectedItem = "empty");
				Assert.Equal("Wrong skin directory!!!", Run(() => info.Text));

				// ActivePanelMax counts panels loaded from 0 up to the first missing index: 2 for
				// the default skin, and 1 for gap because its panel 1 is absent.
				Assert.Equal(2, Get<int>(Phone(5601, "pw"), "ActivePanelMax"));
				Dispose();
				Key.SetValue("Skin", "gap");
				Assert.Equal(1, Get<int>(Phone(5602, "pw"), "ActivePanelMax"));
				Dispose();
				// A skin without a first panel loads none, and the panel goes back to Welcome.
				Key.SetValue("Skin", "empty");
				GRemote panel = Run(() =>
				{
					GRemote form = new GRemote("127.0.0.1", 5604, "pw", true);
					form.Show();
					return form;
				});
				Assert.True(WaitFor(() => panel.ParentForm.Visible && !panel.Visible));
			}
			finally
			{
				// Both test skins are deleted recursively in finally, leaving only the shipped
				// skins for other tests.
				Directory.Delete(gap, true);
				Directory.Delete(empty, true);
			}
		}
	}
}
