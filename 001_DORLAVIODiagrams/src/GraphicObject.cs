using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DORLAVIO.Forms;
using DORLAVIO.Ctrls;

namespace DORLAVIO.Diagrams
{
	/// <summary>
	/// A windowless object with float bounds, hosted by a GScrollableControl. The host forwards
	/// window messages to it through Perform, with mouse coordinates already made relative to the
	/// object; it paints through PaintWindow. GControl is its integer twin.
	/// </summary>
	[DesignerCategory("Code")]
	[ToolboxItem(false)]
	public class GraphicObject : Component
	{
		private const int WM_KEYDOWN = 0x100;
		private const int WM_KEYUP = 0x101;
		private const int WM_SYSKEYDOWN = 0x104;
		private const int WM_SYSKEYUP = 0x105;
		private const int WM_MOUSEMOVE = 0x200;
		private const int WM_LBUTTONDOWN = 0x201;
		private const int WM_LBUTTONUP = 0x202;
		private const int WM_LBUTTONDBLCLK = 0x203;
		private const int WM_RBUTTONDOWN = 0x204;
		private const int WM_RBUTTONUP = 0x205;
		private const int WM_RBUTTONDBLCLK = 0x206;
		private const int WM_MBUTTONDOWN = 0x207;
		private const int WM_MBUTTONUP = 0x208;
		private const int WM_MBUTTONDBLCLK = 0x209;
		private const int WM_MOUSEHOVER = 0x2A1;
		private const int WM_MOUSELEAVE = 0x2A3;
		private const int WM_SETCURSOR = 0x20;
		private const int HTCLIENT = 1;

		private static GraphicObject captured;

		private GScrollableControl parent;
		private RectangleF bounds;
		private SizeF minimumSize;
		private SizeF maximumSize;
		private bool visible = true;
		private bool enabled = true;
		private bool tabStop = true;
		private bool autoSize;
		private Cursor cursor;
		private Color backColor = Color.Empty;
		private Color foreColor = Color.Empty;
		private PointF cursorLocation;
		private int lockedUpdate;

		/// <summary>
		/// The object that receives every mouse message of its host while it holds capture.
		/// Setting an object makes its host capture the mouse.
		/// </summary>
		public static GraphicObject CapturedObject
		{
			get { return captured; }
			set
			{
				if (value != captured)
				{
					captured = value;
					if (captured != null && captured.parent != null)
					{
						captured.parent.Capture = true;
					}
				}
			}
		}

		#region Geometry

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RectangleF Bounds
		{
			get { return bounds; }
			set { SetBounds(value.X, value.Y, value.Width, value.Height); }
		}

		/// <summary>
		/// The area the object paints, relative to its host; a rotated or decorated object
		/// reports more than Bounds.
		/// </summary>
		[Browsable(false)]
		public virtual RectangleF MaxDisplayBounds
		{
			get { return bounds; }
		}

		[Browsable(false)]
		public RectangleF ClientRectangle
		{
			get { return new RectangleF(0, 0, bounds.Width, bounds.Height); }
		}

		public float Left
		{
			get { return bounds.X; }
			set { SetBoundsCore(value, bounds.Y, bounds.Width, bounds.Height, BoundsSpecified.X); }
		}

		public float Top
		{
			get { return bounds.Y; }
			set { SetBoundsCore(bounds.X, value, bounds.Width, bounds.Height, BoundsSpecified.Y); }
		}

		public float Width
		{
			get { return bounds.Width; }
			set { SetBoundsCore(bounds.X, bounds.Y, value, bounds.Height, BoundsSpecified.Width); }
		}

		public float Height
		{
			get { return bounds.Height; }
			set { SetBoundsCore(bounds.X, bounds.Y, bounds.Width, value, BoundsSpecified.Height); }
		}

		public SizeF Size
		{
			get { return bounds.Size; }
			set { SetBoundsCore(bounds.X, bounds.Y, value.Width, value.Height, BoundsSpecified.Size); }
		}

		/// <summary>
		/// A zero width or height means that axis has no lower limit.
		/// </summary>
		public SizeF MinimumSize
		{
			get { return minimumSize; }
			set
			{
				if (value != minimumSize)
				{
					minimumSize = value;
					SetBoundsCore(bounds.X, bounds.Y, bounds.Width, bounds.Height, BoundsSpecified.Size);
				}
			}
		}

		/// <summary>
		/// A zero width or height means that axis has no upper limit.
		/// </summary>
		public SizeF MaximumSize
		{
			get { return maximumSize; }
			set
			{
				if (value != maximumSize)
				{
					maximumSize = value;
					SetBoundsCore(bounds.X, bounds.Y, bounds.Width, bounds.Height, BoundsSpecified.Size);
				}
			}
		}

		public void SetBounds(float x, float y, float width, float height)
		{
			SetBoundsCore(x, y, width, height, BoundsSpecified.All);
		}

		/// <summary>
		/// Clamps the size to MinimumSize and MaximumSize, then stores the bounds; the old and the
		/// new area are both invalidated. Nothing happens when the clamped bounds are unchanged.
		/// </summary>
		protected virtual void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified)
		{
			if (minimumSize.Width > 0) width = Math.Max(width, minimumSize.Width);
			if (minimumSize.Height > 0) height = Math.Max(height, minimumSize.Height);
			if (maximumSize.Width > 0) width = Math.Min(width, maximumSize.Width);
			if (maximumSize.Height > 0) height = Math.Min(height, maximumSize.Height);

			RectangleF newBounds = new RectangleF(x, y, width, height);
			if (newBounds != bounds)
			{
				Invalidate();
				bounds = newBounds;
				Invalidate();
			}
		}

		/// <summary>
		/// A plain object has no content to size itself to; objects that do override this.
		/// </summary>
		public virtual void AdjustSize()
		{
		}

		/// <summary>
		/// True when pt, in client coordinates, lies on the object.
		/// </summary>
		public virtual bool HitTest(PointF pt)
		{
			return ClientRectangle.Contains(pt);
		}

		#endregion

		#region Tree and state

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GScrollableControl Parent
		{
			get { return parent; }
			set
			{
				if (value != parent)
				{
					Invalidate();
					parent = value;
					Invalidate();
				}
			}
		}

		[DefaultValue(true)]
		public bool Visible
		{
			get { return visible; }
			set
			{
				if (value != visible)
				{
					// Hiding invalidates before the change and showing after it; Invalidate does
					// nothing while the object is hidden.
					if (!value) Invalidate();
					visible = value;
					if (value) Invalidate();
				}
			}
		}

		[DefaultValue(true)]
		public bool Enabled
		{
			get { return enabled; }
			set
			{
				if (value != enabled)
				{
					enabled = value;
					Invalidate();
				}
			}
		}

		[DefaultValue(true)]
		public bool TabStop
		{
			get { return tabStop; }
			set { tabStop = value; }
		}

		[DefaultValue(false)]
		public virtual bool AutoSize
		{
			get { return autoSize; }
			set
			{
				if (value != autoSize)
				{
					autoSize = value;
					if (value) AdjustSize();
				}
			}
		}

		/// <summary>
		/// Unset colours follow the host's.
		/// </summary>
		public Color BackColor
		{
			get
			{
				if (!backColor.IsEmpty) return backColor;
				return parent != null ? parent.BackColor : SystemColors.Control;
			}
			set
			{
				if (value != backColor)
				{
					backColor = value;
					Invalidate();
				}
			}
		}

		public Color ForeColor
		{
			get
			{
				if (!foreColor.IsEmpty) return foreColor;
				return parent != null ? parent.ForeColor : SystemColors.ControlText;
			}
			set
			{
				if (value != foreColor)
				{
					foreColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// The cursor shown over the object. A change while the mouse is over the host asks the
		/// host to set the cursor again, as GControl.UpdateCursor does.
		/// </summary>
		public Cursor Cursor
		{
			get { return cursor != null ? cursor : Cursors.Default; }
			set
			{
				if (value != cursor)
				{
					cursor = value;
					if (parent != null && parent.ClientRectangle.Contains(parent.PointToClient(Cursor.Position)))
					{
						parent.Perform(WM_SETCURSOR, parent.ContainerHandle, (IntPtr)HTCLIENT);
					}
				}
			}
		}

		/// <summary>
		/// The mouse position in client coordinates, as the host last reported it.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PointF CursorLocation
		{
			get { return cursorLocation; }
			set { cursorLocation = value; }
		}

		/// <summary>
		/// True while the object holds capture and its host holds the window capture.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Capture
		{
			get { return captured == this && parent != null && parent.Capture; }
			set
			{
				if (value)
				{
					if (parent != null)
					{
						CapturedObject = this;
						parent.Capture = true;
					}
				}
				else if (captured == this)
				{
					CapturedObject = null;
					if (parent != null) parent.Capture = false;
				}
			}
		}

		[Browsable(false)]
		public bool CanFocus
		{
			get { return visible && enabled && parent is IGraphicObjectContainer && parent.CanFocus; }
		}

		/// <summary>
		/// Makes the object the host's focused object, so the host's key messages reach it, and
		/// focuses the host. Returns whether the object is now the focused object of a focused
		/// host.
		/// </summary>
		public bool Focus()
		{
			IGraphicObjectContainer container = parent as IGraphicObjectContainer;
			if (CanFocus)
			{
				container.FocusedObject = this;
				parent.Focus();
			}
			return container != null && container.FocusedObject == this && parent.Focused;
		}

		#endregion

		#region Painting

		/// <summary>
		/// The number of LockWindowUpdate(true) calls not yet undone; Invalidate does nothing
		/// while it is above zero.
		/// </summary>
		[Browsable(false)]
		public int LockedUpdate
		{
			get { return lockedUpdate; }
		}

		/// <summary>
		/// Locks or unlocks repainting; the last unlock repaints the object, since what was
		/// skipped while locked is not replayed.
		/// </summary>
		public void LockWindowUpdate(bool lockUpdate)
		{
			if (lockUpdate)
			{
				lockedUpdate++;
			}
			else if (lockedUpdate > 0)
			{
				lockedUpdate--;
				if (lockedUpdate == 0) Invalidate();
			}
		}

		/// <summary>
		/// Asks the host to repaint the object's display area.
		/// </summary>
		public virtual void Invalidate()
		{
			if (parent != null && visible && lockedUpdate == 0)
			{
				Rectangle rect = Rectangle.Round(MaxDisplayBounds);
				rect.Inflate(1, 1);
				parent.Invalidate(rect);
			}
		}

		/// <summary>
		/// Paints the object with its origin at the client origin of args.
		/// </summary>
		public virtual void PaintWindow(SkinPaintEventArgs args)
		{
			OnPaint(new PaintEventArgs(args.Graphics, args.ClipRectangle));
		}

		public void PaintWindow(IntPtr hdc)
		{
			using (SkinPaintEventArgs args = new SkinPaintEventArgs(hdc, Rectangle.Round(ClientRectangle)))
			{
				PaintWindow(args);
			}
		}

		protected virtual void OnPaint(PaintEventArgs e)
		{
		}

		#endregion

		#region Messages

		public IntPtr Perform(int msg, IntPtr wParam, IntPtr lParam)
		{
			Message m = Message.Create(parent != null ? parent.ContainerHandle : IntPtr.Zero, msg, wParam, lParam);
			Perform(ref m);
			return m.Result;
		}

		public void Perform(ref Message m)
		{
			WndProc(ref m);
		}

		/// <summary>
		/// Turns the host's messages into the On* calls. Mouse coordinates in LParam are relative
		/// to the object; hover and leave come from the host's hover tracking. A handled key gives
		/// a Result of 1.
		/// </summary>
		protected virtual void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case WM_MOUSEMOVE:
					OnMouseMove(MouseArgs(ref m, Control.MouseButtons, 0));
					break;
				case WM_LBUTTONDOWN:
					OnMouseDown(MouseArgs(ref m, MouseButtons.Left, 1));
					break;
				case WM_LBUTTONDBLCLK:
					OnMouseDown(MouseArgs(ref m, MouseButtons.Left, 2));
					break;
				case WM_RBUTTONDOWN:
					OnMouseDown(MouseArgs(ref m, MouseButtons.Right, 1));
					break;
				case WM_RBUTTONDBLCLK:
					OnMouseDown(MouseArgs(ref m, MouseButtons.Right, 2));
					break;
				case WM_MBUTTONDOWN:
					OnMouseDown(MouseArgs(ref m, MouseButtons.Middle, 1));
					break;
				case WM_MBUTTONDBLCLK:
					OnMouseDown(MouseArgs(ref m, MouseButtons.Middle, 2));
					break;
				case WM_LBUTTONUP:
					OnMouseUp(MouseArgs(ref m, MouseButtons.Left, 1));
					break;
				case WM_RBUTTONUP:
					OnMouseUp(MouseArgs(ref m, MouseButtons.Right, 1));
					break;
				case WM_MBUTTONUP:
					OnMouseUp(MouseArgs(ref m, MouseButtons.Middle, 1));
					break;
				case WM_MOUSEHOVER:
					OnMouseEnter(EventArgs.Empty);
					break;
				case WM_MOUSELEAVE:
					OnMouseLeave(EventArgs.Empty);
					break;
				case WM_KEYDOWN:
				case WM_SYSKEYDOWN:
				{
					KeyEventArgs e = new KeyEventArgs((Keys)(int)(long)m.WParam | Control.ModifierKeys);
					OnKeyDown(e);
					m.Result = e.Handled ? (IntPtr)1 : IntPtr.Zero;
					break;
				}
				case WM_KEYUP:
				case WM_SYSKEYUP:
				{
					KeyEventArgs e = new KeyEventArgs((Keys)(int)(long)m.WParam | Control.ModifierKeys);
					OnKeyUp(e);
					m.Result = e.Handled ? (IntPtr)1 : IntPtr.Zero;
					break;
				}
			}
		}

		private static MouseEventArgs MouseArgs(ref Message m, MouseButtons button, int clicks)
		{
			return new MouseEventArgs(button, clicks,
				Win32NativeMethods.Util.SignedLOWORD(m.LParam),
				Win32NativeMethods.Util.SignedHIWORD(m.LParam), 0);
		}

		protected virtual void OnMouseDown(MouseEventArgs e)
		{
		}

		protected virtual void OnMouseMove(MouseEventArgs e)
		{
		}

		protected virtual void OnMouseUp(MouseEventArgs e)
		{
		}

		protected virtual void OnMouseEnter(EventArgs e)
		{
		}

		protected virtual void OnMouseLeave(EventArgs e)
		{
		}

		protected virtual void OnKeyDown(KeyEventArgs e)
		{
		}

		protected virtual void OnKeyUp(KeyEventArgs e)
		{
		}

		#endregion
	}
}
