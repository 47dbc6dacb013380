/*
 * Paints a control's window either onto a device context the caller hands in or onto one it
 * obtains itself, optionally through an off-screen buffer. The constructor prepares the context,
 * origin and clip rectangle. PosToClient can then shift drawing by the client-area offset, callers
 * draw on DC, Render copies any buffer to the target, and Dispose releases or restores the target
 * context. With ncOnly set, the client area is cut out of the clip region, so drawing reaches only
 * the window frame.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DORLAVIO.GDI;

namespace DORLAVIO.Forms
{
    public class SkinControlPaintWindowHandler : IDisposable
    {
        private HandleRef targetHandle, targetDC;
        private Rectangle clipRect;
        /// <summary>
        /// disposeDC is true when this object got the DC itself and so must release it; otherwise
        /// the caller's DC state is saved and restored.
        /// </summary>
        private bool disposeDC, ncOnly;
        private DORLAVIO.GDI.BufferedDeviceContext bufferDC = null;
        /// <summary>
        /// Top-left of the client area in window coordinates, used to shift the drawing origin.
        /// </summary>
        private Point offset;
        private bool offseted;
        private int savedDC;

        public SkinControlPaintWindowHandler(Control control, IntPtr DC, IntPtr hrgn, bool doubleBuffered, bool ncOnly)
        {
            targetHandle = new HandleRef(control, control.Handle);
            disposeDC = DC == (IntPtr)0;
            this.ncOnly = ncOnly;
            if (!disposeDC)
            {
                targetDC = new HandleRef(null, DC);
                // The saved state lets Dispose undo the clip exclusion and origin shift made below
                // on the caller's DC.
                savedDC = Win32NativeMethods.SaveDC(targetDC);
				clipRect = new Rectangle(0, 0, control.Width, control.Height);
				Rectangle ncBounds = Win32NativeMethods.MapClientToWindow(targetHandle, control.ClientRectangle);
				if (ncOnly)
					Win32NativeMethods.ExcludeClipRect(targetDC, ncBounds);
				offset = new Point(ncBounds.Left, ncBounds.Top);
                Win32NativeMethods.OffsetWindowOrgEx(targetDC, offset.X, offset.Y, (IntPtr)0);
            }
            else
                BeginPaint(hrgn, doubleBuffered);
        }

        public void BeginPaint(IntPtr hrgn, bool doubleBuffered)
        {
            IntPtr hDC;
            int flags = 0x210221;
            // Handle values 0 and 1 take the no-region branch; only a larger handle is passed to
            // GetDCEx as a clip region, with two extra flags.
            if ((int)hrgn > 1)
                hDC = Win32NativeMethods.GetDCEx(targetHandle, new HandleRef(null, hrgn), flags | 0x80 | 0x40000);
            else
                hDC = Win32NativeMethods.GetDCEx(targetHandle, Win32NativeMethods.NullHandleRef, flags);
            Rectangle clientRect, windowRect;
            Win32NativeMethods.GetClientRect(targetHandle, out clientRect);
            Win32NativeMethods.GetWindowRect(targetHandle, out windowRect);
            Rectangle clientInWin = Win32NativeMethods.MapClientToWindow(targetHandle, clientRect);
            offset = clientInWin.Location;
            targetDC = new HandleRef(null, hDC);
            Win32NativeMethods.GetClipBox(targetDC, out clipRect);
            // An empty clip box falls back to the whole window, so a 200x100 window gives
            // (0,0,200,100).
            if (clipRect.IsEmpty)
                clipRect = new Rectangle(0, 0, windowRect.Width, windowRect.Height);			
			if (ncOnly)
				Win32NativeMethods.ExcludeClipRect(targetDC, clientInWin);
            if (doubleBuffered)
            {
                // The buffer covers only clipRect, and it gets its own client-area exclusion
                // because it clips separately from the target.
                bufferDC = BufferedDeviceContext.Allocate(hDC, clipRect);
				if (ncOnly)
					bufferDC.DC.ExcludeClip(clientInWin);
            }
        }
        
        public void PosToClient()
        { 
            // The flag keeps the shift from being applied twice when this is called repeatedly.
            if (!offseted)
            {
                if (bufferDC != null)
                    bufferDC.DC.OffsetWindowOrg(offset.X, offset.Y);
                else
                    Win32NativeMethods.OffsetWindowOrgEx(targetDC, offset.X, offset.Y, IntPtr.Zero);
                // The clip rectangle moves by the same offset so it stays in the drawing's
                // coordinates.
                clipRect.Offset(offset.X, offset.Y);
                offseted = true;
            }
        }

        public void Dispose()
        {
            if (disposeDC)
            {
                // Unless only the frame was painted, a null region marks the whole window valid
                // after painting.
                if (!ncOnly)
                    Win32NativeMethods.ValidateRgn(targetHandle, Win32NativeMethods.NullHandleRef);
                Win32NativeMethods.ReleaseDC(targetHandle, targetDC);
                this.disposeDC = false;
            }
            else
                Win32NativeMethods.RestoreDC(targetDC, this.savedDC);

            if (this.bufferDC != null)
            {
                this.bufferDC.Dispose();
                this.bufferDC = null;
            }
        }

        /// <summary>
        /// Выводит BufferedDC на экран.
        /// </summary>
        public void Render()
        {
            if (bufferDC != null)
            {
                // The shift is removed for the copy and then restored, so drawing after Render
                // still uses the shifted origin.
                if (offseted)
                    bufferDC.DC.OffsetWindowOrg(-offset.X, -offset.Y);
                bufferDC.Render();
                if (offseted)
                    bufferDC.DC.OffsetWindowOrg(offset.X, offset.Y);
            }
        }

        /// <summary>
        /// Возвращает контекст, активный в данный момент.
        /// </summary>
        public IntPtr DC
        {
            get
            {
                // Returns the buffer whenever one exists, so drawing goes off-screen until Render.
                return bufferDC != null ? bufferDC.Handle : targetDC.Handle;
            }
        }

        public IntPtr TargetDC { get { return targetDC.Handle; } }

        public Rectangle ClipRect
        {
            get { return clipRect; }
        }
    }
}
