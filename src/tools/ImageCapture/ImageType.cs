/*
 * Holds the image formats the save dialog offers. Each entry pairs a GDI+ ImageFormat with its
 * extension and a dialog filter fragment. InitFormats builds the shared table and joins the
 * fragments into fmtFilter, which must exist before a dialog reads it. SetImageType maps a
 * zero-based filter position back to an entry.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace ImageCapture {
	/// <summary>
	/// A useful Image Type structure
	/// </summary>

	internal struct ImageType {
		static ImageType[] fmt;
		static int fmtIndex;
		internal ImageFormat format;
		internal string extension;
		internal string filter;

		internal static string fmtFilter;

		internal ImageType(ImageFormat fmt, string ext, string description) {
			format = fmt;
			extension = ext;
			// For ("PNG", "png") this gives "PNG (*.png)|*.png".
			filter = description + " (*." + extension +
			         ")|*." + extension;
		}


		// The formats that the save dialog offers, in its filter's order
		internal static void InitFormats() {
			fmt = new ImageType[] {
				new ImageType(ImageFormat.Bmp, "bmp", "Bitmap"),
				new ImageType(ImageFormat.Jpeg, "jpg", "JPEG"),
				new ImageType(ImageFormat.Gif, "gif", "GIF"),
				new ImageType(ImageFormat.Tiff, "tif", "TIFF"),
				new ImageType(ImageFormat.Png, "png", "PNG"),
				new ImageType(ImageFormat.Icon, "ico", "Icon")
			};
			string[] filters = new string[fmt.Length];
			for(int i = 0; i < fmt.Length; i++) filters[i] = fmt[i].filter;
			fmtFilter = String.Join("|", filters);
		}


		internal static ImageType SetImageType(int i) {
			if(fmt == null) InitFormats();
			// Out-of-range positions are clamped, so -1 gives Bitmap and 9 gives Icon.
			if(i < 0) i = 0;
			if(i >= fmt.Length) i = fmt.Length - 1;
			fmtIndex = i;
			return fmt[fmtIndex];
		}
	}

}
