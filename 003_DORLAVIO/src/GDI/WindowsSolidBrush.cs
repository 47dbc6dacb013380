using System;
using System.Drawing;

namespace DORLAVIO.GDI {
	/// <summary>
	/// A GDI brush of one solid colour (the colour's alpha is not used).
	/// </summary>
	public sealed class WindowsSolidBrush : WindowsBrush {
		public WindowsSolidBrush(DeviceContext dc, Color color) : base(dc, color) {
		}

		protected override void CreateBrush() {
			NativeHandle = IntSafeNativeMethods.CreateSolidBrush(ColorTranslator.ToWin32(Color));
		}

		public override object Clone() {
			return new WindowsSolidBrush(DC, Color);
		}
	}
}
