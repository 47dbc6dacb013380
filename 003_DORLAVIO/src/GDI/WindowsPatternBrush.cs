using System;
using System.Globalization;

namespace DORLAVIO.GDI
{
	/// <summary>
	/// Specifies a brush with a pattern. A pattern brush cannot be used on a high or true color device context. Use a dithered brush instead of a pattern brush.
	/// </summary>
	public sealed class WindowsPatternBrush : WindowsBrush
	{
		/// <summary>
		/// This bitmap handle is passed to CreatePatternBrush when the native brush is built. It
		/// stays IntPtr.Zero when the constructor without a bitmap is used.
		/// </summary>
		IntPtr hbmp = IntPtr.Zero;

		protected override void CreateBrush()
		{
			IntPtr temp = IntSafeNativeMethods.CreatePatternBrush(hbmp);

			NativeHandle = temp;
		}

		/// <summary>
		/// Creates a pattern brush for the specified device context without a pattern bitmap.
		/// </summary>
		/// <param name="dc">The device context the brush belongs to.</param>
		public WindowsPatternBrush(DeviceContext dc)
			: base(dc)
		{
		}

		/// <summary>
		/// http://msdn.microsoft.com/en-us/library/dd177503.aspx
		/// Creates a logical brush that has the pattern specified by the specified bitmap. 
		/// The brush can be selected into any device that supports writing, but it can be 
		/// deleted only if it is not selected into an object.
		/// </summary>
		/// <param name="dc">The device context the brush belongs to.</param>
		/// <param name="hbmp">The handle of the pattern bitmap.</param>
		public WindowsPatternBrush(DeviceContext dc, IntPtr hbmp)
			: base(dc)
		{
			// The handle is stored as given, and this class never creates the bitmap itself.
			this.hbmp = hbmp;
		}

		/// <summary>
		/// Returns a new pattern brush with this brush's device context and pattern bitmap.
		/// </summary>
		/// <returns>The new brush.</returns>
		public override object Clone()
		{
			return new WindowsPatternBrush(DC, this.hbmp);
		}
					
		public override string ToString()
		{
			// The invariant culture keeps the handle text the same in every locale.
			return String.Format(CultureInfo.InvariantCulture, "{0}: hbmp={1}", this.GetType().Name, this.hbmp);
		}
	}
}
