using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DORLAVIO.GDI {
	/// <summary>
	/// A WindowsGraphics on any IDeviceContext, for the time of a using block. A WindowsGraphics is
	/// used as it is. Of a GDI+ Graphics the HDC is taken and, as the flags ask
	/// (PreserveGraphicsClipping, PreserveGraphicsTranslateTransform), its clip and its translation
	/// are carried over to the HDC; Dispose gives the HDC back.
	/// </summary>
	public sealed class WindowsGraphicsWrapper : IDisposable {
		private IDeviceContext	idc;
		private WindowsGraphics	wg;
		private bool			ownWindowsGraphics;

		public WindowsGraphicsWrapper(IDeviceContext idc, TextFormatFlags flags) {
			wg = idc as WindowsGraphics;
			if (wg != null)
				return;

			this.idc = idc;
			ownWindowsGraphics = true;
			Graphics g = idc as Graphics;
			Region clip = null;
			float dx = 0, dy = 0;
			if (g != null) {
				// Read before GetHdc, since the Graphics cannot be used while its HDC is out.
				if ((flags & TextFormatFlags.PreserveGraphicsClipping) != 0) {
					clip = g.Clip;
					if (clip.IsInfinite(g)) {
						clip.Dispose();
						clip = null;
					}
				}
				if ((flags & TextFormatFlags.PreserveGraphicsTranslateTransform) != 0) {
					using (Matrix m = g.Transform) {
						dx = m.OffsetX;
						dy = m.OffsetY;
					}
				}
			}
			wg = WindowsGraphics.FromHdc(idc.GetHdc());
			// The clip is in the Graphics' world coordinates, so it is applied after the
			// translation.
			if (dx != 0 || dy != 0)
				wg.DeviceContext.OffsetWindowOrg((int)dx, (int)dy);
			if (clip != null) {
				using (clip)
					wg.DeviceContext.IntersectClip(clip);
			}
		}

		public WindowsGraphics WindowsGraphics {
			get { return wg; }
		}

		public void Dispose() {
			if (ownWindowsGraphics && wg != null) {
				wg.Dispose();
				wg = null;
				idc.ReleaseHdc();
			}
		}
	}
}
