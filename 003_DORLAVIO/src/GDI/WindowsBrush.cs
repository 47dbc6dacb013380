using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DORLAVIO.GDI {
	/// <summary>
	/// Base of the GDI brushes. The native brush is made by CreateBrush on first use of the handle
	/// and deleted on Dispose; the DC is only the one the brush is meant for, and may be null.
	/// </summary>
	public abstract class WindowsBrush : MarshalByRefObject, ICloneable, IDisposable {
		private DeviceContext	dc;
		private IntPtr			nativeHandle;
		private Color			color;

		protected WindowsBrush(DeviceContext dc) {
			this.dc = dc;
		}

		protected WindowsBrush(DeviceContext dc, Color color) {
			this.dc = dc;
			this.color = color;
		}

		/// <summary>
		/// Creates the native brush and stores it in NativeHandle.
		/// </summary>
		protected abstract void CreateBrush();

		public abstract object Clone();

		public void Dispose() {
			if (nativeHandle != IntPtr.Zero) {
				IntSafeNativeMethods.DeleteObject(new HandleRef(this, nativeHandle));
				nativeHandle = IntPtr.Zero;
			}
		}

		public Color Color {
			get { return color; }
		}

		public DeviceContext DC {
			get { return dc; }
		}

		/// <summary>
		/// The native brush, made on first use.
		/// </summary>
		public IntPtr Handle {
			get { return NativeHandle; }
		}

		protected IntPtr NativeHandle {
			get {
				if (nativeHandle == IntPtr.Zero)
					CreateBrush();
				return nativeHandle;
			}
			set { nativeHandle = value; }
		}
	}
}
