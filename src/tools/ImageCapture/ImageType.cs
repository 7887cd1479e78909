using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace ImageCapture {
	/// <summary>
	/// A useful Image Type structure
	/// </summary>

	internal partial struct ImageType {
		static ImageType[] fmt;
		static int fmtIndex;
		internal ImageFormat format;
		internal string extension;
		internal string filter;

		internal static string fmtFilter;

		internal ImageType(ImageFormat fmt, string ext, string description) {
			format = fmt;
			extension = ext;
			filter = description + " (*." + extension +
			         ")|*." + extension;
		}


		internal static ImageType SetImageType(int i) {
			if(fmt == null) InitFormats();
			if(i < 0) i = 0;
			if(i >= fmt.Length) i = fmt.Length - 1;
			fmtIndex = i;
			return fmt[fmtIndex];
		}
	}

}
