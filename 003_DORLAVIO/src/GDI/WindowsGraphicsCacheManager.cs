using System;
using System.Drawing;

namespace DORLAVIO.GDI {
	/// <summary>
	/// Keeps one measurement WindowsGraphics per thread, and makes the GDI fonts for GDI+ fonts.
	/// </summary>
	public static class WindowsGraphicsCacheManager {
		[ThreadStatic]
		private static WindowsGraphics measurementGraphics;

		/// <summary>
		/// A graphics on a memory DC compatible with the screen, made on first use in each thread
		/// and kept; callers do not dispose it.
		/// </summary>
		public static WindowsGraphics MeasurementGraphics {
			get {
				if (measurementGraphics == null)
					measurementGraphics = WindowsGraphics.CreateMeasurementWindowsGraphics();
				return measurementGraphics;
			}
		}

		/// <summary>
		/// A new GDI font for the font; the caller disposes it.
		/// </summary>
		public static WindowsFont GetWindowsFont(Font font) {
			return WindowsFont.FromFont(font);
		}
	}
}
