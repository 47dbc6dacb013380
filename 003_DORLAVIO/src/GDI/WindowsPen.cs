using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DORLAVIO.GDI {
	/// <summary>
	/// Pen styles of CreatePen (PS_*). A cosmetic pen is a solid one pixel pen.
	/// </summary>
	public enum WindowsPenStyle {
		Solid = 0,
		Dash = 1,
		Dot = 2,
		DashDot = 3,
		DashDotDot = 4,
		Null = 5,
		Cosmetic = 0
	}

	/// <summary>
	/// A GDI pen, made on first use of the handle and deleted on Dispose.
	/// </summary>
	public sealed class WindowsPen : MarshalByRefObject, IDisposable {
		private DeviceContext	dc;
		private WindowsPenStyle	style;
		private int				width;
		private Color			color;
		private IntPtr			nativeHandle;

		public WindowsPen(DeviceContext dc, Color color) : this(dc, WindowsPenStyle.Cosmetic, 1, color) {
		}

		public WindowsPen(DeviceContext dc, WindowsPenStyle style, int width, Color color) {
			this.dc = dc;
			this.style = style;
			this.width = width;
			this.color = color;
		}

		public void Dispose() {
			if (nativeHandle != IntPtr.Zero) {
				IntSafeNativeMethods.DeleteObject(new HandleRef(this, nativeHandle));
				nativeHandle = IntPtr.Zero;
			}
		}

		public Color Color {
			get { return color; }
		}

		public int Width {
			get { return width; }
		}

		public IntPtr HPen {
			get {
				if (nativeHandle == IntPtr.Zero)
					nativeHandle = IntSafeNativeMethods.CreatePen((int)style, width, ColorTranslator.ToWin32(color));
				return nativeHandle;
			}
		}
	}
}
