using System;
using System.Runtime.InteropServices;

namespace DORLAVIO.GDI {
	/// <summary>
	/// A GDI region. Subclasses create nativeHandle; it is deleted on Dispose when ownHandle is set.
	/// </summary>
	public class WindowsRegion : MarshalByRefObject, IDisposable {
		protected IntPtr nativeHandle;
		protected bool ownHandle;

		protected WindowsRegion() {
		}

		public void Dispose() {
			if (nativeHandle != IntPtr.Zero && ownHandle)
				IntSafeNativeMethods.DeleteObject(new HandleRef(this, nativeHandle));
			nativeHandle = IntPtr.Zero;
		}

		public IntPtr HRegion {
			get { return nativeHandle; }
		}
	}
}
