/*
 * Tests for the TestCapture form that drive it the way a user would, reaching its private menu
 * items, dialogs, capBM and panPic by reflection and clicking menu items directly. Modal dialogs
 * and message boxes are answered by WinForms timers, which keep ticking on this thread inside the
 * dialog's own message loop. A dialog's answer must be queued through Choose or Message before the
 * click that opens it. Sounds are checked by the last-access times of the WAV files in Sounds.
 * Parallel runs are turned off because every test shares the screen, the current directory and
 * Application.OpenForms.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Timer = System.Windows.Forms.Timer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ImageCapture.Tests {

	public class TestCaptureTests {

		/// <summary>
		/// Access times are reset to this fixed past instant, so any later access time means the
		/// file was read.
		/// </summary>
		static readonly DateTime Old = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public TestCaptureTests() {
			// AssertPlays looks up Sounds relative to the current directory, so it is pointed at
			// the test binaries before each test.
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory; // holds Sounds
		}

		// A path in a folder of its own: Mono's file dialog, opened on a folder of images, can
		// deadlock between its thumbnail thread and the next ShowDialog
		static string NewFile(string name) {
			// A fresh GUID folder per call means no two files from these tests ever share a
			// folder.
			string dir = Path.Combine(Path.GetTempPath(), "ImageCaptureTests", Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, name);
		}

		static T Get<T>(object o, string name) {
			// GetField with NonPublic does not return private fields declared on a base class, so
			// each type up the chain is asked in turn; a name found nowhere gives default(T), null
			// for the reference types used here.
			for(Type t = o.GetType(); t != null; t = t.BaseType) {
				FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
				if(fi != null) return (T)fi.GetValue(o);
			}
			return default(T);
		}

		static T Call<T>(object o, string name, params object[] args) {
			// Only the runtime type's non-public instance methods are searched, with args passed
			// as the method's parameters.
			return (T)o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
		}

		static void Click(TestCapture f, string item) {
			Get<MenuItem>(f, item).PerformClick();
		}

		static TestCapture Show(TestCapture f) {
			// Refresh and DoEvents get the window painted before any test reads its pixels from
			// the screen.
			f.Show();
			f.Refresh();
			Application.DoEvents();
			return f;
		}

		// Answers the next dialog or message box that this thread opens, once it is shown
		static Timer Answer(Action<Form> answer) {
			Timer t = new Timer();
			Form seen = null;
			t.Interval = 100;
			t.Tick += delegate {
				foreach(Form d in Application.OpenForms) {
					// The form under test, hidden forms and forms owned by other threads are never
					// answered.
					if(d is TestCapture || !d.Visible || d.InvokeRequired) continue;
					// A form is answered only on the second tick in a row that finds it first, so
					// it has had at least one 100 ms interval to finish showing.
					if(d != seen) {
						seen = d;
						return;
					}
					t.Stop();
					answer(d);
					return;
				}
			};
			t.Start();
			return t;
		}

		// The text of the message box (or the title of the dialog) that act opens, null for none
		static string Message(Action act) {
			string text = null;
			Timer t = Answer(d => {
				// Message-box forms keep their text in the private field msgbox_text; any other
				// form has no such field, Get returns null and its title is used.
				text = Get<string>(d, "msgbox_text") ?? d.Text;
				d.Close();
			});
			act();
			// Disposing the timer also stops it, so when act opens nothing, no later dialog gets
			// answered by it and the result stays null.
			t.Dispose();
			return text;
		}

		// Answers the form's file dialog with file, of the type at index (FilterIndex)
		static void Choose(TestCapture f, string dialog, string file, int index) {
			// The timer from Answer keeps running until a dialog appears, so this must be called
			// before the click that opens the dialog.
			FileDialog fd = Get<FileDialog>(f, dialog);
			fd.FilterIndex = index;
			Answer(d => {
				// The file name is typed into the dialog's own combo box and its open/save button
				// pressed, as a user would.
				Get<ComboBox>(fd, "fileNameComboBox").Text = file;
				Get<Button>(fd, "openSaveButton").PerformClick();
			});
		}

		static void Load(TestCapture f, Bitmap bm, ImageFormat format, string ext) {
			string file = NewFile("load." + ext);
			bm.Save(file, format);
			Choose(f, "ofd", file, 4);
			Click(f, "miLoad");
		}

		// Does act play the sounds expected: the WAV files of Sounds that it reads?
		static void AssertPlays(string expected, Action act) {
			string[] wavs = Directory.GetFiles("Sounds", "*.wav");
			foreach(string w in wavs) File.SetLastAccessTimeUtc(w, Old);
			act();
			// Names come out sorted, not in playing order: Click on miCaptureView plays
			// CaptureView and CloseViewport and yields "CaptureView CloseViewport"; no sound
			// yields "". Wav.Play reads the whole file, which bumps its access time.
			Assert.Equal(expected, String.Join(" ", wavs.Where(w => File.GetLastAccessTimeUtc(w) > Old)
			                                      .Select(Path.GetFileNameWithoutExtension).OrderBy(s => s)));
		}

		// Three bands, blue, red and green, along the longer side
		static Bitmap Bands(int w, int h) {
			Bitmap bm = new Bitmap(w, h);
			Color[] c = { Color.Blue, Color.Red, Color.Lime };
			using(Graphics g = Graphics.FromImage(bm)) {
				for(int i = 0; i < 3; i++) {
					// Integer division can leave an edge unpainted: for w = 100 the bands start at
					// x 0, 33 and 66, each 33 wide, so column 99 is never filled.
					g.FillRectangle(new SolidBrush(c[i]), w >= h ? new Rectangle(i * w / 3, 0, w / 3, h)
					                                             : new Rectangle(0, i * h / 3, w, h / 3));
				}
			}
			return bm;
		}

		static int Pixel(Image img, int x, int y) {
			// Colors are compared as ARGB integers because Color equality also compares names, so
			// Color.Red and the same pixel read back would differ.
			return ((Bitmap)img).GetPixel(x, y).ToArgb();
		}

		static Bitmap CapBM(TestCapture f) {
			return Get<Bitmap>(f, "capBM");
		}

		static Image Picture(TestCapture f) {
			return Get<Panel>(f, "panPic").BackgroundImage;
		}

		[Fact]
		public void Start_OpensWithTheBlankIcon() {
			TestCapture f = Show(new TestCapture());
			Assert.Equal(new Size(32, 32), f.Icon.Size);
			Assert.Equal(Color.White.ToArgb(), f.Icon.ToBitmap().GetPixel(16, 16).ToArgb());
			f.Dispose();
		}

		[Fact]
		public void EachActionPlaysItsOwnSound_NoneWhenMuted() {
			TestCapture f = null;
			string png = NewFile("sounds.png");
			// f is assigned inside the lambda so the sign-on sound is heard while the form is
			// first shown.
			AssertPlays("Signon", () => f = Show(new TestCapture()));
			AssertPlays("OpenViewport", () => Click(f, "miOpenViewport"));
			AssertPlays("CaptureView CloseViewport", () => Click(f, "miCaptureView"));
			// The view captured above is still unsaved, so Load is refused with a message and only
			// the error sound plays.
			AssertPlays("Error", () => Message(() => Click(f, "miLoad")));
			AssertPlays("SaveView", () => { Choose(f, "sfd", png, 5); Click(f, "miSave"); });
			AssertPlays("CloseViewport LoadView", () => { Choose(f, "ofd", png, 1); Click(f, "miLoad"); });
			AssertPlays("CaptureDesktop CloseViewport", () => Click(f, "miCaptureDesktop"));
			AssertPlays("CloseViewport ReleaseView", () => Click(f, "miReleaseView"));
			// Muted, none of the three actions may reach a WAV file; unmuting again lets Close be
			// heard.
			Click(f, "miMute");
			AssertPlays("", () => {
				Click(f, "miOpenViewport");
				Click(f, "miCaptureView");
				Click(f, "miReleaseView");
			});
			Click(f, "miMute");
			AssertPlays("Signoff", () => f.Close());
		}

		[Fact]
		public void Load_ShowsThePictureFittedAndAnIconAlsoAsTheWindowsIcon() {
			TestCapture f = Show(new TestCapture());
			// A 300x100 picture in a 300x300 client keeps its aspect at 300x100, and its centre
			// falls in the red middle band.
			f.ClientSize = new Size(300, 300);
			Load(f, Bands(300, 100), ImageFormat.Bmp, "bmp");
			Assert.Equal(new Size(300, 100), Picture(f).Size);
			Assert.Equal(Color.Red.ToArgb(), Pixel(Picture(f), 150, 50));
			Icon ic = Icon.FromHandle(Bands(48, 48).GetHicon());
			string file = NewFile("load.ico");
			using(Stream s = File.Create(file)) ic.Save(s);
			Choose(f, "ofd", file, 3);
			Click(f, "miLoad");
			// Loading an icon replaces the window's icon with it, and the picture then fills the
			// whole 300x300 client.
			Assert.Equal(new Size(48, 48), f.Icon.Size);
			Assert.Equal(new Size(300, 300), Picture(f).Size);
			File.WriteAllText(file = NewFile("bad.png"), "not an image");
			Choose(f, "ofd", file, 4);
			// A file that is not an image makes the click itself throw.
			Assert.ThrowsAny<Exception>(() => Click(f, "miLoad"));
			f.ClientSize = new Size(200, 200); // refits no disposed picture
			f.Dispose();
		}

		[Fact]
		public void Save_WritesTheChosenFormatIconIncluded_NothingWithoutAPicture() {
			TestCapture f = Show(new TestCapture());
			// Without a picture Save opens neither a dialog nor a message box.
			Assert.Null(Message(() => Click(f, "miSave")));
			Click(f, "miCaptureTI");
			string png = NewFile("save.png"), ico = NewFile("save.ico");
			Choose(f, "sfd", png, 5);
			Click(f, "miSave");
			using(Image img = Image.FromFile(png)) Assert.Equal(ImageFormat.Png, img.RawFormat);
			Choose(f, "sfd", ico, 6);
			Click(f, "miSave");
			Assert.Equal(new Size(96, 96), new Icon(ico).Size);
			Assert.Equal(new Size(96, 96), f.Icon.Size);
			f.Dispose();
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void Exit_OffersToSaveAnUnsavedCaptureThenEnds(bool saved) {
			string asked = null;
			// Exit ends Application.Run, so the form gets a message loop on a thread of its own
			// and the timer first ticks once that loop is running.
			Thread ui = new Thread(() => {
				TestCapture f = new TestCapture();
				Timer go = new Timer();
				go.Tick += delegate {
					go.Stop();
					Click(f, "miCaptureTI");
					if(saved) {
						Choose(f, "sfd", NewFile("exit.png"), 5);
						Click(f, "miSave");
					}
					// Records the title of whatever dialog Exit opens; it stays null when nothing
					// is offered.
					Answer(d => { asked = d.Text; d.Close(); });
					Click(f, "miExit");
				};
				go.Start();
				Application.Run(f);
			});
			ui.IsBackground = true;
			ui.Start();
			// The join times out instead of hanging the run when the loop never ends.
			Assert.True(ui.Join(15000), "Application.Run did not end");
			Assert.Equal(saved ? null : "Save Captured Image", asked);
		}

		[Fact]
		public void EditItems_ToggleTheirCheckAndEffect() {
			TestCapture f = Show(new TestCapture());
			Assert.True(Get<MenuItem>(f, "miAspect").Checked);
			f.ClientSize = new Size(300, 300);
			Load(f, Bands(300, 100), ImageFormat.Png, "png");
			// With aspect off, the 300x100 picture is stretched to the full 300x300 client.
			Click(f, "miAspect");
			Assert.False(Get<MenuItem>(f, "miAspect").Checked);
			Assert.Equal(new Size(300, 300), Picture(f).Size);
			Click(f, "miOpenViewport");
			Point c = new Point(f.ClientSize.Width / 2, f.ClientSize.Height / 2);
			// With the viewport open the client centre reads black while cross hairs are on, and
			// the form's back colour once they are off.
			Assert.Equal(Color.Black.ToArgb(), Pixel(Emxx.Capture.Control(f, true, false), c.X, c.Y));
			Click(f, "miCrossHairs");
			Assert.False(Get<MenuItem>(f, "miCrossHairs").Checked);
			Assert.Equal(f.BackColor.ToArgb(), Pixel(Emxx.Capture.Control(f, true, false), c.X, c.Y));
			Click(f, "miMute");
			Assert.True(Get<MenuItem>(f, "miMute").Checked);
			f.Dispose();
		}

		[Fact]
		public void Viewport_OpensCapturesTheViewBeneathReleasesAndCloses() {
			TestCapture f = Show(new TestCapture());
			Panel pic = Get<Panel>(f, "panPic");
			Click(f, "miOpenViewport");
			Assert.False(pic.Visible);
			// The back colour becomes the transparency key, so the client shows what lies beneath
			// the window.
			Assert.Equal(f.BackColor, f.TransparencyKey);
			Click(f, "miCaptureView");
			Assert.True(pic.Visible);
			Assert.Equal(f.ClientSize, CapBM(f).Size);
			// The bitmap is client-sized and holds the screen beneath, not the form's own back
			// colour.
			Assert.NotEqual(f.BackColor.ToArgb(), Pixel(CapBM(f), 5, 5));
			Assert.NotNull(pic.BackgroundImage);
			Click(f, "miReleaseView");
			Assert.Null(CapBM(f));
			Assert.Null(pic.BackgroundImage);
			Click(f, "miOpenViewport");
			Click(f, "miCloseViewport");
			Assert.True(pic.Visible);
			Assert.NotEqual(f.BackColor, f.TransparencyKey);
			f.Dispose();
		}

		[Fact]
		public void CaptureDesktop_TakesTheScreenOrItsWorkArea() {
			TestCapture f = Show(new TestCapture());
			Point p = f.PointToScreen(new Point(5, 5));
			Click(f, "miCaptureDesktop");
			Assert.Equal(Screen.PrimaryScreen.Bounds.Size, CapBM(f).Size);
			// The desktop capture includes the form itself, so the screen point of client pixel
			// (5, 5) holds its back colour.
			Assert.Equal(f.BackColor.ToArgb(), Pixel(CapBM(f), p.X, p.Y));
			Click(f, "miReleaseView");
			Click(f, "miCaptureDesktopWA");
			Assert.Equal(Screen.FromControl(f).WorkingArea.Size, CapBM(f).Size);
			f.Dispose();
		}

		[Fact]
		public void CaptureTestImage_TakesTheWindowItself() {
			TestCapture f = Show(new TestCapture());
			f.Location = new Point(300, 300);
			Click(f, "miCaptureTI");
			Assert.Equal(f.Bounds.Size, CapBM(f).Size);
			Assert.Equal(f.BackColor.ToArgb(), Pixel(CapBM(f), f.Width / 2, f.Height / 2));
			Panel pic = Get<Panel>(f, "panPic");
			Point c = new Point(pic.Width / 2, pic.Height / 2);
			// The same centre pixel of panPic must agree between its client-area and full-bounds
			// captures.
			Assert.Equal(Pixel(Emxx.Capture.Control(pic, true, false), c.X, c.Y), Pixel(Emxx.Capture.Control(pic, false, false), c.X, c.Y));
			f.Dispose();
		}

		[Fact]
		public void About_ShowsUserVersionAndCopyright() {
			TestCapture f = Show(new TestCapture());
			string text = Message(() => Click(f, "miAbout"));
			Assert.Contains("Hi " + Environment.UserName + "!", text);
			Assert.Contains("Version: " + f.ProductVersion, text);
			Assert.Contains("Copyright ©2003-2004", text);
			f.Dispose();
		}

		[Fact]
		public void Refusals_WhileACaptureIsUnsavedOrTheViewportClosed() {
			TestCapture f = Show(new TestCapture());
			// Capturing a view with the viewport closed is refused and leaves capBM null.
			Assert.Equal("You must open the viewport prior to capturing a view!", Message(() => Click(f, "miCaptureView")));
			Assert.Null(CapBM(f));
			Click(f, "miCaptureTI");
			Bitmap bm = CapBM(f);
			foreach(string item in new string[] { "miLoad", "miCaptureDesktop", "miOpenViewport", "miCaptureTI" }) {
				Assert.Equal("Please save or release your captured view or image.", Message(() => Click(f, item)));
				// Each refusal must keep the very same bitmap object, not a new capture.
				Assert.Same(bm, CapBM(f));
			}
			f.Dispose();
		}

		[Fact]
		public void SetImageType_ClampsAndFollowsTheSaveFilter() {
			ImageType.InitFormats();
			string[] filter = ImageType.fmtFilter.Split('|');
			ImageFormat[] formats = { ImageFormat.Bmp, ImageFormat.Jpeg, ImageFormat.Gif, ImageFormat.Tiff, ImageFormat.Png, ImageFormat.Icon };
			// Twelve pipe-separated parts are six description/pattern pairs, pair i matching the
			// format at index i.
			Assert.Equal(12, filter.Length);
			for(int i = 0; i < formats.Length; i++) {
				Assert.Equal(filter[2 * i] + "|" + filter[2 * i + 1], ImageType.SetImageType(i).filter);
				Assert.Equal(formats[i], ImageType.SetImageType(i).format);
			}
			// Indexes outside 0..5 are clamped: -1 gives Bmp and 6 gives Icon.
			Assert.Equal(ImageFormat.Bmp, ImageType.SetImageType(-1).format);
			Assert.Equal(ImageFormat.Icon, ImageType.SetImageType(6).format);
		}

		[Fact]
		public void BitmapToIcon_StretchesOrKeepsAspectByCroppingTheMiddle() {
			TestCapture f = new TestCapture();
			Bitmap stretched = Call<Icon>(f, "BitmapToIcon", Bands(300, 100), false).ToBitmap();
			Bitmap wide = Call<Icon>(f, "BitmapToIcon", Bands(300, 100), true).ToBitmap();
			Bitmap tall = Call<Icon>(f, "BitmapToIcon", Bands(100, 300), true).ToBitmap();
			int blue = Color.Blue.ToArgb(), red = Color.Red.ToArgb(), green = Color.Lime.ToArgb();
			Assert.Equal(new Size(96, 96), stretched.Size);
			// Stretched to 96x96 the bands are 32 pixels wide, so x 8, 48 and 88 fall in blue, red
			// and green.
			Assert.Equal(new[] { blue, red, green }, new[] { 8, 48, 88 }.Select(x => Pixel(stretched, x, 48)));
			// Keeping aspect crops the middle square of a 300x100 image, which is all red band, so
			// both edges read red; the tall image does likewise along y.
			Assert.Equal(new[] { red, red }, new[] { 8, 88 }.Select(x => Pixel(wide, x, 48)));
			Assert.Equal(new[] { red, red }, new[] { 8, 88 }.Select(y => Pixel(tall, 48, y)));
			f.Dispose();
		}

		[Fact]
		public void PicInCtl_FitsATallPictureAndRefitsOnResize() {
			TestCapture f = Show(new TestCapture());
			f.ClientSize = new Size(300, 300);
			Load(f, Bands(100, 300), ImageFormat.Png, "png");
			Assert.Equal(new Size(100, 300), Picture(f).Size);
			f.ClientSize = new Size(300, 150);
			// Resizing refits the picture: a 100x300 image in a 300x150 client scales by 150/300
			// to 50x150.
			Assert.Equal(new Size(50, 150), Picture(f).Size);
			f.Dispose();
		}
	}
}
