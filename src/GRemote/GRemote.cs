/*
 * Full-screen remote-control panel that draws a skin image, maps taps to colours read from a
 * matching mask image, and sends those colours to a server as short UDP frames. It also sends
 * touchpad and scroll moves, keys and accelerometer readings the same way. Incoming UDP frames
 * either reset CommTimer's count (EchoAck) or pass through tGComm, whose OnGCommRecive handles
 * login, panel switches and configuration. OnActivated starts a session (endpoint, echo timer,
 * CommTimer, listener), and OnDeactivate ends it with a Logout frame and returns to the Welcome
 * form. While Idle, Timer sends an EchoPing each second; after a resize it briefly switches to a
 * Repaint state during which the mouse and key-down handlers send nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using Sensors;
using Microsoft.WindowsCE.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace GRemote
{
	public class GRemote: System.Windows.Forms.Form
	{
		/// <summary>
		/// Counts G-sensor timer ticks; WakeUpDevice resets it after it passes 41.
		/// </summary>
		private int WakeUpTimer;
		private Microsoft.WindowsCE.Forms.InputPanel SIP; 
		private Microsoft.WindowsCE.Forms.HardwareButton hwKeys;
		/// <summary>
		/// Off-screen text box at (1200, 1200) that holds focus and receives all key events for the
		/// panel.
		/// </summary>
		private System.Windows.Forms.TextBox kh;
		private System.Windows.Forms.Timer Timer;
		/// <summary>
		/// Its count is set back to 0 by each EchoAck and AuthAck; on its timeout
		/// AuthTimer_OnTimeout picks an error message from CommState.
		/// </summary>
		public cStoper CommTimer = new cStoper();
		public tUDPSender UDP;
		public  UDPReciver UDPRec = new  UDPReciver();
		/// <summary>
		/// Rotation passed to ScreenMode.ChangeMode by Switch2Applet; KeyboardMode frames set it to
		/// 90 or 270.
		/// </summary>
		private int Orientation = 90;
		/// <summary>
		/// False after an IbmTP frame with 1: moves are then sent as clamped TouchpadDiff frames,
		/// and taps don't start ClickStoper.
		/// </summary>
		public bool NormalTouchpad=true;

		private bool closing;
		/// <summary>
		/// Idle lets input handlers send frames; Repaint is set by GRemote_Resize until the next
		/// Timer tick repaints.
		/// </summary>
		private tTimerState TimerState;
		public Welcome ParentForm;			
		public string Password;
		private FConfig CommState;
		private tGComm GComm;
		public IGSensor mySensor;
		private GVector gvector;
		private System.Windows.Forms.Timer GMouseTimer;
		private System.Windows.Forms.Timer GRaceTimer;
	
		/// <summary>
		/// Panel images and masks loaded by LoadApplets from 0.png up to at most 19.png;
		/// ActivePanel indexes it.
		/// </summary>
		private tAppletInfo[] Applets = new tAppletInfo[20];
		private int ActivePanel;
		/// <summary>
		/// -1 while no panel is loaded; otherwise the count of loaded panels.
		/// </summary>
		private int ActivePanelMax = -1;
		public tTouchPadInfo TPadInfo;
		private Bitmap bmp;
		private Graphics gOff;
		/// <summary>
		/// Kept across calls so MainForm_MouseUp resends the panel and colour of the last press
		/// with only the type byte changed.
		/// </summary>
		private byte[] MouseDownFrame = new byte[6];
		/// <summary>
		/// Byte 0 is the panel index and bytes 1 to 3 the mask colour that starts touchpad mode;
		/// ScrollEnFrame has the same layout for scroll mode.
		/// </summary>
		private byte[] TouchPadEnFrame = new byte[6];
		private byte[] ScrollEnFrame = new byte[6];
		/// <summary>
		/// Panel shown before the last resize swap; -1 until GRemote_Resize first swaps.
		/// </summary>
		private int LastApplet = -1;
		private int LastWidth = -1;
		private HookKeys hook;		

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Builds the form, loads the skin, and sets up both G-sensor timers, the UDP sender and
		/// listener, and tGComm. IP must be a numeric address, since IPAddress.Parse throws on
		/// anything else. With LoadWelcome false, ParentForm stays null, and the exit paths that
		/// check it only hide this form.
		/// </summary>
		public GRemote(string IP,int port,string passwd,bool LoadWelcome)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			LoadApplets();

			// inicjalizacja czujnikow przyspieszenia
			mySensor = GSensorFactory.CreateGSensor();

			// inicjalizacja timerow do wysylania danych z czujnika
			GMouseTimer = new System.Windows.Forms.Timer();
			GMouseTimer.Enabled = false;
			GMouseTimer.Interval = 50;
			GMouseTimer.Tick += new System.EventHandler(this.onGMouseTimer);

			GRaceTimer = new System.Windows.Forms.Timer();
			GRaceTimer.Enabled = false;
			GRaceTimer.Interval = 50;
			GRaceTimer.Tick += new System.EventHandler(this.onGRaceTimer);
			

			UDP = new tUDPSender();
			UDP.IP = IP;
			UDP.Port = port;
			
			UDP.Socket = new Socket(AddressFamily.InterNetwork,SocketType.Dgram,ProtocolType.Udp);
			UDP.EP = new IPEndPoint(IPAddress.Parse(UDP.IP),port);
			
			FormBorderStyle = FormBorderStyle.None;
			WindowState = FormWindowState.Maximized;
			ControlBox = false;
			MinimizeBox = false;
			Menu = null;

			TimerState = tTimerState.Idle;
			Timer.Enabled = true;

			Password = passwd;

			TPadInfo.ClickStoper = new cStoper();
			TPadInfo.CanMove = false;
			TPadInfo.CanScroll = false;

			UDPRec.AddressIP = IPAddress.Any;
			UDPRec.OnDataReceived += new ReceivedHandler(OnUDPRecive);
			UDPRec.StartListen();
			
			
			if(LoadWelcome == true)
			{
				ParentForm = new Welcome();
				ParentForm.gremote = this;
			}

			CommTimer.OnTimeout += new delegateOnTimerCallback(AuthTimer_OnTimeout);
						
			GComm = new tGComm(IP,port);
			GComm.OnRecive += new delegateGCommOnRecive(this.OnGCommRecive);
		}

		/// <summary>
		/// Names the screen size regardless of orientation by sorting the two sides: (640, 480)
		/// gives min 480, max 640 and so "VGA". An unlisted size such as (1024, 768) yields
		/// "1024x768", larger side first.
		/// </summary>
		private string GetDisplayName(int x, int y)
		{
			int min,max;
			
			if (x>y)
			{
				min=y;
				max=x;
			}
			else
			{
				min=x;
				max=y;
			}

			if ((min==480)&(max==640))
				return "VGA";
			else if ((min==480)&(max==800))
				return "WVGA";
			else	if ((min==240)&(max==320))
				return "QVGA";
			else if ((min==240)&(max==400))
				return "WQVGA";
			else if ((min==320)&(max==320))
				return "SQVGA";
			else
				return max.ToString()+"x"+min.ToString();
		}
		
		/// <summary>
		/// Reads the skin name from HKCU\SOFTWARE\GRemote "Skin"; "default" means default-VGA, and
		/// an empty value picks default-&lt;display name&gt; for the current screen. Pairs n.png
		/// and n-mask.png are loaded from n = 0 up, stopping at the first missing pair or at 20.
		/// </summary>
		public void LoadApplets()
		{
			string filename;
			string maskname;
			int i;
			System.Reflection.Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
			string skin;
			
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");
			skin = registryKey.GetValue("Skin","").ToString();
			
			if (skin == "default")
				skin = "default-VGA";
			
			if (skin.Length == 0)
				skin = "default-" + GetDisplayName(Screen.PrimaryScreen.Bounds.Height, Screen.PrimaryScreen.Bounds.Width);
			
			string path = System.IO.Path.GetDirectoryName(thisExe.Location) + "/skins/" + skin + "/";
			
			if (System.IO.Directory.Exists(path) == false)
			{
				ExitError("Can't open skin directory!!!","Error");	
				return;
			}
			
			
			// Frees the images of an earlier load before the array slots are overwritten.
			for (i=0;i<ActivePanelMax; i++)
			{
				if (Applets[i].Mask != null)
					Applets[i].Mask.Dispose();
				if (Applets[i].Img != null)
					Applets[i].Img.Dispose();
			}
			
			ActivePanelMax = -1;


			for (i=0;i<20; i++)
			{
				filename = path + i.ToString()+".png";
				maskname = path + i.ToString()+"-mask.png";
		        if ((System.IO.File.Exists(filename) == false) || (System.IO.File.Exists(maskname) == false))
					break;

				Applets[i] = new tAppletInfo();
				Bitmap MaskStandard;
				try 
				{
					MaskStandard = new Bitmap(maskname);
					
					// The mask is copied into a 24-bit RGB bitmap so GetPixel in
					// MainForm_MouseDown returns plain colour triples to compare with the enable
					// frames.
					Applets[i].Mask = new Bitmap(MaskStandard.Width, MaskStandard.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);			
				}
				catch
				{
					MessageBox.Show("To many applets in skin, out of memory, please restart application.","Error");
					return;
				}

				Graphics graph = Graphics.FromImage(Applets[i].Mask);
				Pen pen = new Pen(Color.White);
				//zacieranie obramowan
				graph.DrawRectangle(pen,0,0,Applets[i].Mask.Width,Applets[i].Mask.Height);
				//rysowanie przezroczy
				graph.DrawImage(MaskStandard,0,0);
				pen.Dispose();
				graph.Dispose();
				MaskStandard.Dispose();

				try
				{
					Applets[i].Img = new Bitmap(filename);
	                			
				}
				catch
				{
					MessageBox.Show("To many applets in skin, out of memory, please restart application.","Error");
					return;
				}
				// The source rectangle used by OnPaint covers the whole panel image.
				Applets[i].ImgContainer = new Rectangle(0,0,Applets[i].Img.Width,Applets[i].Img.Height);
		      }
			// If 0.png is missing, or an early return above is taken, it stays -1.
			if (i > 0)
				ActivePanelMax = i;
		}

		/// <summary>
		/// Hides the panel, stops the echo timer, shows the Welcome form and tells the server with
		/// a 1-byte Logout frame.
		/// </summary>
		private void Exit2Welcome()
		{
			byte[] ExitFrame = new byte[3];

			Invalidate();
			Hide();
			Timer.Enabled = false;
			
			ParentForm.BringToFront();
			ParentForm.Show();
		
			ExitFrame[0] = (byte)FType.Logout;
		    UDP.Socket.SendTo(ExitFrame,1,SocketFlags.None,UDP.EP);
		}


		public delegate void VoidCallback();
		
		private void DemoCallback()
		{
			ExitError("This is a DEMO version","Error");
		}

		/// <summary>
		/// Runs on the UI thread after a SwitchToPanel frame has set ActivePanel. If the new image
		/// is the form's size turned by 90 degrees, the screen is rotated first. For a 480x640 form
		/// and a 640x480 image, Height &gt; Width, so ChangeMode(Orientation) runs; a landscape
		/// form gets ChangeMode(0).
		/// </summary>
		private void Switch2Applet()
		{
			if ((ActivePanelMax != -1) && (ActivePanel >= ActivePanelMax))
				return;

			if ((Applets[ActivePanel].Img.Width == Height) && (Applets[ActivePanel].Img.Height == Width)&& (Height!=Width))
			{
				ScreenMode ms = new ScreenMode();

				if (Height>Width)
					ms.ChangeMode(Orientation);
				else
					ms.ChangeMode(0);				
			}
			
			Invalidate();
		}

		void OpenSIPKeyboard()
		{
			SIP.Enabled = true;
		}
		
		public delegate void BoolCallback(bool val);

		/// <summary>
		/// Enables or disables GMouseTimer and always turns GRaceTimer off; RunGRaceTimer does the
		/// reverse, so the two sensor streams don't run together.
		/// </summary>
		void RunGMouseTimer(bool TimerOn)
		{
			GRaceTimer.Enabled = false;
			GMouseTimer.Enabled = TimerOn;

		}

		void RunGRaceTimer(bool TimerOn)
		{
			GMouseTimer.Enabled = false;
			GRaceTimer.Enabled = TimerOn;
		}

		/// <summary>
		/// Handles a frame reassembled by tGComm; byte 0 is an FConfig command. Work that touches
		/// the form goes through Invoke so it runs on the form's thread, while plain fields such as
		/// Orientation and ActivePanel are set directly.
		/// </summary>
		void OnGCommRecive(byte[] buff, int len)

		{
			byte[] Out = new byte[50];
			byte[] HashedPass;
			int i;
			FConfig com = (FConfig) buff[0];

			switch(com)
			{
				case FConfig.KeyboardMode:
					if (buff[1]==1)
						Orientation = 90;
					else
						Orientation = 270;
					break;

				case FConfig.IbmTP:
					if (buff[1]==1)
						NormalTouchpad = false;
					else
						NormalTouchpad = true;
					break;

				// The challenge frame must be 33 bytes, the command plus 32; the reply is AuthRes
				// followed by the 32-byte hash from AuthUtils, also 33 bytes.
				case FConfig.AuthReq:
					if (len!=33)
						break;
				
					AuthUtils auth = new AuthUtils();
					HashedPass = auth.GenerateHashedPass(buff,Password);
					
					Out[0] = (byte)FConfig.AuthRes;

					for(i=0;i<32;i++)
					{
						Out[i+1] = HashedPass[i];
					}

					GComm.Export(Out,33);
					break;
			
				case FConfig.AuthRej:
					// Only the first rejection sets CommTimer's count to 2; repeated rejections
					// don't touch it.
					if (CommState!=FConfig.AuthRej)
					{
						CommState = FConfig.AuthRej;
						CommTimer.CoutFromStart = 2;
					}
					break;
				
				case FConfig.AuthAck:
					// Login succeeded: CommState now makes a later timeout report a lost
					// connection, and a 5-byte PVersion frame is sent.
					CommState = FConfig.ConnectionEstablished;
					CommTimer.CoutFromStart = 0;

					Out[0] = (byte)FConfig.PVersion;
					Out[1] = 1;
					Out[2] = 0;
					Out[3] = 1;

					Out[4] = 49;

					GComm.Export(Out,5);
					break;
				
				case FConfig.Exit2Welcome:
					Invoke(new VoidCallback(this.Exit2Welcome));
					break;
				
				case FConfig.SwitchToPanel:
					// Indexes past the loaded panels are ignored; with ActivePanelMax at -1, every
					// index is ignored.
					if (buff[1] >= ActivePanelMax)
						break;

					ActivePanel = buff[1];
					Invoke(new VoidCallback(this.Switch2Applet));
					break;
				
				case FConfig.OpenSipKeyboard:
					Invoke(new VoidCallback(this.OpenSIPKeyboard));
					break;
				
				case FConfig.TouchPadEn:

					// Copies the 5 bytes after the command byte: panel index, then R, G, B of the
					// mask colour, and one more byte.
					if (len != 5)
						break;

					for(i=0;i<5;i++)
					{
						TouchPadEnFrame[i] = buff[i+1];
					}

					break;
				
				case FConfig.ScrollEn:

					if (len != 5)
						break;

					for(i=0;i<5;i++)
					{
						ScrollEnFrame[i] = buff[i+1];
					}

					break;
				
				case FConfig.GMouseEn:

					// Byte 1 equal to 1 starts G-mouse sending; any other value stops it, and
					// GRace too.
					if (buff[1] == 1)
						Invoke(new BoolCallback(this.RunGMouseTimer),new object[]{true});
					else
						Invoke(new BoolCallback(this.RunGMouseTimer),new object[]{false});

					break;

				case FConfig.GRaceEn:

					if (buff[1] == 1)
						Invoke(new BoolCallback(this.RunGRaceTimer),new object[]{true});
					else
						Invoke(new BoolCallback(this.RunGRaceTimer),new object[]{false});					

					break;
				

				case FConfig.DemoFrame:
					Invoke(new VoidCallback(this.DemoCallback));
					break;
				
				
			}
		}

		/// <summary>
		/// Received frames starting with 0x66 go to GComm, which passes assembled FConfig frames to
		/// OnGCommRecive. Every frame is also checked for EchoAck, which resets CommTimer's count.
		/// </summary>
		private void OnUDPRecive(Object sender, ReceivedEventArgs e)
		{
			if(e.Data[0] == 0x66) // ip tak by bylo znacznie szybciej, bo wiekszosc jest o 0x66, ale niestety UDP nie gwarantuje odbioru po kolei, wiec to byloby bez sensu.
				if (GComm != null)
					GComm.Import(e.Data,e.Len);

			switch(e.Data[0])
			{
				case (byte)FType.EchoAck:
					CommTimer.CoutFromStart = 0;
					break;
			}
		}

		/// <summary>
		/// Ignores the selected controller and only repaints.
		/// </summary>
		public void ChangeControler(tSelectedControler controler)
		{
			Invalidate();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.Timer = new System.Windows.Forms.Timer();
			this.SIP = new Microsoft.WindowsCE.Forms.InputPanel(components);
			this.hwKeys = new Microsoft.WindowsCE.Forms.HardwareButton();
			this.kh = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// Timer
			// 
			this.Timer.Enabled = true;
			this.Timer.Interval = 1000;
			this.Timer.Tick += new System.EventHandler(this.Timer_Tick);
			// 
			// hwKeys
			// 
			this.hwKeys.HardwareKey = Microsoft.WindowsCE.Forms.HardwareKeys.None;
			// 
			// kh
			// 
			this.kh.Location = new System.Drawing.Point(1200, 1200);
			this.kh.Name = "kh";
			this.kh.Size = new System.Drawing.Size(10, 21);
			this.kh.TabIndex = 0;
			this.kh.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GRemote_KeyDown);
			this.kh.KeyUp += new System.Windows.Forms.KeyEventHandler(this.GRemote_KeyUp);
			this.kh.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.GRemote_KeyPress);
			this.kh.LostFocus += new System.EventHandler(this.kh_LostFocus);
			// 
			// GRemote
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 320);
			this.Controls.Add(this.kh);
			this.Location = new System.Drawing.Point(0, 0);
			this.MinimizeBox = false;
			this.Name = "GRemote";
			this.Text = "GRemote Pro";
			this.TopMost = true;
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseUp);
			this.Closed += new System.EventHandler(this.MainForm_Closed);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Resize += new System.EventHandler(this.GRemote_Resize);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
			this.ResumeLayout(false);

		}
		#endregion

		
		/// <summary>
		/// Left empty so the form is not cleared before OnPaint draws the whole panel over it.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		/// <summary>
		/// Ends the session. Unless the form is closing, the taskbar comes back, the panel hides
		/// and Welcome shows. In all cases the echo and sensor timers stop, a Logout frame is sent,
		/// listening stops, and the next activation starts on panel 0.
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
		{
			byte[] StopFrame = new byte[5];

			if (closing==false)
			{
				IntPtr winHandle = Util.GetForegroundWindow();
			
				Util.SHFullScreen(winHandle, Util.SHFS.HIDESIPBUTTON | Util.SHFS.HIDESTARTICON);
				Util.UnhideTaskbar();
				Hide();
				if (ParentForm != null)
					ParentForm.Show();
			}
			
			Timer.Enabled = false;
			
			if (UDP.EP != null)
			{
				StopFrame[0] = (byte)FType.Logout;
		        UDP.Socket.SendTo(StopFrame,1,SocketFlags.None,UDP.EP);
			}
			
			if (GMouseTimer != null)
				GMouseTimer.Enabled = false;	

			if (GRaceTimer != null)
				GRaceTimer.Enabled = false;	

			

			if (UDPRec != null)
				UDPRec.StopListen();

			ActivePanel = 0;

			if (hook != null)
			       hook.Stop();
			
			
			base.OnDeactivate(e);
		}

		/// <summary>
		/// Starts a session: takes the full screen, rebuilds the server endpoint for UDP and GComm,
		/// and restarts the echo timer. It starts CommTimer with CommState AuthReq, so a timeout
		/// before AuthAck reports a connection timeout. It also restarts the listener if
		/// OnDeactivate stopped it.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			Menu = null;
			Util.SetForegroundWindow(this.Handle);
			Util.SHFullScreen(this.Handle, Util.SHFS.HIDESIPBUTTON | Util.SHFS.HIDESTARTICON);
			Util.HideTaskbar();
			
			if (UDP.IP != null)
				UDP.EP = new IPEndPoint(IPAddress.Parse(UDP.IP),UDP.Port);
			
			if (GComm != null)
				GComm.SetEP(UDP.IP,UDP.Port);

			Timer.Enabled = true;
			
			CommTimer.Start(50,250);
			CommState = FConfig.AuthReq;
			
			if (UDPRec.Listening == false && UDPRec.AddressIP != null)
				UDPRec.StartListen();
			
			if (hook != null)
			       hook.Start();

			base.OnActivated(e);
		}

		/// <summary>
		/// With no loaded panel, the form falls back to the Welcome form instead of drawing.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (ActivePanelMax == -1)
			{
				Exit2Welcome();
				return;
			}

			System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
			// Pixels of pure magenta (255, 0, 255) in the panel image are skipped as transparent
			// when drawn into the buffer.
			imageAttributes.SetColorKey(Color.FromArgb(255,0,255),Color.FromArgb(255,0,255));
			
			// The off-screen buffer is rebuilt for each paint, since its Graphics is released
			// after it, so it always has the panel's size, also after rotation.
			if ((bmp == null) || (gOff == null) || (bmp.Width != Applets[ActivePanel].Img.Width))
			{
				if (bmp != null)
					bmp.Dispose();
				bmp = new Bitmap(Applets[ActivePanel].Img.Width,Applets[ActivePanel].Img.Height);
				gOff = Graphics.FromImage(bmp);
			}

			gOff.DrawImage(Applets[ActivePanel].Img, Applets[ActivePanel].ImgContainer,0,0,Applets[ActivePanel].Img.Width,Applets[ActivePanel].Img.Height,GraphicsUnit.Pixel, imageAttributes);
			// The buffer reaches the screen in one draw; only ImgContainer's area of the form is
			// painted.
			e.Graphics.DrawImage(bmp,0,0,Applets[ActivePanel].ImgContainer,GraphicsUnit.Pixel);

			gOff.Dispose();
			gOff = null;
					
		}


		/// <summary>
		/// A tap reads the mask pixel under it; a point outside the mask throws and ends the
		/// session with an error. While Idle, a G-sensor reading is sent first, and white then
		/// means no control. A colour matching TouchPadEnFrame or ScrollEnFrame on their panel
		/// starts touchpad or scroll mode, and any non-white colour is sent as a MouseDown frame
		/// while Timer runs.
		/// </summary>
		private void MainForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Color color = Color.White;
			try 
			{ 
				color = Applets[ActivePanel].Mask.GetPixel(e.X,e.Y);
			} 
			catch 
			{ 
				ExitError("Mask image is smaller than skin image","Error"); 
				return; 
			}

			if (TimerState != tTimerState.Idle)
				return;

			// wysylanie odczytu z czujka naciskania przycisk
			SendGVector(FType.GMouseBase);

            if (color.ToArgb() == Color.White.ToArgb())
				return;

			if ((color.R == TouchPadEnFrame[1]) && (color.G == TouchPadEnFrame[2]) && (color.B == TouchPadEnFrame[3]) && (ActivePanel == TouchPadEnFrame[0]))
			{
				byte[] DownFrame = new byte[5];
				// In normal mode ClickStoper times the press; its count goes out with moves and
				// with the release.
				if (NormalTouchpad)
					TPadInfo.ClickStoper.Start(10,20);				

				TPadInfo.CanMove = true;
				TPadInfo.MoveXPos = e.X;
				TPadInfo.MoveYPos = e.Y;
				DownFrame[0] = (byte)FType.TouchPadDown;

				UDP.Socket.SendTo(DownFrame,1,SocketFlags.None,UDP.EP);
			}

			if ((color.R == ScrollEnFrame[1]) && (color.G == ScrollEnFrame[2]) && (color.B == ScrollEnFrame[3]) && (ActivePanel == ScrollEnFrame[0]))
			{
				TPadInfo.CanScroll = true;
				TPadInfo.MoveYPos = e.Y;
			}

			if (Timer.Enabled)
			{
				MouseDownFrame[0]  = (byte)FType.MouseDown;
				MouseDownFrame[1]  = (byte)ActivePanel;
				MouseDownFrame[2]  = color.R;
				MouseDownFrame[3]  = color.G;
				MouseDownFrame[4]  = color.B;

				UDP.Socket.SendTo(MouseDownFrame,5,SocketFlags.None,UDP.EP);
			}
		}

		/// <summary>
		/// Ends touchpad and scroll modes. A touchpad release sends ClickStoper's count as one
		/// byte, then MouseUp reuses the MouseDown frame.
		/// </summary>
		private void MainForm_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			byte[] UpFrame = new byte[20];

			if (TimerState != tTimerState.Idle)
				return;

			if (TPadInfo.CanMove)
			{
				UpFrame[0] = (byte)FType.TouchPadUp;
				UpFrame[1] = (byte)TPadInfo.ClickStoper.CoutFromStart;
				UDP.Socket.SendTo(UpFrame,2,SocketFlags.None,UDP.EP);
			}
					
			TPadInfo.ClickStoper.Stop();
			TPadInfo.CanScroll = false;
			TPadInfo.CanMove = false;
			
			if (Timer.Enabled)
			{
				MouseDownFrame[0]  = (byte)FType.MouseUp;
				UDP.Socket.SendTo(MouseDownFrame,5,SocketFlags.None,UDP.EP);
			}
		}

		/// <summary>
		/// Scroll and touchpad drags turn finger movement into signed deltas stored as value + 128
		/// in one byte.
		/// </summary>
		private void MainForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			byte[] MoveFrame = new byte[5];

			if (TimerState != tTimerState.Idle)
				return;

			if (TPadInfo.CanScroll)
			{
				// Scroll fires only after 50 pixels of travel, at one tick per 25 pixels with
				// integer division. From Y 300 to 230, ticks is 70 / 25 = 2, sent as 130; from 300
				// to 370 it is -2, sent as 126.
				if (Math.Abs(e.Y - TPadInfo.MoveYPos) < 50)
					return;

				int ticks = TPadInfo.MoveYPos - e.Y;
				TPadInfo.MoveYPos = e.Y;
				ticks/=25;

				// -128 = up, 127 = down
				MoveFrame[0] = (byte)FType.ScrollWheel;
				MoveFrame[1] = Convert.ToByte(ticks+128);
				UDP.Socket.SendTo(MoveFrame,2,SocketFlags.None,UDP.EP);
			}

			if (TPadInfo.CanMove)
			{		
				int MoveX;
				int MoveY;
				if (NormalTouchpad)
				{
					MoveX = e.X - TPadInfo.MoveXPos;
					MoveY = e.Y - TPadInfo.MoveYPos;

					// Deltas are scaled to a 240-pixel width: on a 480-wide form a 10-pixel drag
					// gives 5, sent as 133. A 1-pixel drag gives 0 and returns before the stored
					// position moves, so small moves add up until they reach one scaled unit.
					MoveX = MoveX *240 / Width;
					MoveY = MoveY *240 / Width;
					if ((MoveX == 0) && (MoveY == 0))
						return;
				
					TPadInfo.MoveXPos = e.X;
					TPadInfo.MoveYPos = e.Y;

					// -128 = lewo, 127 = prawo
					MoveFrame[0] = (byte)FType.TouchPadMove;
					// Convert.ToByte throws for a delta outside -128..127 and the frame is
					// dropped; the stored position has already moved on.
					try
					{
						MoveFrame[1] = Convert.ToByte(MoveX+128);
						MoveFrame[2] = Convert.ToByte(MoveY+128);
						MoveFrame[3] = (byte)TPadInfo.ClickStoper.CoutFromStart;
					}
					catch
					{
						return;
					}
				}
				else
				{
					MoveX = e.X - TPadInfo.MoveXPos;
					MoveY = e.Y - TPadInfo.MoveYPos;

					MoveX = MoveX *240 / Width;
					MoveY = MoveY *240 / Width;
					if ((MoveX == 0) && (MoveY == 0))
						return;

					// Clamping to ±120 keeps both bytes within 8..248.
					if (MoveX > 120)
						MoveX = 120;
					if (MoveX < -120)
						MoveX = -120;

					if (MoveY > 120)
						MoveY = 120;
					if (MoveY < -120)
						MoveY = -120;

					// -128 = lewo, 127 = prawo
					MoveFrame[0] = (byte)FType.TouchpadDiff;
					try
					{
						MoveFrame[1] = Convert.ToByte(MoveX+128);
						MoveFrame[2] = Convert.ToByte(MoveY+128);
						MoveFrame[3] = (byte)TPadInfo.ClickStoper.CoutFromStart;
					}
					catch
					{
						return;
					}
				}

				UDP.Socket.SendTo(MoveFrame,4,SocketFlags.None,UDP.EP);
			}
		}

		/// <summary>
		/// Tells OnDeactivate that the form is closing, so it skips hiding and showing Welcome.
		/// </summary>
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			closing = true;
		}

		/// <summary>
		/// Restores the taskbar, SIP button and Start icon, and stops listening.
		/// </summary>
		private void MainForm_Closed(object sender, System.EventArgs e)
		{
			IntPtr winHandle = Util.GetForegroundWindow();
			
			Util.SHFullScreen(winHandle, Util.SHFS.SHOWTASKBAR | Util.SHFS.SHOWSIPBUTTON | Util.SHFS.SHOWSTARTICON);
			Util.UnhideTaskbar();

			UDPRec.StopListen();
		}

		/// <summary>
		/// Idle ticks send a 1-byte EchoPing each second. A Repaint tick, set up by GRemote_Resize
		/// at 100 ms, invalidates and returns to 1000 ms Idle. A hidden form turns the timer off,
		/// though the current tick still runs.
		/// </summary>
		private void Timer_Tick(object sender, System.EventArgs e)
		{
			if (!Visible)
			{
				Timer.Enabled = false;
			}


			byte[] StateFrame = new byte[5];

			switch(TimerState)
			{
				case tTimerState.Idle:

					StateFrame[0] = (byte)FType.EchoPing;
		            UDP.Socket.SendTo(StateFrame,1,SocketFlags.None,UDP.EP);

					break;

				case tTimerState.Repaint:
					Timer.Enabled = false;
					Invalidate();

					TimerState = tTimerState.Idle;
					Timer.Interval = 1000;
					Timer.Enabled = true;
					break;
			}
		}

		/// <summary>
		/// When the form's new width differs from the current panel image, picks a panel that fits.
		/// The first time, it searches for an image of exactly the form's size, keeping the current
		/// one if none matches; later resizes swap ActivePanel with LastApplet, toggling between
		/// the two. The Repaint state holds off input until the next Timer tick.
		/// </summary>
		private void GRemote_Resize(object sender, System.EventArgs e)
		{
			if (TimerState == tTimerState.Repaint)
				return;

			if (ActivePanelMax == -1)
				return;
			
			if (Applets[ActivePanel].Img.Width == Width)
				return;

			Timer.Enabled = false;

			if (LastApplet == -1)
			{	
				LastApplet = ActivePanel;
				LastWidth = Applets[ActivePanel].Img.Width;

				for(int i=0; i<ActivePanelMax; i++)
				{
					if ((Applets[i].Img.Width == Width )&& (Applets[i].Img.Height == Height))
					{
						ActivePanel = i;
						break;
					}
				}
			}
			else
			{
				int temp = ActivePanel;
				ActivePanel = LastApplet;
				LastApplet = temp;
				LastWidth = Applets[LastApplet].Img.Width;
			}


			Timer.Interval = 100; 
			TimerState = tTimerState.Repaint;
			Timer.Enabled = true;
		}

		/// <summary>
		/// Sends type, the low byte of the key code, Ctrl, Alt and Shift as 0 or 1, and the panel
		/// index: 6 bytes in all.
		/// </summary>
		private void GRemote_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (TimerState != tTimerState.Idle)
				return;

			byte[] KeyFrame = new byte[7]; 

			KeyFrame[0] = (byte)FType.KeyDown;
			KeyFrame[1] = (byte)e.KeyCode;
			KeyFrame[2] = Convert.ToByte(e.Control ? 1:0);
			KeyFrame[3] = Convert.ToByte(e.Alt ? 1:0);
			KeyFrame[4] = Convert.ToByte(e.Shift ? 1:0);
			KeyFrame[5] = (byte)ActivePanel;

			UDP.Socket.SendTo(KeyFrame,6,SocketFlags.None,UDP.EP);
		}

		private void GRemote_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			byte[] KeyFrame = new byte[7]; 

			KeyFrame[0] = (byte)FType.KeyUp;
			KeyFrame[1] = (byte)e.KeyCode;
			KeyFrame[2] = Convert.ToByte(e.Control ? 1:0);
			KeyFrame[3] = Convert.ToByte(e.Alt ? 1:0);
			KeyFrame[4] = Convert.ToByte(e.Shift ? 1:0);
			KeyFrame[5] = (byte)ActivePanel;

			UDP.Socket.SendTo(KeyFrame,6,SocketFlags.None,UDP.EP);

			// Clears the hidden box so typed text doesn't build up in it.
			kh.Text = "";
		}

		private void GRemote_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			byte[] KeyFrame = new byte[7]; 
			
			KeyFrame[0] = (byte)FType.KeyPress;
			// The character is cut to its low byte.
			KeyFrame[1] = (byte)e.KeyChar;
			KeyFrame[2] = (byte)ActivePanel;

			UDP.Socket.SendTo(KeyFrame,3,SocketFlags.None,UDP.EP);
		}

		/// <summary>
		/// Picks the error shown on CommTimer timeout from how far the login got.
		/// </summary>
		private void AuthTimer_OnTimeout()
		{
			switch(CommState)
			{
				case FConfig.AuthReq:
					ExitError("Connection timeout!!!","Error");
					break;

				case FConfig.ConnectionEstablished:
					ExitError("Lost connection to server!!!","Error");
					break;

				case FConfig.AuthRej:
					ExitError("Authorization fail!!!","Error");
					break;
			}
		}

		/// <summary>
		/// Stops CommTimer first so its timeout doesn't raise another error while the box is shown.
		/// </summary>
		private void ExitError(string text,string label)
		{
			CommTimer.Stop();
			// The box takes the screen, which deactivates the panel, as on the phone. Mono drops
			// the deactivation of a form that a message box has disabled, so the panel is told
			// (WM_ACTIVATE, inactive) before the box.
			Message deactivate = Message.Create(Handle, 0x0006, IntPtr.Zero, IntPtr.Zero);
			WndProc(ref deactivate);
  			MessageBox.Show(text,label);
			Invalidate();
			Hide();
			if (ParentForm != null)
			{
				ParentForm.BringToFront();
				ParentForm.Show();
			}

		}
	
		/// <summary>
		/// Sends one accelerometer reading as 4 bytes: frame type, then X, Y and Z each times 10
		/// plus 128, so X = 1.5 gives 143. Nothing is sent without a sensor, on a read that throws,
		/// or when any component is NaN.
		/// </summary>
		private void SendGVector(FType frametype)
		{
			if (mySensor==null)
				return;
			
			try
			{
				gvector = mySensor.GetGVector();
			}
			catch
			{
				return;			
			}

			if ((double.IsNaN(gvector.X)) || (double.IsNaN(gvector.Y)) || (double.IsNaN(gvector.Z)))
				return;

			byte[] Out = new byte[10];

			Out[0] = (byte)frametype;
			Out[1] = (byte) (gvector.X * 10 + 128);
			Out[2] = (byte) (gvector.Y * 10 + 128);
			Out[3] = (byte) (gvector.Z * 10 + 128);

			UDP.Socket.SendTo(Out,4,SocketFlags.None,UDP.EP);
		}


		/// <summary>
		/// Each 50 ms tick keeps the device awake and sends a MouseMove reading; the interval is
		/// put back to 50 if it was changed.
		/// </summary>
		private void onGMouseTimer(object sender, System.EventArgs e)
		{
			
			WakeUpDevice();

			if(GMouseTimer.Interval != 50)
			{	
				GMouseTimer.Enabled = false;
				GMouseTimer.Interval = 50;
				GMouseTimer.Enabled = true;
			}
			SendGVector(FType.MouseMove);
		}

		/// <summary>
		/// Same as onGMouseTimer, but sends GRaceXYZ frames.
		/// </summary>
		private void onGRaceTimer(object sender, System.EventArgs e)
		{
			WakeUpDevice();		
			
			if(GRaceTimer.Interval != 50)
			{	
				GRaceTimer.Enabled = false;
				GRaceTimer.Interval = 50;
				GRaceTimer.Enabled = true;
			}
			SendGVector(FType.GRaceXYZ);
		}

		/// <summary>
		/// Called on every sensor tick; every 42nd call, about every 2.1 s at 50 ms, calls
		/// SetSystemPowerState.
		/// </summary>
		private void WakeUpDevice()
		{
			WakeUpTimer++;
            if (WakeUpTimer > 41)
			{
				Util.SetSystemPowerState(null, 65536, 0);
				WakeUpTimer = 0;
			}
		}

		/// <summary>
		/// Keeps the off-screen box focused while the form is visible, so key events keep reaching
		/// the handlers.
		/// </summary>
		private void kh_LostFocus(object sender, System.EventArgs e)
		{
			if (Visible)
				kh.Focus(); // dla GotFocus ktorego nie ma      
		}
	}
}
