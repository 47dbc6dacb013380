using System;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DORLAVIO.GDI;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// Paint arguments that give the same surface both as a GDI+ Graphics and as a GDI device
    /// context (DC, WinGraphics, HDC). Whichever side the args were made from is the base; the
    /// other is made on first use: a Graphics over the DC's HDC, or a DC over the HDC taken from
    /// the Graphics. A Graphics cannot be used while its HDC is taken, so asking for Graphics
    /// gives that HDC back first. Args made from other args share the base surface and differ in
    /// the clip rectangle and the flags. Dispose releases only what the args made themselves.
    /// Where GDI gives no device contexts, a DC made from the Graphics keeps it and the DC's
    /// Graphics is the one both sides draw with (DeviceContext.FromGraphics).
    /// </summary>
    public class SkinPaintEventArgs : EventArgs, IDisposable
    {
        private SkinPaintEventArgs parent;
        private Graphics graphics;
        private bool ownGraphics;
        private DeviceContext dc;
        private bool dcFromGraphics;
        private WindowsGraphics winGraphics;
        private Rectangle clipRectangle;
        private TextRenderingHint textRenderingHint;
        private bool needFixAlpha;
        private bool disableBitmapCache;
        private bool disableHotFade;

        public SkinPaintEventArgs(Graphics graphics, Rectangle clipRectangle)
        {
            this.graphics = graphics;
            this.clipRectangle = clipRectangle;
            this.textRenderingHint = graphics.TextRenderingHint;
        }

        public SkinPaintEventArgs(PaintEventArgs e)
            : this(e.Graphics, e.ClipRectangle)
        {
        }

        public SkinPaintEventArgs(DeviceContext dc, Rectangle clipRectangle)
        {
            this.dc = dc;
            this.clipRectangle = clipRectangle;
            this.textRenderingHint = dc.TextRenderingHint;
        }

        public SkinPaintEventArgs(IntPtr hdc, Rectangle clipRectangle)
            : this(DeviceContext.FromHdc(hdc), clipRectangle)
        {
        }

        /// <summary>
        /// Args on the same surface as args, for another clip rectangle.
        /// </summary>
        public SkinPaintEventArgs(SkinPaintEventArgs args, Rectangle clipRectangle)
        {
            this.parent = args.Root;
            this.clipRectangle = clipRectangle;
            this.textRenderingHint = args.textRenderingHint;
            this.disableBitmapCache = args.disableBitmapCache;
            this.disableHotFade = args.disableHotFade;
        }

        private SkinPaintEventArgs Root
        {
            get { return parent != null ? parent : this; }
        }

        public void Dispose()
        {
            if (parent == null)
            {
                ReleaseDC();
                if (ownGraphics && graphics != null)
                {
                    graphics.Dispose();
                    graphics = null;
                }
            }
        }

        /// <summary>
        /// Drops the DC taken from the Graphics; the HDC goes back to the Graphics.
        /// </summary>
        private void ReleaseDC()
        {
            if (winGraphics != null)
            {
                winGraphics.Dispose();
                winGraphics = null;
            }
            if (dcFromGraphics && dc != null)
            {
                bool heldHdc = dc.Graphics == null;
                dc.Dispose();
                dc = null;
                dcFromGraphics = false;
                if (heldHdc)
                {
                    graphics.ReleaseHdc();
                }
            }
        }

        /// <summary>
        /// Drops a Graphics the args made over their DC, so the next use gets a fresh one, free of
        /// the state (transform, clip) that earlier painting left on it.
        /// </summary>
        public void ResetGraphics()
        {
            SkinPaintEventArgs root = Root;
            if (root.ownGraphics && root.graphics != null)
            {
                root.graphics.Dispose();
                root.graphics = null;
                root.ownGraphics = false;
            }
        }

        /// <summary>
        /// Makes the pixels that GDI drew in rect opaque again. GDI leaves the alpha of what it
        /// draws at 0; a 32-bit buffer that keeps transparency is prepared so that its transparent
        /// pixels are not 0 (BufferedDeviceContext, WindowsBitmap.SaveAlphaChannel), so here every
        /// alpha of 0 in rect becomes 255. Only a DC that renders transparency is touched.
        /// </summary>
        public void FixAlphaChannel(Rectangle rect)
        {
            SkinPaintEventArgs root = Root;
            if (root.dc == null || root.dcFromGraphics || !root.dc.RenderTransparency)
            {
                return;
            }
            HandleRef hdc = new HandleRef(root.dc, root.dc.Hdc);
            IntPtr hBitmap = Win32NativeMethods.GetCurrentObject(hdc, Win32NativeMethods.OBJ_BITMAP);
            if (hBitmap == IntPtr.Zero)
            {
                return;
            }
            // The rectangle is in the DC's logical coordinates; the bitmap wants device ones.
            int[] pts = new int[] { rect.Left, rect.Top, rect.Right, rect.Bottom };
            Win32NativeMethods.LPtoDP(hdc, pts, 2);
            using (WindowsBitmap bitmap = new WindowsBitmap(hBitmap, false))
            {
                bitmap.FixAlpha(Rectangle.FromLTRB(pts[0], pts[1], pts[2], pts[3]), 0, 0xFF);
            }
        }

        public Graphics Graphics
        {
            get
            {
                SkinPaintEventArgs root = Root;
                // A DC that draws through GDI+ itself (where GDI gives no DCs) holds no HDC: it is
                // kept, with the origin, clip and saved states it made on the Graphics.
                if (root.dcFromGraphics && root.dc.Graphics == null)
                {
                    root.ReleaseDC();
                }
                if (root.graphics == null && root.dc.Graphics != null)
                {
                    root.graphics = root.dc.Graphics;
                }
                else if (root.graphics == null)
                {
                    root.graphics = Graphics.FromHdc(root.dc.Hdc);
                    root.ownGraphics = true;
                }
                root.graphics.TextRenderingHint = textRenderingHint;
                return root.graphics;
            }
        }

        public DeviceContext DC
        {
            get
            {
                SkinPaintEventArgs root = Root;
                if (root.dc == null)
                {
                    root.dc = DeviceContext.FromGraphics(root.graphics);
                    root.dcFromGraphics = true;
                }
                else if (root.ownGraphics && root.graphics != null)
                {
                    // What the Graphics drew must reach the HDC before GDI draws over it.
                    root.graphics.Flush();
                }
                root.dc.TextRenderingHint = textRenderingHint;
                return root.dc;
            }
        }

        public WindowsGraphics WinGraphics
        {
            get
            {
                DeviceContext deviceContext = DC;
                SkinPaintEventArgs root = Root;
                if (root.winGraphics == null)
                {
                    root.winGraphics = deviceContext.Graphics != null ? WindowsGraphics.FromDeviceContext(deviceContext) : WindowsGraphics.FromHdc(deviceContext.Hdc);
                }
                root.winGraphics.DeviceContext.RenderTransparency = deviceContext.RenderTransparency;
                root.winGraphics.DeviceContext.TextRenderingHint = textRenderingHint;
                return root.winGraphics;
            }
        }

        public IntPtr HDC
        {
            get { return DC.Hdc; }
        }

        public Rectangle ClipRectangle
        {
            get { return clipRectangle; }
        }

        /// <summary>
        /// True when the DC was taken from a Graphics (the args were made from a Graphics or from
        /// WinForms paint args).
        /// </summary>
        public bool IsDCFromGraphics
        {
            get
            {
                SkinPaintEventArgs root = Root;
                return root.dc == null || root.dcFromGraphics;
            }
        }

        /// <summary>
        /// Whether what is drawn must keep its alpha channel: the DC's setting; a surface given as
        /// a Graphics keeps the alpha that GDI+ draws.
        /// </summary>
        public bool RenderTransparency
        {
            get
            {
                SkinPaintEventArgs root = Root;
                return root.dc != null && !root.dcFromGraphics && root.dc.RenderTransparency;
            }
        }

        public TextRenderingHint TextRenderingHint
        {
            get { return textRenderingHint; }
            set { textRenderingHint = value; }
        }

        /// <summary>
        /// Set by painting that drew with GDI on a surface that keeps transparency; the owner then
        /// calls FixAlphaChannel.
        /// </summary>
        public bool NeedFixAlpha
        {
            get { return needFixAlpha; }
            set { needFixAlpha = value; }
        }

        public bool DisableBitmapCache
        {
            get { return disableBitmapCache; }
            set { disableBitmapCache = value; }
        }

        public bool DisableHotFade
        {
            get { return disableHotFade; }
            set { disableHotFade = value; }
        }
    }
}
