/*
 * Provides a settings form for connection profiles (name, IP address, password) and a skin choice,
 * all kept as values under HKCU\SOFTWARE\GRemote. Profiles_Load reads the numbered values Name0,
 * IP0, Password0 and onward into TabProfiles, and ReloadProfiles redraws the list box from that
 * list after each add, delete or default change. Save_Click writes everything back, closes the
 * form and hands control to ParentForm. BtFind_Click finds a host by UDP broadcast, and the Skins
 * tab previews each folder under skins beside the executable.
 */
namespace GRemote
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Net.Sockets;
    using System.Windows.Forms;
    using System.IO;
    using System.Reflection;
    using Microsoft.Win32;
    using System.Threading;

    /// <summary>
    /// One connection profile; instances are boxed into TabProfiles, so code reads them back with a
    /// cast to sProfile.
    /// </summary>
    public struct sProfile
    {
        public string IP;
        public string Name;
        public string Pass;
    }

    public class Profiles : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private MenuItem Save;
        private MenuItem Cancel;
        private MainMenu mainMenu1;
        private ContextMenu contextMenu1;
        private MenuItem btDelete;
        private MenuItem btSetAsDefault;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private CheckBox LoadChb;
        private Label label3;
        private TextBox EdPassword;
        private TextBox EdAddressIP;
        private TextBox EdProfile;
        private Button BtFind;
        private Label label2;
        private Button BtAdd;
        private Label label1;
        private ListBox ProfileList;
        private TabPage tabPage2;
        private Label labSkinInfo;
        private PictureBox pbPreview;
        private Label label4;
        private ComboBox cbSkins;
        /// <summary>
        /// Filled by FindUDPRecive from the first search reply during BtFind_Click; empty means no
        /// reply yet.
        /// </summary>
        private string IPAddressText = "";
        private string Hostname = "";
        /// <summary>
        /// Index into TabProfiles of the default profile, or -1 for none; ReloadProfiles marks it
        /// with a star.
        /// </summary>
        private int Default = -1;
        private ArrayList TabProfiles = new ArrayList();
        public Welcome ParentForm;
        private Label labThis;
        /// <summary>
        /// Folder holding one subfolder per skin, set in Profiles_Load before the skin list is
        /// filled.
        /// </summary>
        private string SkinPath;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.contextMenu1 = new ContextMenu();
            this.btDelete = new MenuItem();
            this.btSetAsDefault = new MenuItem();
            this.Save = new MenuItem();
            this.Cancel = new MenuItem();
            this.mainMenu1 = new MainMenu();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.LoadChb = new CheckBox();
            this.label3 = new Label();
            this.EdPassword = new TextBox();
            this.EdAddressIP = new TextBox();
            this.EdProfile = new TextBox();
            this.BtFind = new Button();
            this.label2 = new Label();
            this.BtAdd = new Button();
            this.label1 = new Label();
            this.ProfileList = new ListBox();
            this.tabPage2 = new TabPage();
            this.labThis = new Label();
            this.labSkinInfo = new Label();
            this.pbPreview = new PictureBox();
            this.label4 = new Label();
            this.cbSkins = new ComboBox();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            base.SuspendLayout();
            this.contextMenu1.MenuItems.Add(this.btDelete);
            this.contextMenu1.MenuItems.Add(this.btSetAsDefault);
            this.btDelete.Text = "Delete profile";
            this.btDelete.Click += new EventHandler(this.BtRemove_Click);
            this.btSetAsDefault.Text = "Set as default";
            this.btSetAsDefault.Click += new EventHandler(this.DefaultBt_Click);
            this.Save.Text = "Save";
            this.Save.Click += new EventHandler(this.Save_Click);
            this.Cancel.Text = "Cancel";
            this.Cancel.Click += new EventHandler(this.Cancel_Click);
            this.mainMenu1.MenuItems.Add(this.Save);
            this.mainMenu1.MenuItems.Add(this.Cancel);
            this.tabControl1.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = DockStyle.None;
            this.tabControl1.Font = new Font("Tahoma", 9f, FontStyle.Bold);
            this.tabControl1.Location = new Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(240, 0x10c);
            this.tabControl1.TabIndex = 1;
            this.tabPage1.BackColor = SystemColors.GrayText;
            this.tabPage1.Controls.Add(this.LoadChb);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.EdPassword);
            this.tabPage1.Controls.Add(this.EdAddressIP);
            this.tabPage1.Controls.Add(this.EdProfile);
            this.tabPage1.Controls.Add(this.BtFind);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.BtAdd);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.ProfileList);
            this.tabPage1.Location = new Point(0, 0);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new Size(240, 0xf3);
            this.tabPage1.Text = "Profiles";
            this.LoadChb.Anchor = (AnchorStyles.Left | AnchorStyles.Bottom);
            this.LoadChb.Location = new Point(8, 0xdd);
            this.LoadChb.Name = "LoadChb";
            this.LoadChb.Size = new Size(200, 0x11);
            this.LoadChb.TabIndex = 0x29;
            this.LoadChb.Text = "Load default profile at startup";
            this.label3.Location = new Point(0x12, 0x39);
            this.label3.Name = "label3";
            this.label3.Size = new Size(60, 14);
            this.label3.Text = "Password:";
            this.EdPassword.Location = new Point(0x52, 0x35);
            this.EdPassword.Name = "EdPassword";
            this.EdPassword.PasswordChar = '*';
            this.EdPassword.Size = new Size(0x66, 0x15);
            this.EdPassword.TabIndex = 0x26;
            this.EdAddressIP.Location = new Point(0x52, 0x1d);
            this.EdAddressIP.Name = "EdAddressIP";
            this.EdAddressIP.Size = new Size(0x66, 0x15);
            this.EdAddressIP.TabIndex = 0x24;
            this.EdAddressIP.TextChanged += new EventHandler(this.EdAddressIP_TextChanged);
            this.EdProfile.Location = new Point(0x52, 6);
            this.EdProfile.Name = "EdProfile";
            this.EdProfile.Size = new Size(150, 0x15);
            this.EdProfile.TabIndex = 0x20;
            this.BtFind.Font = new Font("Tahoma", 9f, FontStyle.Regular);
            this.BtFind.Location = new Point(0xbb, 0x1d);
            this.BtFind.Name = "BtFind";
            this.BtFind.Size = new Size(0x2d, 0x15);
            this.BtFind.TabIndex = 0x25;
            this.BtFind.Text = "Find...";
            this.BtFind.Click += new EventHandler(this.BtFind_Click);
            this.label2.Location = new Point(11, 0x21);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x43, 14);
            this.label2.Text = "Address IP:";
            this.BtAdd.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.BtAdd.Enabled = false;
            this.BtAdd.Font = new Font("Tahoma", 9f, FontStyle.Regular);
            this.BtAdd.Location = new Point(0xbb, 0x35);
            this.BtAdd.Name = "BtAdd";
            this.BtAdd.Size = new Size(0x2e, 0x15);
            this.BtAdd.TabIndex = 0x21;
            this.BtAdd.Text = "Add";
            this.BtAdd.Click += new EventHandler(this.BtAdd_Click);
            this.label1.Location = new Point(1, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x4d, 14);
            this.label1.Text = "Profile name:";
            this.ProfileList.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
            this.ProfileList.ContextMenu = this.contextMenu1;
            this.ProfileList.Location = new Point(11, 0x54);
            this.ProfileList.Name = "ProfileList";
            this.ProfileList.Size = new Size(0xdd, 0x80);
            this.ProfileList.TabIndex = 0x1f;
            this.tabPage2.BackColor = SystemColors.GrayText;
            this.tabPage2.Controls.Add(this.labThis);
            this.tabPage2.Controls.Add(this.labSkinInfo);
            this.tabPage2.Controls.Add(this.pbPreview);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.cbSkins);
            this.tabPage2.Location = new Point(0, 0);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new Size(240, 0xf3);
            this.tabPage2.Text = "Skins";
            this.labThis.Anchor = (AnchorStyles.Left | AnchorStyles.Bottom);
            this.labThis.Font = new Font("Tahoma", 8f, FontStyle.Bold);
            this.labThis.ForeColor = SystemColors.ControlDark;
            this.labThis.Location = new Point(7, 0xdb);
            this.labThis.Name = "labThis";
            this.labThis.Size = new Size(0xe1, 14);
            this.labThis.TextAlign = ContentAlignment.TopCenter;
            this.labSkinInfo.Font = new Font("Tahoma", 9f, FontStyle.Bold);
            this.labSkinInfo.Location = new Point(8, 0x24);
            this.labSkinInfo.Name = "labSkinInfo";
            this.labSkinInfo.Size = new Size(0xe1, 14);
            this.labSkinInfo.TextAlign = ContentAlignment.TopCenter;
            this.pbPreview.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
            this.pbPreview.Location = new Point(0x24, 0x37);
            this.pbPreview.Name = "pbPreview";
            this.pbPreview.Size = new Size(160, 0x9e);
            this.pbPreview.SizeMode = PictureBoxSizeMode.StretchImage;
            this.label4.Location = new Point(6, 7);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x44, 0x14);
            this.label4.Text = "Select skin:";
            this.cbSkins.Font = new Font("Tahoma", 9f, FontStyle.Bold);
            this.cbSkins.Location = new Point(0x4c, 4);
            this.cbSkins.Name = "cbSkins";
            this.cbSkins.Size = new Size(0x9c, 0x16);
            this.cbSkins.TabIndex = 0;
            this.cbSkins.SelectedIndexChanged += new EventHandler(this.cbSkins_SelectedIndexChanged);
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = SystemColors.ControlDark;
            base.ClientSize = new Size(240, 0x10c);
            base.Controls.Add(this.tabControl1);
            base.Menu = this.mainMenu1;
            base.Name = "Profiles";
            this.Text = "Settings";
            base.Load += new EventHandler(this.Profiles_Load);
            base.Activated += new EventHandler(this.Profiles_Activated);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        public Profiles()
        {
            this.InitializeComponent();
            this.TabProfiles.Clear();
            // GetDisplayName orders the two sides itself, so passing height before width gives the
            // same name.
            labThis.Text = "(Thsi device has a " + GetDisplayName(Screen.PrimaryScreen.Bounds.Height, Screen.PrimaryScreen.Bounds.Width) + " display)";
        }

        private void Save_Click(object sender, EventArgs e)
        {
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\GRemote");
            for (int i = 0; i < this.TabProfiles.Count; i++)
            {
                registryKey.SetValue("Default", Default.ToString());
                registryKey.SetValue("Name" + i.ToString(), ((sProfile)TabProfiles[i]).Name);
                registryKey.SetValue("IP" + i.ToString(), ((sProfile)TabProfiles[i]).IP);
                registryKey.SetValue("Password" + i.ToString(), ((sProfile)TabProfiles[i]).Pass);
            }

            registryKey.SetValue("Skin", cbSkins.Text);

            if (LoadChb.Checked)
                registryKey.SetValue("AutoLoad", "1");
            else
                registryKey.SetValue("AutoLoad", "0");

            // Closing first returns to ParentForm and clears its profiles reference; ProfilesLoad
            // is only called after every value above has been written.
            Cancel_Click(sender, e); 
            ParentForm.ProfilesLoad();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
            this.Dispose();
            ParentForm.BringToFront();
            ParentForm.Show();
            ParentForm.profiles = null;
        }

        void FindUDPRecive(object sender, ReceivedEventArgs e)
        {
            string tmps;

            // Only the first EchoSearchRes reply is taken; once IPAddressText is set, later
            // replies are ignored.
            if (e.Data[0] == (byte)FType.EchoSearchRes && IPAddressText.Length == 0)
            {
                tmps = e.RemoteHost.ToString();
                IPAddressText = tmps.Substring(0, tmps.IndexOf(':'));
                // The bytes after the type byte are read as an ASCII host name.
                Hostname = Encoding.ASCII.GetString(e.Data, 1, e.Len - 1);
            }


        }

        private void BtFind_Click(object sender, EventArgs e)
        {
            int i;
            UDPReciver td = new UDPReciver();

            // Input is disabled while the search runs and enabled again at the end, on both the
            // found and not-found paths.
            BtFind.Enabled = false;
            EdAddressIP.Enabled = false;
            EdProfile.Enabled = false;
            btDelete.Enabled = false;
            btSetAsDefault.Enabled = false;

            EdAddressIP.Text = "Please wait";
            td.AddressIP = IPAddress.Any;
            td.OnDataReceived += FindUDPRecive;

            // Cleared before listening starts so a result from an earlier search cannot end this
            // one.
            IPAddressText = "";
            Hostname = "";
            td.StartListen();

            // Up to ten rounds, each waiting 300 ms and then broadcasting, so a search with no
            // reply lasts about three seconds; one dot is added to the wait text per round.
            for (i = 0; i < 10; i++)
            {
                Thread.Sleep(300);
                td.SendBroadcastMessage();
                EdAddressIP.Text = EdAddressIP.Text + ".";
                if (IPAddressText.Length > 0)
                {
                    td.StopListen();
                    break;
                }
            }
            td.StopListen();

            if (IPAddressText.Length == 0)
            {
                EdAddressIP.Text = "Not found.";
            }
            else
            {
                EdAddressIP.Text = IPAddressText;
                // The found host name only fills an empty profile name, so a typed name is kept.
                if (EdProfile.Text.Length == 0)
                    EdProfile.Text = Hostname;
            }

            BtFind.Enabled = true;
            EdAddressIP.Enabled = true;
            EdProfile.Enabled = true;
            btDelete.Enabled = true;
            btSetAsDefault.Enabled = true;
        }

        private void EdAddressIP_TextChanged(object sender, EventArgs e)
        {
            string strRegex = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
            Regex myRegex = new Regex(strRegex);
            Boolean valid = false;
            string tmps;
            int i;

            i = EdAddressIP.Text.IndexOf(' ');
            if (i == -1)
                i = EdAddressIP.Text.Length;
            tmps = EdAddressIP.Text.Substring(0, i);
            if (tmps == "")
            {
                valid = false;
            }
            else
            {
                valid = myRegex.IsMatch(tmps);
            }


            // Add is enabled only for a matching address, so texts such as Please wait or Not
            // found set by BtFind_Click keep it disabled.
            BtAdd.Enabled = valid;
        }

        private void Profiles_Load(object sender, EventArgs e)
        {
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\GRemote");
            sProfile tmpProfile = new sProfile();
            string tmps;
            int i = 0;

            // Slots are read from 0 upward and the loop stops at the first slot with no IP value,
            // so profiles after a gap are not loaded.
            while (true)
            {
                tmpProfile.IP = registryKey.GetValue("IP" + i.ToString(), "").ToString();
                tmpProfile.Name = registryKey.GetValue("Name" + i.ToString(), "").ToString();
                tmpProfile.Pass = registryKey.GetValue("Password" + i.ToString(), "").ToString();
                if (tmpProfile.IP == "")
                    break;
                TabProfiles.Add(tmpProfile);
                try
                {
                    // Default is read only while at least one profile loads; with none it stays
                    // -1, and a value that does not parse also gives -1.
                    Default = int.Parse(registryKey.GetValue("Default", "").ToString());
                }
                catch
                {
                    Default = -1;
                }
                i++;
            }
            tmps = GetSkinName();

            if (registryKey.GetValue("AutoLoad", "0").ToString() == "1")
                LoadChb.Checked = true;
            else
                LoadChb.Checked = false;

            ReloadProfiles();

            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            // SkinPath must be set before SelectedIndex is assigned, because that assignment runs
            // cbSkins_SelectedIndexChanged, which builds the preview path from it.
            SkinPath = Path.GetDirectoryName(thisExe.Location) + "/skins/";
            cbSkins.Items.Clear();
            if (Directory.Exists(SkinPath))
            {
                string[] tmpStrings = Directory.GetDirectories(SkinPath);
                int tmpIndex = -1;

                foreach (string s in tmpStrings)
                {
                    cbSkins.Items.Add(s.Substring(SkinPath.Length));
                    if (s.Substring(SkinPath.Length) == tmps)
                        tmpIndex = cbSkins.Items.Count - 1;
                }
                // If the saved skin has no folder, nothing is selected and no preview is shown.
                if (tmpIndex != -1)
                    cbSkins.SelectedIndex = tmpIndex;

            }
            else
            {
                MessageBox.Show("Can't open skin directory!!!", "Error");
            }
      
        }

        private void BtAdd_Click(object sender, EventArgs e)
        {
            if (EdProfile.Text.Length == 0)
            {
                MessageBox.Show("Enter profile name!!!", "Error");
                return;
            }

            if (EdAddressIP.Text.Length == 0)
            {
                MessageBox.Show("Enter address IP!!!", "Error");
                return;
            }

            sProfile tempProfile = new sProfile();
            tempProfile.IP = EdAddressIP.Text;
            tempProfile.Name = EdProfile.Text;
            tempProfile.Pass = EdPassword.Text;

            EdProfile.Text = "";
            EdPassword.Text = "";
            EdAddressIP.Text = "";
            // The first profile added to an empty list becomes the default.
            if (TabProfiles.Count == 0)
                Default = 0;
            TabProfiles.Add(tempProfile);

            ReloadProfiles();

        }

        private void ReloadProfiles()
        {
            ProfileList.Items.Clear();
            for (int i = 0; i < TabProfiles.Count; i++)
            {
                ProfileList.Items.Add(((sProfile)TabProfiles[i]).Name + "(" + ((sProfile)TabProfiles[i]).IP + ")");
                if (Default == i)
                    ProfileList.Items[i] += "*";
            }
        }

        private void BtRemove_Click(object sender, EventArgs e)
        {
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\GRemote");

            if (ProfileList.SelectedIndex < 0)
                return;

            // The saved profiles after the deleted one move down a slot, so the stored list keeps
            // no gap whether Save or Cancel follows, and the last saved slot is the one that goes.
            // DeleteValue throws when the value does not exist, e.g. for a profile added but never
            // saved.
            int last = ProfileList.SelectedIndex;
            for (; registryKey.GetValue("IP" + (last + 1).ToString(), "").ToString() != ""; last++)
            {
                registryKey.SetValue("IP" + last.ToString(), registryKey.GetValue("IP" + (last + 1).ToString()));
                registryKey.SetValue("Name" + last.ToString(), registryKey.GetValue("Name" + (last + 1).ToString()));
                registryKey.SetValue("Password" + last.ToString(), registryKey.GetValue("Password" + (last + 1).ToString()));
            }
            try
            {
                registryKey.DeleteValue("IP" + last.ToString());
                registryKey.DeleteValue("Name" + last.ToString());
                registryKey.DeleteValue("Password" + last.ToString());
            }
            catch
            {
            }

            // ProfileList is not rebuilt until ReloadProfiles, so SelectedIndex below still holds
            // the removed profile's index.
            TabProfiles.RemoveAt(ProfileList.SelectedIndex);
            // Default moves down with its profile, and deleting the default itself leaves none
            // (-1). The stored Default follows at once, as the stored profiles do.
            if (Default == ProfileList.SelectedIndex)
                Default = -1;
            else if (Default > ProfileList.SelectedIndex)
                Default--;
            registryKey.SetValue("Default", Default.ToString());

            ReloadProfiles();

        }

        private void DefaultBt_Click(object sender, EventArgs e)
        {
            if (ProfileList.SelectedIndex < 0)
                return;

            // Only the in-memory index changes here; it reaches the registry when Save is clicked.
            Default = ProfileList.SelectedIndex;
            ReloadProfiles();
        }


        private void cbSkins_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Each skin's preview is the file 0.png inside its folder under SkinPath.
            string tmps = SkinPath + cbSkins.Text + "/0.png";

            labSkinInfo.Text = "";
            if (File.Exists(tmps))
            {
                Bitmap tmpb = new Bitmap(tmps);

                labSkinInfo.Text = "Designed for " + GetDisplayName(tmpb.Width, tmpb.Height) + " display";
                // The width keeps the image's aspect ratio at the box's height, e.g. a 480x640
                // image in the 158-pixel-high box gets 158*480/640 = 118 pixels.
                pbPreview.Width = (pbPreview.Height * tmpb.Width) / tmpb.Height;
                // The old image is disposed only after the new one is assigned, so the box never
                // shows a disposed image.
                Image previous = pbPreview.Image;
                pbPreview.Image = tmpb;
                if (previous != null)
                    previous.Dispose();
                pbPreview.Left = (tabPage2.Width - pbPreview.Width) / 2;
            }
            else
            {
                pbPreview.Width = 0;
                labSkinInfo.Text = "Wrong skin directory!!!";
            }

        }

        string GetSkinName()
        {
            string tmps;
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\GRemote");
                
            tmps = registryKey.GetValue("Skin", "").ToString();
            if (tmps == "default")
                tmps = "default-VGA";

            // With no stored skin, the default skin for this screen is chosen, e.g. default-QVGA
            // on a 320x240 screen.
            if (tmps.Length == 0)
                tmps = "default-" + GetDisplayName(Screen.PrimaryScreen.Bounds.Height, Screen.PrimaryScreen.Bounds.Width);

            return tmps;
        }

        string GetDisplayName(int x, int y)
        {
            int sx, mx;

            // sx becomes the shorter side and mx the longer, so the result does not depend on
            // orientation.
            if (x > y)
            {
                sx = y;
                mx = x;
            }
            else
            {
                sx = x;
                mx = y;
            }

            if ((sx == 480) && (mx == 640))
                return "VGA";
            if ((sx == 480) && (mx == 800))
                return "WVGA";
            if ((sx == 240) && (mx == 320))
                return "QVGA";
            if ((sx == 240) && (mx == 400))
                return "WQVGA";
            if ((sx == 320) && (mx == 320))
                return "SQVGA";
            // Sizes not listed fall back to long x short, e.g. 600 by 1024 gives 1024x600.
            return mx.ToString() + "x" + sx.ToString();

        }

        private void Profiles_Activated(object sender, EventArgs e)
        {
            Graphics graphics = this.CreateGraphics();
            // The tab control fills the working area less 26 pixels scaled by DPI: 26 at 96 DPI,
            // 52 at 192 DPI, where 3 pixels are then added back for a net 49.
            tabControl1.Height = (Screen.PrimaryScreen.WorkingArea.Height) - (int )((26*graphics.DpiX)/96);
            if (graphics.DpiX == 192)
                tabControl1.Height += 3;
            graphics.Dispose();
 
       }
    }

}
