/*
 * A small Windows Forms test form for screen capture. It can turn its own background see-through
 * as a viewport and capture a view through it, capture the desktop or its work area through the
 * Emxx capture calls, or load an image file. The current image lives in capBM and is shown scaled
 * in panPic's background. capBM and capBMSaved together stop loads and captures from replacing an
 * image that has not been saved. Saving writes any of ImageType's formats, converting to a 96×96
 * icon for Icon, and PicInCtl rescales the preview after each change.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Emxx;

namespace ImageCapture {

	public class TestCapture : Form {

		/// <summary>
		/// True while the form's back color is its transparency key; PicInCtl and the cross hairs
		/// both depend on it.
		/// </summary>
		private bool viewportOpen = false;
		private Bitmap capBM = null;
		/// <summary>
		/// False after a capture and true after a save or load; while capBM is non-null and this is
		/// false, UnsavedBM refuses and closing offers a save.
		/// </summary>
		private bool capBMSaved = false;
		/// <summary>
		/// Control whose BackgroundImage shows the scaled preview.
		/// </summary>
		private Control curCtl = null;
		private bool mute = false;
		private bool aspect = false;
		/// <summary>
		/// Transparency key restored when the viewport closes.
		/// </summary>
		private Color oldTKey;
		private const int ICON_W = 96;
		private const int ICON_H = 96;
		private bool crossHairs;
		private string soundDir;
		private string imageDir;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem miAction;
		private System.Windows.Forms.MenuItem miOpenViewport;
		private System.Windows.Forms.MenuItem miCaptureView;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem miCaptureDesktop;
		private System.Windows.Forms.MenuItem miFile;
		private System.Windows.Forms.MenuItem miHelp;
		private System.Windows.Forms.MenuItem miSave;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem miExit;
		private System.Windows.Forms.MenuItem miAbout;
		private System.Windows.Forms.MenuItem miCloseViewport;
		private System.Windows.Forms.MenuItem miReleaseView;
		private System.Windows.Forms.MenuItem miEdit;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.SaveFileDialog sfd;
		private System.Windows.Forms.OpenFileDialog ofd;
		private System.Windows.Forms.MenuItem miLoad;
		private System.Windows.Forms.MenuItem miCrossHairs;
		private System.Windows.Forms.MenuItem miMute;
		private System.Windows.Forms.MenuItem miAspect;
		private System.Windows.Forms.Panel panPic;
		private System.Windows.Forms.MenuItem miCaptureDesktopWA;
		private System.Windows.Forms.MenuItem miCaptureTI;
		private System.ComponentModel.IContainer components = null;

		internal TestCapture() {
			InitializeComponent();
			// Ends with a separator because Play appends file names directly.
			soundDir = Path.Combine(Environment.CurrentDirectory, "Sounds") + Path.DirectorySeparatorChar;
			imageDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			curCtl = panPic;
			oldTKey = this.TransparencyKey;
			// Must run before InitSFD, which reads ImageType.fmtFilter.
			ImageType.InitFormats();
			ofd = InitOFD(null);
			sfd = InitSFD(null);
			// Each handler toggles its check mark, so these calls turn cross hairs and aspect
			// preservation on. The aspect call's PicInCtl returns at once because capBM is still
			// null.
			miCrossHairs_Click(null, null);
			miAspect_Click(null, null);
			Play("Signon.wav");
		}


		/// <summary>
		/// Returns true, after a sound and message, when an image is held but unsaved; callers then
		/// abort. Loaded images count as saved.
		/// </summary>
		bool UnsavedBM() {
			if(capBM != null && !capBMSaved) {
				Play("Error.wav");
				MessageBox.Show("Please save or release your captured view or image.");
				return true;
			}
			return false;
		}


		void Play(string s) {
			if(mute) return;
			Wav.Play(soundDir + s);
		}


		/// <summary>
		/// Each Dispose overload returns null, so a field can be disposed and cleared in one
		/// assignment.
		/// </summary>
		Image Dispose(Image img) {
			if(img == null) return null;
			img.Dispose();
			return null;
		}


		Bitmap Dispose(Bitmap bm) {
			if(bm == null) return null;
			bm.Dispose();
			return null;
		}


		Icon Dispose(Icon icon) {
			if(icon == null) return null;
			icon.Dispose();
			return null;
		}


		void DisposeImages() {
			curCtl.BackgroundImage = Dispose(curCtl.BackgroundImage);
			capBM = Dispose(capBM);
		}


		void OpenViewport() {
			if(viewportOpen) return;
			if(UnsavedBM()) return;
			// Pixels in the back color become see-through, letting the screen beneath show in the
			// client area. panPic is hidden so the preview does not cover it.
			this.TransparencyKey = this.BackColor;
			DisposeImages();
			panPic.Visible = false;
			viewportOpen = true;
			this.Refresh();
			Play("OpenViewport.wav");
		}


		void CloseViewport() {
			viewportOpen = false;
			this.TransparencyKey = oldTKey;
			panPic.Visible = true;
			this.Refresh();
			Play("CloseViewport.wav");
		}


		void CaptureView() {
			if(!viewportOpen) {
				Play("Error.wav");
				MessageBox.Show(this,
				     "You must open the viewport prior to capturing a view!");
			} else {
				// Closing first also clears viewportOpen; otherwise PicInCtl below would return
				// without showing the capture.
				CloseViewport();
				capBM = Emxx.Capture.Control(this, true, true);
				PicInCtl(curCtl, false);
				capBMSaved = false;
				Play("CaptureView.wav");
			}
		}


		void ReleaseView() {
			CloseViewport();
			DisposeImages();
			Play("ReleaseView.wav");
		}


		void CaptureDesktop(bool entire) {
			if(UnsavedBM()) return;
			CloseViewport();
			DisposeImages();
			// true is the Capture Desktop menu item, false the Capture Desktop Work Area item.
			capBM = entire ? Emxx.Capture.Desktop() : Emxx.Capture.DesktopWA(this);
			PicInCtl(curCtl, false);
			capBMSaved = false;
			Play("CaptureDesktop.wav");
		}

		/// <summary>
		///   Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		///   Required method for Designer support - do not modify
		///   the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TestCapture));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miFile = new System.Windows.Forms.MenuItem();
			this.miLoad = new System.Windows.Forms.MenuItem();
			this.miSave = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.miExit = new System.Windows.Forms.MenuItem();
			this.miEdit = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.miAspect = new System.Windows.Forms.MenuItem();
			this.miCrossHairs = new System.Windows.Forms.MenuItem();
			this.miMute = new System.Windows.Forms.MenuItem();
			this.miAction = new System.Windows.Forms.MenuItem();
			this.miOpenViewport = new System.Windows.Forms.MenuItem();
			this.miCaptureView = new System.Windows.Forms.MenuItem();
			this.miReleaseView = new System.Windows.Forms.MenuItem();
			this.miCloseViewport = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miCaptureDesktop = new System.Windows.Forms.MenuItem();
			this.miCaptureDesktopWA = new System.Windows.Forms.MenuItem();
			this.miHelp = new System.Windows.Forms.MenuItem();
			this.miAbout = new System.Windows.Forms.MenuItem();
			this.sfd = new System.Windows.Forms.SaveFileDialog();
			this.ofd = new System.Windows.Forms.OpenFileDialog();
			this.panPic = new System.Windows.Forms.Panel();
			this.miCaptureTI = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miFile,
            this.miEdit,
            this.miAction,
            this.miHelp});
			// 
			// miFile
			// 
			this.miFile.Index = 0;
			this.miFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miLoad,
            this.miSave,
            this.menuItem4,
            this.miExit});
			this.miFile.Text = "File";
			// 
			// miLoad
			// 
			this.miLoad.Index = 0;
			this.miLoad.Text = "Load Image";
			this.miLoad.Click += new System.EventHandler(this.miLoad_Click);
			// 
			// miSave
			// 
			this.miSave.Index = 1;
			this.miSave.Text = "Save Image";
			this.miSave.Click += new System.EventHandler(this.miSave_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "-";
			// 
			// miExit
			// 
			this.miExit.Index = 3;
			this.miExit.Text = "Exit";
			this.miExit.Click += new System.EventHandler(this.miExit_Click);
			// 
			// miEdit
			// 
			this.miEdit.Index = 1;
			this.miEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem3,
            this.miAspect,
            this.miCrossHairs,
            this.miMute});
			this.miEdit.Text = "Edit";
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 0;
			this.menuItem3.Text = "-";
			// 
			// miAspect
			// 
			this.miAspect.Index = 1;
			this.miAspect.Text = "Aspect Preserved";
			this.miAspect.Click += new System.EventHandler(this.miAspect_Click);
			// 
			// miCrossHairs
			// 
			this.miCrossHairs.Index = 2;
			this.miCrossHairs.Text = "Cross Hairs";
			this.miCrossHairs.Click += new System.EventHandler(this.miCrossHairs_Click);
			// 
			// miMute
			// 
			this.miMute.Index = 3;
			this.miMute.Text = "Mute";
			this.miMute.Click += new System.EventHandler(this.miMute_Click);
			// 
			// miAction
			// 
			this.miAction.Index = 2;
			this.miAction.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miOpenViewport,
            this.miCaptureView,
            this.miReleaseView,
            this.miCloseViewport,
            this.menuItem1,
            this.miCaptureDesktop,
            this.miCaptureDesktopWA,
            this.miCaptureTI});
			this.miAction.Text = "Action";
			// 
			// miOpenViewport
			// 
			this.miOpenViewport.Index = 0;
			this.miOpenViewport.Text = "Open Viewport";
			this.miOpenViewport.Click += new System.EventHandler(this.miOpenViewport_Click);
			// 
			// miCaptureView
			// 
			this.miCaptureView.Index = 1;
			this.miCaptureView.Text = "Capture View";
			this.miCaptureView.Click += new System.EventHandler(this.miCaptureView_Click);
			// 
			// miReleaseView
			// 
			this.miReleaseView.Index = 2;
			this.miReleaseView.Text = "Release View";
			this.miReleaseView.Click += new System.EventHandler(this.miReleaseView_Click);
			// 
			// miCloseViewport
			// 
			this.miCloseViewport.Index = 3;
			this.miCloseViewport.Text = "Close Viewport";
			this.miCloseViewport.Click += new System.EventHandler(this.miCloseViewport_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 4;
			this.menuItem1.Text = "-";
			// 
			// miCaptureDesktop
			// 
			this.miCaptureDesktop.Index = 5;
			this.miCaptureDesktop.Text = "Capture Desktop";
			this.miCaptureDesktop.Click += new System.EventHandler(this.miCaptureDesktop_Click);
			// 
			// miCaptureDesktopWA
			// 
			this.miCaptureDesktopWA.Index = 6;
			this.miCaptureDesktopWA.Text = "Capture Desktop Work Area";
			this.miCaptureDesktopWA.Click += new System.EventHandler(this.miCaptureDesktopWA_Click);
			// 
			// miHelp
			// 
			this.miHelp.Index = 3;
			this.miHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miAbout});
			this.miHelp.Text = "Help";
			// 
			// miAbout
			// 
			this.miAbout.Index = 0;
			this.miAbout.Text = "About";
			this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
			// 
			// panPic
			// 
			this.panPic.BackColor = System.Drawing.Color.PowderBlue;
			this.panPic.Location = new System.Drawing.Point(0, 0);
			this.panPic.Name = "panPic";
			this.panPic.Size = new System.Drawing.Size(184, 96);
			this.panPic.TabIndex = 0;
			// 
			// miCaptureTI
			// 
			this.miCaptureTI.Index = 7;
			this.miCaptureTI.Text = "Capture TestImage";
			this.miCaptureTI.Click += new System.EventHandler(this.miCaptureTI_Click);
			// 
			// TestCapture
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.PowderBlue;
			this.ClientSize = new System.Drawing.Size(224, 177);
			this.Controls.Add(this.panPic);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "TestCapture";
			this.Text = "Test Image Capture";
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.TestForm_Closing);
			this.SizeChanged += new System.EventHandler(this.TestCapture_SizeChanged);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.TestForm_Paint);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		///   The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() {
			Application.Run(new TestCapture());
		}

		private void miOpenViewport_Click(object sender, EventArgs e) {
			OpenViewport();
		}

		private void miCloseViewport_Click(object sender, EventArgs e) {
			CloseViewport();
		}

		private void miCaptureTI_Click(object sender, EventArgs e) {
			if(UnsavedBM()) return;
			// Unlike the other capture paths, this leaves the viewport state alone, so PicInCtl
			// shows nothing while the viewport is open.
			capBM = Dispose(capBM);
			capBM = Emxx.Capture.Control(this, false, false);
			PicInCtl(curCtl, false);
			capBMSaved = false;
			Play("CaptureView.wav");
		}

		private void miCaptureView_Click(object sender, EventArgs e) {
			CaptureView();
		}

		private void miReleaseView_Click(object sender, EventArgs e) {
			ReleaseView();
		}

		private void miCaptureDesktop_Click(object sender, EventArgs e) {
			CaptureDesktop(true);
		}

		private void miCaptureDesktopWA_Click(object sender, EventArgs e) {
			CaptureDesktop(false);
		}

		private void miExit_Click(object sender, EventArgs e) {
			Close();
		}

		private void TestForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// The save dialog is offered once; the close goes ahead whatever the user picks there.
			if(capBM != null && !capBMSaved) miSave_Click(null, null);
			Play("Signoff.wav");
			Thread.Sleep(1000); // Hold it...
		}


		/// <summary>
		/// Returns a dialog that is passed in unchanged; the constructor passes null, so the
		/// designer's instance is replaced by this configured one.
		/// </summary>
		SaveFileDialog InitSFD(SaveFileDialog s) {
			if(s != null) return s;
			s = new SaveFileDialog();
			s.InitialDirectory = imageDir;
			s.Title = "Save Captured Image";
			s.CheckPathExists = true;
			s.Filter = ImageType.fmtFilter;
			return s;
		}

		private void miSave_Click(object sender, EventArgs e) {
			if(capBM == null) return;
			DialogResult res = sfd.ShowDialog(this);
			if(res != DialogResult.OK) return;
			string filename = sfd.FileName;
			if(filename.Equals("")) {
				Play("Error.wav");
				MessageBox.Show("No filename specified, nothing saved");
			} else {
				// FilterIndex is one-based: picking JPEG gives 2, which maps to fmt[1]. The chosen
				// filter, not the typed extension, decides the format.
				ImageType fmt = ImageType.SetImageType(sfd.FilterIndex - 1);
				if(fmt.format == System.Drawing.Imaging.ImageFormat.Icon) {
					// The icon becomes the form's own icon, and Icon.Save here writes that form
					// property to the stream the dialog opens.
					this.Icon = BitmapToIcon(capBM, aspect);
					Stream stream = sfd.OpenFile();
					Icon.Save(stream);
					stream.Close();
				} else {
					capBM.Save(filename, fmt.format);
				}
				capBMSaved = true;
				Play("SaveView.wav");
			}
		}


		/// <summary>
		/// Without preserve, the bitmap is stretched to 96×96. With it, the shorter side is scaled
		/// to 96 and the centre is cropped: 200×100 scales to 192×96, and cloneRect.X = (192-96)/2
		/// = 48 keeps the middle 96×96.
		/// </summary>
		Icon BitmapToIcon(Bitmap obm, bool preserve) {
			Bitmap nbm;
			if(!preserve) {
				nbm = new Bitmap(obm, ICON_W, ICON_H);
			} else {
				Rectangle cloneRect = new Rectangle(0, 0, ICON_W, ICON_H);
				if(obm.Width >= obm.Height) {
					nbm = new Bitmap(obm, (ICON_W * obm.Width)/obm.Height, ICON_H);
					cloneRect.X = (nbm.Width - ICON_W)/2;
					if(cloneRect.X < 0) cloneRect.X = 0;
				} else {
					nbm = new Bitmap(obm, ICON_W, (ICON_H * obm.Height)/obm.Width);
					cloneRect.Y = (nbm.Height - ICON_H)/2;
					if(cloneRect.Y < 0) cloneRect.Y = 0;
				}
				nbm = nbm.Clone(cloneRect, nbm.PixelFormat);
			}
			// The icon wraps a handle made from the bitmap, so nbm can be disposed afterwards.
			Icon ic = Icon.FromHandle(nbm.GetHicon());
			nbm.Dispose();
			return ic;
		}


		/// <summary>
		/// As with InitSFD, a non-null argument is returned untouched.
		/// </summary>
		OpenFileDialog InitOFD(OpenFileDialog o) {
			if(o != null) return o;
			o = new OpenFileDialog();
			o.InitialDirectory = imageDir;
			o.Title = "Load Image File";
			o.CheckPathExists = true;
			o.CheckFileExists = true;
			o.Filter = "Most Images(*.BMP;*.JPG;*.GIF;*.TIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.TIF;*.PNG"
			         + "|Some Images(*.EMF;*.WMF;*.EXIF;*.MBMP)|*.EMF;*.WMF;*.EXIF;*.MBMP"
			         + "|Icon Files(*.ICO)|*.ICO"
			         + "|All files (*.*)|*.*";
			return o;
		}


		private void miLoad_Click(object sender, EventArgs e) {
			if(UnsavedBM()) return;
			CloseViewport();
			DialogResult res = ofd.ShowDialog(this);
			if(res != DialogResult.OK) return;
			string filename = ofd.FileName;
			// The save dialog starts in the loaded file's folder, and its name is prefilled. With
			// no backslash, or one at position 0, the folder is left empty.
			int indx = filename.LastIndexOf(@"\");
			sfd.InitialDirectory = indx <= 0 ? "" : filename.Substring(0, indx);
			sfd.FileName = filename;
			capBM = Dispose(capBM);
			// "pic.ICO" gives "ICO". A name without a dot or ending in a dot gives "", since indx
			// is then 0 or equals the length.
			indx = filename.LastIndexOf(".") + 1;
			string ext = ( indx > 0 && indx < filename.Length )
			             ? filename.Substring(indx)
			             : "";
			if(ext.ToLower().Equals("ico")) {
				// Icon files also become the form's icon, and the preview is taken from that icon.
				this.Icon = new Icon(filename);
				capBM = Icon.ToBitmap();
			} else {
				// Copying into a new Bitmap lets img, and with it the file, be disposed, while
				// capBM stays usable.
				using(Image img = Image.FromFile(filename)) capBM = new Bitmap(img);
			}
			PicInCtl(curCtl, false);
			// A freshly loaded image matches its file, so it does not block later actions.
			capBMSaved = true;
			Play("LoadView.wav");
		}

		private void miCrossHairs_Click(object sender, EventArgs e) {
			miCrossHairs.Checked = !miCrossHairs.Checked;
			crossHairs = miCrossHairs.Checked;
			this.Refresh();
		}

		/// <summary>
		/// Draws a 20-pixel-radius circle and cross at the client centre, only while the viewport
		/// is open. A 224×177 client area gives the centre (112, 88).
		/// </summary>
		private void TestForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			if(crossHairs && viewportOpen) {
				const int crad = 20;
				Rectangle r = this.ClientRectangle;
				Point c = new Point(r.X + r.Width/2, r.Y + r.Height/2);
				Rectangle d = new Rectangle(c.X - crad, c.Y - crad, 2 * crad, 2 * crad);
				Pen bp = new Pen(Color.Black);
				e.Graphics.DrawEllipse(bp, d);
				e.Graphics.DrawLine(bp, c.X - crad, c.Y, c.X + crad, c.Y);
				e.Graphics.DrawLine(bp, c.X, c.Y - crad, c.X, c.Y + crad);
			}
		}

		private void miMute_Click(object sender, EventArgs e) {
			miMute.Checked = !miMute.Checked;
			mute = miMute.Checked;
		}

		private void miAspect_Click(object sender, EventArgs e) {
			miAspect.Checked = !miAspect.Checked;
			aspect = miAspect.Checked;
			// Rescales the preview at once for the new setting.
			PicInCtl(curCtl, false);
		}

		private void miAbout_Click(object sender, EventArgs e) {
			MessageBox.Show(this, "Hi " + Environment.UserName
			                + "!\n\nVersion: " + this.ProductVersion
			                + "\nCopyright ©2003-2004 " + this.CompanyName
			                + "\n\nSysDir: " + Environment.SystemDirectory
			                + "\n" + AppDomain.CurrentDomain, "About " + this.ProductName,
			                MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		#region Image size and (if required) aspect
		// Resize BackgroundImage of Control to fit (if necessary) Parent.ClientSize

		void PicInCtl(Control c, bool oldImage) {
			// Sizes c to the parent's client area. With aspect on, it takes the largest size
			// keeping capBM's ratio, then replaces c's background with capBM scaled to that size.
			if(viewportOpen || capBM == null) return;
			Control p = c.Parent;
			if(p == null) return;
			Size ps = p.ClientSize;
			// A zero dimension would be an invalid bitmap size.
			if(ps.Width == 0 || ps.Height == 0) return;
			if(aspect) {
				int w = ps.Width;
				int h = ps.Height;
				// Parent 224×177 and image 400×200: pw = 400*177/200 = 354 > 224, so the width
				// stays 224 and ph = 200*224/400 = 112, giving 224×112.
				int pw = capBM.Width * h/capBM.Height;
				int ph = capBM.Height * w/capBM.Width;
				if(pw <= w) {
					ps.Width = pw;
					ps.Height = h;
				} else {
					ps.Width = w;
					ps.Height = ph;
				}
			}
			c.ClientSize = ps;
			// Only resize calls pass oldImage; an existing background of the same size is then
			// kept instead of being rescaled.
			if(oldImage && c.BackgroundImage != null &&
			   c.BackgroundImage.Width == ps.Width && c.BackgroundImage.Height == ps.Height) return;
			Dispose(c.BackgroundImage);
			c.BackgroundImage = new Bitmap(capBM, ps);
		}
		#endregion

		private void TestCapture_SizeChanged(object sender, EventArgs e) {
			// Refits the preview each time the form is resized.
			PicInCtl(curCtl, true);
		}
	}
}
