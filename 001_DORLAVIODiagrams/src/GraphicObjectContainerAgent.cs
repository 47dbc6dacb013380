/*
 * Routes window messages of a scrollable host control to the lightweight graphic objects it holds.
 * Mouse messages go to the captured object, or else to the topmost visible object under the point,
 * with coordinates rewritten relative to that object. Keyboard messages go to the captured or
 * focused object. When no object holds capture, the agent tracks the object under the pointer and
 * sends it leave and enter notifications. It also paints each visible object onto a device context
 * and offsets every object's bounds when the host scrolls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DORLAVIO.GDI;
using DORLAVIO.Ctrls;
using DORLAVIO.Forms;

namespace DORLAVIO.Diagrams
{
	//~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
	// GraphicObjectContainerAgent

	public sealed class GraphicObjectContainerAgent
	{
		/// <summary>
		/// 0x20A is WM_MOUSEWHEEL, whose coordinates are in screen space and are converted in
		/// WndProc.
		/// </summary>
		private const int WM_MOUSELAST = 0x20A;
		private const int WM_KEYLAST = 0x109;
		private const int WM_CAPTURECHANGED = 0x215;
		private const int WM_NCMOUSEENTER = 0x2A1;
		private const int WM_NCMOUSELEAVE = 0x2A3;

		private GScrollableControl parent;
		private GraphicObjectCollection controls;
		
		private GraphicObject mouseHoverControl;
		private GraphicObject focusedControl;

		public GraphicObjectContainerAgent(GScrollableControl parent)
		{
			this.parent = parent;
			controls = new GraphicObjectCollection(parent);
		}

		//~~~~~~~~~~~~~~~~~~~~
		// Graphic Shape

		public GraphicObject FocusedComponent
		{
			get { return focusedControl; }
			set 
			{
				if (value != focusedControl)
				{
					focusedControl = value;
				}
			}
		}

		public GraphicObjectCollection Controls
		{
			get { return controls; }
		}

		/// <summary>
		/// Changing the hover object sends a non-client leave message to the old object and then a
		/// non-client enter message to the new one.
		/// </summary>
		private GraphicObject MouseHoverControl
		{
			get { return mouseHoverControl; }
			set 
			{
				if (value != mouseHoverControl && parent != null)
				{
					if (mouseHoverControl != null)
					{
						Message m = Message.Create(
							parent.ContainerHandle,
							WM_NCMOUSELEAVE,
							IntPtr.Zero,
							IntPtr.Zero);
						mouseHoverControl.Perform(ref m);
					}
					mouseHoverControl = value;
					if (mouseHoverControl != null)
					{
						Message m = Message.Create(
							parent.ContainerHandle,
							WM_NCMOUSEENTER,
							IntPtr.Zero,
							IntPtr.Zero);
						mouseHoverControl.Perform(ref m);
					}
				}
			}
		}

		//~~~~~~~~~~~~~~~~~~~~
		// Control Functions

		public GraphicObject ControlAtPoint(Point pt)
		{
			// Scans from the end, so the last-added visible object, which PrintControls paints
			// last, wins the hit test.
			for (int i = controls.Count - 1; i >= 0; i--)
			{
				GraphicObject ctrl = controls[i];
				if (ctrl.Visible)
				{
					if (ctrl.Bounds.Contains(pt))
					{
						return ctrl;
					}
				}
			}
			return null;
		}

		//~~~~~~~~~~~~~~~~~~~~

		private void WmSetCursor(ref Message m, ref bool handled)
		{
			// Only client-area hits over an object set its cursor; any other case leaves handled
			// false so the host keeps its default.
			if (Win32NativeMethods.Util.SignedLOWORD(m.LParam) == (int) HitTestValues.HTCLIENT)
			{
				Point ptCursor = parent.PointToClient(Cursor.Position);
				GraphicObject ptControl = ControlAtPoint(ptCursor);
				if (ptControl != null)
				{
					Cursor.Current = ptControl.Cursor;
					handled = true;
				}
			}
		}

		public void WndProc(ref Message m, ref bool handled)
		{
			if (m.Msg >= Win32.WM_MOUSEFIRST && m.Msg <= WM_MOUSELAST)
			{
				GraphicObject capCtrl = GraphicObject.CapturedObject;
				Point pt = new Point(
					Win32NativeMethods.Util.SignedLOWORD(m.LParam),
					Win32NativeMethods.Util.SignedHIWORD(m.LParam));
				if (m.Msg == WM_MOUSELAST)
					pt = parent.PointToClient(pt);
				GraphicObject ctrl;
				if (capCtrl != null)
				{
					ctrl = capCtrl;
				}
				else
				{
					ctrl = ControlAtPoint(pt);
				}
				// While an object holds capture, hover tracking is frozen, so no enter or leave
				// messages are sent during a drag.
				if (capCtrl == null)
				{
					MouseHoverControl = ctrl;
				}
				if (ctrl != null)
				{
					// Builds object-local coordinates by rounding; a point (120, 50) over an
					// object at Left 100.4, Top 30 becomes (20, 20).
					IntPtr lParam = Win32NativeMethods.Util.MAKELPARAM(
						(int)Math.Round(pt.X - ctrl.Left),
						(int)Math.Round(pt.Y - ctrl.Top));
					
					m.Result = ctrl.Perform(m.Msg, m.WParam, lParam);
					handled = true;
				}
			}
			else if (m.Msg >= Win32.WM_KEYFIRST && m.Msg <= WM_KEYLAST)
			{
				GraphicObject capCtrl;
				// A captured object gets keys only while the host itself holds mouse capture;
				// otherwise the focused object gets them.
				if (parent.Capture && GraphicObject.CapturedObject != null)
				{
					capCtrl = GraphicObject.CapturedObject;
				}
				else if (FocusedComponent != null)
				{
					capCtrl = FocusedComponent;
				}
				else
				{
					capCtrl = null;
				}
				if (capCtrl != null)
				{
					capCtrl.Perform(ref m);
					handled = true;
				}
			}
			else
			{
				switch (m.Msg)
				{
					case Win32.WM_SETCURSOR:
						WmSetCursor(ref m, ref handled);
						break;

					case WM_NCMOUSELEAVE:
						MouseHoverControl = null;
						break;

					case WM_CAPTURECHANGED:
						// When capture moves to another window, the captured graphic object is
						// released.
						if (m.LParam != parent.ContainerHandle)
							GraphicObject.CapturedObject = null;
						break;
				}
			}
		}

		public void PrintControls(IntPtr hdc)
		{
			var dc = DeviceContext.FromHdc(hdc);
			foreach (GraphicObject ctrl in controls)
			{
				if (ctrl.Visible)
				{
					// Saves the device context state, moves its origin to the object's rounded
					// position and clips it to the object's size, then restores the state even if
					// painting throws.
					dc.SaveHdc();
					try
					{
						dc.TranslateTransform(
							(int) Math.Round(ctrl.Left),
							(int) Math.Round(ctrl.Top));
						dc.IntersectClip(new Rectangle(
							0, 0,
							(int) Math.Round(ctrl.Width),
							(int) Math.Round(ctrl.Height)));
						ctrl.PaintWindow(hdc);
					}
					finally
					{
						dc.RestoreHdc();
					}
				}
			}
		}

		public void ScrollControls(int dx, int dy)
		{
			if (dx == 0 && dy == 0) return;

			foreach (GraphicObject ctrl in controls)
			{
				RectangleF r = ctrl.Bounds;
				r.Offset(dx, dy);
				ctrl.Bounds = r;
			}
		}

		/// <summary>
		/// Works like ScrollControls but locks each object's window updates around the bounds
		/// change.
		/// </summary>
		public void ScrollControlsNoUpdate(int dx, int dy)
		{
			if (dx == 0 && dy == 0) return;

			foreach (GraphicObject ctrl in controls)
			{
				RectangleF r = ctrl.Bounds;
				r.Offset(dx, dy);
				ctrl.LockWindowUpdate(true);
				try
				{
					ctrl.Bounds = r;
				}
				finally
				{
					ctrl.LockWindowUpdate(false);
				}
			}
		}
	}
}
