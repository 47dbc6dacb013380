/*
 * Owns a native GDI font handle made from a managed Font by ToHfont, and deletes it with
 * DeleteObject on Dispose or from the finalizer.
 */
using System;
using System.Runtime.InteropServices;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
	internal sealed class FontHandleWrapper : MarshalByRefObject, IDisposable
	{
		private IntPtr handle;
		internal FontHandleWrapper(System.Drawing.Font font)
		{
			this.handle = font.ToHfont();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// Zeroing the handle after deletion makes any later Dispose or finalizer run do
			// nothing.
			if (handle != IntPtr.Zero)
			{
				Win32NativeMethods.DeleteObject(new HandleRef(this, handle));
				handle = IntPtr.Zero;
			}
		}

		~FontHandleWrapper()
		{
			Dispose(false);
		}

		internal IntPtr Handle
		{
			get { return handle; }
		}
	}
}
