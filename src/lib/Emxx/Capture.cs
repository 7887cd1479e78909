using System;
using System.Drawing;
using System.Windows.Forms;

namespace Emxx {
	/// <summary>
	///   Screen captures: the desktop, its work area, or what lies under a control
	/// </summary>
	public class Capture {

		static Bitmap Area(Rectangle r) {
			Bitmap bm = new Bitmap(r.Width, r.Height);
			using(Graphics g = Graphics.FromImage(bm)) {
				g.CopyFromScreen(r.Location, Point.Empty, r.Size);
			}
			return bm;
		}

		public static Bitmap Desktop() {
			return Area(Screen.PrimaryScreen.Bounds);
		}

		public static Bitmap DesktopWA(Control c) {
			return Area(Screen.FromControl(c).WorkingArea);
		}

		// The screen under c (its client area when client); hidden while read when hide
		public static Bitmap Control(Control c, bool client, bool hide) {
			// A child's Bounds are in its parent's client coordinates; a top-level form's Bounds
			// are already screen coordinates.
			Rectangle r = client ? c.RectangleToScreen(c.ClientRectangle)
			            : c.Parent == null ? c.Bounds : c.Parent.RectangleToScreen(c.Bounds);
			if(hide) {
				c.Hide();
				// Lets the hidden control's area repaint before the screen is copied.
				Application.DoEvents();
			}
			Bitmap bm = Area(r);
			if(hide) c.Show();
			return bm;
		}
	}
}
