/*
 * Animates showing or hiding a SkinForm by capturing its image into an off-screen 32-bit buffer
 * and repainting that image frame by frame as a layered window. AnimateWindow drives the flow. It
 * derives a speed curve if one is set, then calls Init to capture the form, pick the target window
 * and save regions. It then loops on a Stopwatch, calling one painter per animation type with a
 * progress fraction. Finally it calls CleanUp to restore regions and the layered style and dispose
 * the buffers. The painters share formBounds, screenBounds, formBuffer, sceneBuffer,
 * targetFormHandle and formAlpha, so Init must run before any of them.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DORLAVIO.GDI;
using System.Runtime.InteropServices;
using System.Threading;

namespace DORLAVIO.Forms
{
	/// <summary>
	/// 窗口动画器基类
	/// </summary>
	public class SkinFormAnimator
	{
		/// <summary>
		/// Minimum frame time in milliseconds: the loop in AnimateWindow sleeps away the rest of
		/// any shorter frame, and ShakeWindow also divides the form size by it to cap the shake
		/// inset.
		/// </summary>
		protected const int OneFrame = 10;

		protected SkinForm form;
		protected Rectangle formBounds;
		protected Rectangle screenBounds;
		/// <summary>
		/// Captured image of the whole form at formBounds size, filled by InitFormBuffer and
		/// disposed in CleanUp.
		/// </summary>
		protected BufferedDeviceContext formBuffer;
		/// <summary>
		/// Scratch buffer for compositing before rendering; Init creates it only for AeroShake
		/// (screen size) and Wipe (form size).
		/// </summary>
		protected BufferedDeviceContext sceneBuffer;

		/// <summary>
		/// GDI region copied from the window by SaveWindowRegion; it is zeroed without DeleteObject
		/// after SetWindowRgn hands it back, because the system then owns it.
		/// </summary>
		protected IntPtr saveWindowRgn;
		protected Region saveFormRegion;
		protected SkinForm sceneForm;
		/// <summary>
		/// Window that receives the layered updates: the form itself, or sceneForm when a
		/// non-layerable form is being shown.
		/// </summary>
		protected IntPtr targetFormHandle;
		/// <summary>
		/// Form opacity scaled to 0..255 and truncated, e.g. Opacity 0.5 gives 127.
		/// </summary>
		protected byte formAlpha;
		/// <summary>
		/// Set by Init when it adds WS_EX_LAYERED to a hiding form, so CleanUp knows to remove that
		/// style again.
		/// </summary>
		protected bool changedLayeredWindow;
		private bool showWithoutActivation;

		/// <summary>
		/// Both NaN means linear progress; if one is set, AnimateWindow derives the other so
		/// progress reaches exactly 1 at the end of the duration.
		/// </summary>
		protected double initialSpeed = Double.NaN;
		protected double speedAcc = Double.NaN;

		/// <summary>
		/// 初始化SkinFormAnimator类的新实例
		/// </summary>
		/// <param name="form">应用动画的窗口</param>
		public SkinFormAnimator(SkinForm form)
		{
			this.form = form;
			this.formAlpha = (byte)(form.Opacity * 0xFF);
		}

		/// <summary>
		/// 计算动画完成百分比
		/// </summary>
		/// <param name="elapsed">动画已消耗的时间</param>
		/// <param name="duration">动画的持续时间</param>
		protected virtual double CalcProcessPercent(long elapsed, long duration)
		{
			double percent = Double.NaN;

			// Uses distance under constant acceleration, v0*t + a*t²/2. With duration 200,
			// initialSpeed 0 gives speedAcc 0.00005, so t=100 yields 0.25 and t=200 yields 1. The
			// linear branch would give 0.5 at t=100.
			if(!Double.IsNaN(initialSpeed) || !Double.IsNaN(speedAcc))
			{
				percent = initialSpeed * elapsed + speedAcc * elapsed * elapsed / 2;
			}
			else
			{
				percent = (double)elapsed / duration;
			}

			// Progress is capped at 1 so painters never draw past the final state; only the upper
			// bound is limited.
			if(!(percent > 1))
			{
				return percent;
			}
			else
			{
				return 1;
			}
		}

		/// <summary>
		/// Releases both saved copies from an earlier save so SaveWindowRegion can start from empty
		/// fields.
		/// </summary>
		private void DisposeSavedWindowRegions()
		{
			if(saveFormRegion != null)
			{
				saveFormRegion.Dispose();
				saveFormRegion = null;
			}

			if(saveWindowRgn != IntPtr.Zero)
			{
				Win32NativeMethods.DeleteObject(new HandleRef(null, saveWindowRgn));
				saveWindowRgn = IntPtr.Zero;
			}
		}

		/// <summary>
		/// 保存窗口区域
		/// </summary>
		protected void SaveWindowRegion()
		{
			DisposeSavedWindowRegions();

			HandleRef formHRef = new HandleRef(form, form.Handle);

			saveWindowRgn = IntPtr.Zero;
			// A clone is kept because form.Region is cleared next; clearing the region lets the
			// animation paint the full rectangle.
			saveFormRegion = form.Region;

			if(saveFormRegion != null)
			{
				saveFormRegion = saveFormRegion.Clone();
				form.Region = null;
			}

			// GetWindowRgn copies into an existing region, so an empty one is created first as the
			// destination.
			saveWindowRgn = Win32NativeMethods.CreateRectRgn(0, 0, 0, 0);
			int result = Win32NativeMethods.GetWindowRgn(formHRef, new HandleRef(null, saveWindowRgn));

			//SIMPLEREGION、COMPLEXREGION
			if(result > 1)
			{
				Win32NativeMethods.SetWindowRgn(formHRef, Win32NativeMethods.NullHandleRef, false);
			}
			else
			{
				// ERROR or NULLREGION: there is nothing to restore, so the temporary handle is
				// deleted and the field zeroed, and RestoreWindowRegion skips it.
				Win32NativeMethods.DeleteObject(new HandleRef(null, saveWindowRgn));
				saveWindowRgn = IntPtr.Zero;
			}
		}

		/// <summary>
		/// 恢复窗口区域
		/// </summary>
		protected void RestoreWindowRegion()
		{
			if(saveWindowRgn != IntPtr.Zero)
			{
				// Gives the saved GDI region back to the window; the field is cleared only, not
				// deleted, since the window now owns it.
				HandleRef formHRef = new HandleRef(form, form.Handle);
				HandleRef rgnHRef = new HandleRef(null, saveWindowRgn);

				Win32NativeMethods.SetWindowRgn(formHRef, rgnHRef, false);
				saveWindowRgn = IntPtr.Zero;
			}

			if(saveFormRegion != null)
			{
				form.Region = saveFormRegion;
			}
		}

		/// <summary>
		/// 创建临时窗口
		/// </summary>
		protected void InitSceneForm()
		{
			// Created once per animation and sized from formBounds, so InitFormBuffer must have
			// run first.
			if(sceneForm == null)
			{
				sceneForm = new SkinForm();
				sceneForm.SkinEnabled = false;
				sceneForm.ClearAllTransitions();
				sceneForm.AllowTransparency = true;
				sceneForm.ShowInTaskbar = false;
				sceneForm.ShowIcon = false;
				sceneForm.FormBorderStyle = FormBorderStyle.None;
				sceneForm.Bounds = formBounds;
				sceneForm.SetWindowTransitionsForeDisabled(true);

				HandleRef sceneFormHRef = new HandleRef(sceneForm, sceneForm.Handle);
				HandleRef formHRef = new HandleRef(form, form.Handle);

				// Clears any window region so the layered content is not clipped.
				Win32NativeMethods.SetWindowRgn(sceneFormHRef, Win32NativeMethods.NullHandleRef, false);

				// Makes the form the owner of the scene window, which keeps the scene window above
				// the form in z-order.
				Win32NativeMethods.SetWindowLong(sceneFormHRef, Win32NativeMethods.GWL_HWNDPARENT, formHRef);
				sceneForm.ShowWindowWithNoRepaint(true, formHRef, false);
			}
		}

		/// <summary>
		/// 销毁临时窗口
		/// </summary>
		protected void FreeSceneForm()
		{
			if(sceneForm != null)
			{
				// Hides the scene window without repaint only when the form allows transparency,
				// then disposes it; the null keeps InitSceneForm able to build a new one.
				if(form.AllowTransparency)
				{
					sceneForm.ShowWindowNoRepaint(false, false);
				}
				sceneForm.Dispose();
				sceneForm = null;
			}
		}

		/// <summary>
		/// 初始化动画
		/// </summary>
		/// <param name="action">动画操作类型</param>
		/// <param name="type">动画类型</param>
		protected virtual void Init(WindowAnimateAction action, WindowAnimateType type)
		{
			// screenBounds is used by FlyWindow for off-screen start and end points and by
			// AeroShake to size the scene buffer.
			Screen screen = Screen.FromControl(form);
			screenBounds = screen.Bounds;

			// Captures the form and sets formBounds; InitSceneForm below relies on formBounds
			// already being set.
			InitFormBuffer(type);

			targetFormHandle = form.Handle;
			HandleRef formHRef = new HandleRef(form, form.Handle);

			// A form that cannot be layered is not animated directly when showing: a borderless
			// owned scene window carries the frames, and AnimateWindow shows the real form only
			// after the loop.
			if(action == WindowAnimateAction.Show && !form.ActualAllowTransparency)
			{
				InitSceneForm();
				targetFormHandle = sceneForm.Handle;
			}

			// Hiding a non-transparent form: its current image is first pushed to the target, the
			// form is made layered with alpha 0, and after one frame's wait it is hidden;
			// changedLayeredWindow lets CleanUp strip the style afterwards.
			if(!form.AllowTransparency && action == WindowAnimateAction.Hide)
			{
				if(Win32NativeMethods.IsWindowVisible(formHRef))
				{
					formBuffer.RenderLayeredWindow(targetFormHandle, formBounds, formAlpha);
				}
				changedLayeredWindow = true;
				int exstyle = (int)Win32NativeMethods.GetWindowLong(formHRef, Win32NativeMethods.GWL_EXSTYLE);
				Win32NativeMethods.SetWindowLong(formHRef, Win32NativeMethods.GWL_EXSTYLE, new HandleRef(null, new IntPtr(exstyle | Win32NativeMethods.WS_EX_LAYERED)));
				Win32NativeMethods.SetLayeredWindowAttributes(formHRef, 0, 0, Win32NativeMethods.LWA_ALPHA);
				Thread.Sleep(OneFrame);
				form.ShowWindowNoRepaint(false, false);
			}

			// For Blend, Show starts from a fully transparent first image, while Hide of a
			// non-transparent form starts from the captured image at full formAlpha.
			if(type == WindowAnimateType.Blend)
			{
				switch(action)
				{
					case WindowAnimateAction.Show:
						formBuffer.RenderLayeredWindow(targetFormHandle, formBounds, 0);
						break;
					case WindowAnimateAction.Hide:
						if(form.AllowTransparency)
						{
							//no need to change layeredWindow
						}
						else
						{
							formBuffer.RenderLayeredWindow(targetFormHandle, formBounds, formAlpha);
						}
						break;
				}
			}
			else
			{
				if(form.AllowTransparency)
				{
					// Non-blend painters render sub-rectangles of the full bounds, so regions are
					// removed here and restored in CleanUp.
					SaveWindowRegion();
				}
			}

			switch(type)
			{
				case WindowAnimateType.AeroShake:
					InitSceneBuffer(screenBounds.Size);
					break;
				case WindowAnimateType.Wipe:
					InitSceneBuffer(formBounds.Size);
					break;
				default:
					break;
			}
		}

		protected virtual void InitFormBuffer(WindowAnimateType type)
		{
			// formBounds is snapshotted here and reused by every frame, so moving or resizing the
			// form during the animation is not reflected.
			formBounds = form.Bounds;
			Rectangle bufferRect = new Rectangle(0, 0, formBounds.Width, formBounds.Height);

			formBuffer = new BufferedDeviceContext(IntPtr.Zero, bufferRect, DORLAVIO.GDI.GDIPixelFormat.Format32bppArgb, false);
			if(!form.AllowTransparency)
			{
				formBuffer.DC.RenderTransparency = false;
				formBuffer.DC.TextRenderingHint = form.TextRenderingHint;
			}

			// Captures the form into a buffer whose origin is 0,0 and whose size matches the form.
			PrintWindowToBuffer(formBuffer);
		}

		protected void InitSceneBuffer(Size sceneSize)
		{
			if(sceneBuffer == null)
			{
				sceneBuffer = new BufferedDeviceContext(IntPtr.Zero, new Rectangle(0, 0, sceneSize.Width, sceneSize.Height), DORLAVIO.GDI.GDIPixelFormat.Format32bppArgb, false);
			}
		}

		protected void PrintWindowToBuffer(BufferedDeviceContext buffer)
		{
			if(!form.AllowTransparency)
			{
				// For opaque forms the fill and the ReplaceAlpha call after printing bracket
				// PrintWindow; the order matters because ReplaceAlpha must run on the printed
				// pixels.
				buffer.Bitmap.FillColor(Color.FromArgb(1, Color.Black)); //输出画面为32位argb，需要进行alpha修正
			}

			form.PrintWindow(buffer.Handle, new Rectangle(0, 0, form.Width, form.Height));

			if(!form.AllowTransparency)
			{
				buffer.Bitmap.ReplaceAlpha(1, 0, 0xFF);
			}
		}

		protected virtual void RestoreLayeredWindow()
		{
			HandleRef formHRef = new HandleRef(form, form.Handle);
			int exstyle = (int)Win32NativeMethods.GetWindowLong(formHRef, Win32NativeMethods.GWL_EXSTYLE);

			// Clears only the WS_EX_LAYERED bit and keeps every other extended style.
			Win32NativeMethods.SetWindowLong(formHRef, Win32NativeMethods.GWL_EXSTYLE, new HandleRef(null, new IntPtr(exstyle & ~Win32NativeMethods.WS_EX_LAYERED)));
		}

		protected virtual void CleanUp(WindowAnimateAction action, WindowAnimateType type)
		{
			// Regions come back before the final paint so the restored shape applies to it.
			RestoreWindowRegion();

			if(changedLayeredWindow)
			{
				RestoreLayeredWindow();
			}

			if(action == WindowAnimateAction.Show)
			{
				// Final Show frame: a layered form gets the buffer at formAlpha; otherwise the
				// buffer is drawn into the window DC, which covers the non-client area just as the
				// full-bounds buffer does.
				if(form.AllowTransparency)
				{
					formBuffer.RenderLayeredWindow(form.Handle, formBounds, formAlpha);
				}
				else
				{
					HandleRef formHRef = new HandleRef(form, form.Handle);
					IntPtr hDC = Win32NativeMethods.GetWindowDC(formHRef);
					formBuffer.Render(hDC);
					Win32NativeMethods.ReleaseDC(formHRef, new HandleRef(null, hDC));
				}
			}

			FreeSceneForm();

			// Buffers are nulled after disposal because InitSceneBuffer only creates one when the
			// field is null.
			if(sceneBuffer != null)
			{
				sceneBuffer.Dispose();
				sceneBuffer = null;
			}

			if(formBuffer != null)
			{
				formBuffer.Dispose();
				formBuffer = null;
			}
		}

		private void BlendWindow(WindowAnimateAction action, double processPercent)
		{
			byte alpha;

			if(action == WindowAnimateAction.Show)
			{
				// With formAlpha 255 and progress 0.4, Show gives alpha 102 and Hide gives 153.
				alpha = (byte)Math.Round(formAlpha * processPercent);
			}
			else
			{
				alpha = (byte)Math.Round(formAlpha * (1 - processPercent));
			}

			Win32NativeMethods.BLENDFUNCTION blend = Win32NativeMethods.BLENDFUNCTION.GetBlend(alpha);
			// Null source DC and positions with ULW_ALPHA change only the window's alpha and keep
			// the content drawn in the previous frame.
			Win32NativeMethods.UpdateLayeredWindow(this.targetFormHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero,
				IntPtr.Zero, IntPtr.Zero, 0,
				ref blend, Win32NativeMethods.ULW_ALPHA);
		}

		private void SlideWindow(WindowAnimateAction action, WindowAnimateDirection dir, double processPercent)
		{
			Rectangle uiRect = this.formBounds;
			Point uiPoint = Point.Empty;

			switch(dir)
			{
				// Slides the image in from the left edge. For width 400 and progress 0.25, left is
				// 100: the visible strip is 100 px at the form's left, showing the image from
				// source X 300, so its right part appears first.
				case WindowAnimateDirection.Left:
					int left;
					if(action == WindowAnimateAction.Show)
					{
						left = (int)Math.Round(this.formBounds.Width * processPercent);
					}
					else
					{
						left = (int)Math.Round(this.formBounds.Width * (1 - processPercent));
					}
					uiRect.Width = left;
					uiPoint.X += (this.formBounds.Width - left);
					break;

				// The strip is anchored at the form's right edge with source X 0, so the image's
				// left part enters first.
				case WindowAnimateDirection.Right:
					int right;
					if(action == WindowAnimateAction.Show)
					{
						right = (int)Math.Round(this.formBounds.Width * processPercent);
					}
					else
					{
						right = (int)Math.Round(this.formBounds.Width * (1 - processPercent));
					}
					uiRect.X = this.formBounds.Right - right;
					uiRect.Width = right;
					break;

				case WindowAnimateDirection.Top:
					int top;
					if(action == WindowAnimateAction.Show)
					{
						top = (int)Math.Round(this.formBounds.Height * processPercent);
					}
					else
					{
						top = (int)Math.Round(this.formBounds.Height * (1 - processPercent));
					}
					uiRect.Height = top;
					uiPoint.Y += (this.formBounds.Height - top);
					break;

				case WindowAnimateDirection.Bottom:
					int bottom;
					if(action == WindowAnimateAction.Show)
					{
						bottom = (int)Math.Round(this.formBounds.Height * processPercent);
					}
					else
					{
						bottom = (int)Math.Round(this.formBounds.Height * (1 - processPercent));
					}
					uiRect.Y = this.formBounds.Bottom - bottom;
					uiRect.Height = bottom;
					break;
			}

			// uiRect is the on-screen window rectangle and uiPoint is the offset into formBuffer
			// where copying starts.
			this.formBuffer.RenderLayeredWindow(this.targetFormHandle, uiRect, uiPoint, this.formAlpha);
		}

		private void BoxWindow(WindowAnimateAction action, double processPercent)
		{
			Rectangle uiRect = this.formBounds;

			int width;
			int height;
			if(action == WindowAnimateAction.Show)
			{
				width = (int)Math.Round(processPercent * this.formBounds.Width);
				height = (int)Math.Round(processPercent * this.formBounds.Height);
			}
			else
			{
				width = (int)Math.Round((1 - processPercent) * this.formBounds.Width);
				height = (int)Math.Round((1 - processPercent) * this.formBounds.Height);
			}
			// Centres the scaled rectangle. For 400x300 at progress 0.5, the size is 200x150 at
			// offset (100,75), and the same offset is used as the source, so the centre of the
			// image stays in place.
			uiRect.X = this.formBounds.X + (int)Math.Round((this.formBounds.Width - width) / 2.0);
			uiRect.Y = this.formBounds.Y + (int)Math.Round((this.formBounds.Height - height) / 2.0);
			uiRect.Width = width;
			uiRect.Height = height;

			Point uiPoint = new Point(uiRect.X - this.formBounds.X, uiRect.Y - this.formBounds.Y);

			this.formBuffer.RenderLayeredWindow(this.targetFormHandle, uiRect, uiPoint, this.formAlpha);
		}

		private void FlyWindow(WindowAnimateAction action, WindowAnimateDirection dir, double processPercent)
		{
			Rectangle uiRect = this.formBounds;
			Point uiPoint = Point.Empty;

			int pos = 0;
			switch(dir)
			{
				case WindowAnimateDirection.Left:
					// The whole image travels the distance from the screen edge past the form.
					// With screen left 0, form X 100 and width 300, pos is 400: Show moves X from
					// -300 at progress 0 to 100 at 1, and Hide reverses that.
					pos = this.formBounds.Right - this.screenBounds.Left;

					if(action == WindowAnimateAction.Show)
					{
						uiRect.X = this.screenBounds.Left - this.formBounds.Width + (int)Math.Round(pos * processPercent);
					}
					else
					{
						uiRect.X = this.formBounds.Left - (int)Math.Round(pos * processPercent);
					}
					break;

				case WindowAnimateDirection.Right:
					// Show starts at the screen's right edge and ends at screen.Right - pos, which
					// equals formBounds.Left.
					pos = this.screenBounds.Right - this.formBounds.Left;

					if(action == WindowAnimateAction.Show)
					{
						uiRect.X = this.screenBounds.Right - (int)Math.Round(pos * processPercent);
					}
					else
					{
						uiRect.X = uiRect.Left + (int)Math.Round(pos * processPercent);
					}
					break;

				case WindowAnimateDirection.Top:
					pos = this.formBounds.Bottom - this.screenBounds.Top;

					if(action == WindowAnimateAction.Show)
					{
						uiRect.Y = this.screenBounds.Top - this.formBounds.Height + (int)Math.Round(pos * processPercent);
					}
					else
					{
						uiRect.Y = uiRect.Top - (int)Math.Round(pos * processPercent);
					}
					break;

				case WindowAnimateDirection.Bottom:
					pos = this.screenBounds.Bottom - this.formBounds.Top;

					if(action == WindowAnimateAction.Show)
					{
						uiRect.Y = this.screenBounds.Bottom - (int)Math.Round(pos * processPercent);
					}
					else
					{
						uiRect.Y = this.formBounds.Top + (int)Math.Round(pos * processPercent);
					}
					break;
			}

			this.formBuffer.RenderLayeredWindow(this.targetFormHandle, uiRect, uiPoint, this.formAlpha);
		}

		private void WipeWindow(WindowAnimateAction action, WindowAnimateDirection dir, double processPercent)
		{
			Rectangle uiRect = this.formBounds;
			Point srcPoint = Point.Empty;
			Rectangle topRect = this.formBounds;
			Rectangle bottomRect = this.formBounds;
			Point topPoint = Point.Empty;
			Point bottomPoint = Point.Empty;
			bool isSplitWipe = false;

			switch(dir)
			{
				// Source point stays 0,0 here, so the left part of the image is revealed in place
				// as the width grows, and on Hide the width shrinks toward the left edge.
				case WindowAnimateDirection.Left:
					if(action == WindowAnimateAction.Show)
					{
						uiRect.Width = (int)Math.Round(this.formBounds.Width * processPercent);
					}
					else
					{
						uiRect.Width = this.formBounds.Width - (int)Math.Round(this.formBounds.Width * processPercent);
					}
					break;

				case WindowAnimateDirection.Right:
					if(action == WindowAnimateAction.Show)
					{
						uiRect.Width = (int)Math.Round(this.formBounds.Width * processPercent);
					}
					else
					{
						uiRect.Width = this.formBounds.Width - (int)Math.Round(this.formBounds.Width * processPercent);
					}
					// Anchored at the right edge with a matching source offset, so the image's
					// right part is revealed in place.
					uiRect.Location = new Point(this.formBounds.Right - uiRect.Width, this.formBounds.Y);
					srcPoint = new Point(this.formBounds.Width - uiRect.Width, 0);
					break;

				case WindowAnimateDirection.Top:
					if(action == WindowAnimateAction.Show)
					{
						uiRect.Height = (int)Math.Round(this.formBounds.Height * processPercent);
					}
					else
					{
						uiRect.Height = this.formBounds.Height - (int)Math.Round(this.formBounds.Height * processPercent);
					}
					break;

				case WindowAnimateDirection.Bottom:
					if(action == WindowAnimateAction.Show)
					{
						uiRect.Height = (int)Math.Round(this.formBounds.Height * processPercent);
					}
					else
					{
						uiRect.Height = this.formBounds.Height - (int)Math.Round(this.formBounds.Height * processPercent);
					}
					uiRect.Location = new Point(this.formBounds.X, this.formBounds.Bottom - uiRect.Height);
					srcPoint = new Point(0, this.formBounds.Height - uiRect.Height);
					break;

				// Split wipe: two strips, each half the height times progress. For height 300 at
				// progress 0.5, each is 75 px, and the bottom strip is copied from source Y 225.
				case WindowAnimateDirection.Vertical:
					isSplitWipe = true;

					if(action == WindowAnimateAction.Show)
					{
						topRect.Height = (int)Math.Round(this.formBounds.Height * processPercent / 2.0);
						bottomRect.Height = topRect.Height;
					}
					else
					{
						topRect.Height = (int)Math.Round((this.formBounds.Height - this.formBounds.Height * processPercent) / 2.0);
						bottomRect.Height = topRect.Height;
					}
					bottomRect.Y = this.formBounds.Bottom - topRect.Height;

					topPoint = Point.Empty;
					bottomPoint = new Point(0, this.formBounds.Height - topRect.Height);
					break;

				case WindowAnimateDirection.Horizontal:
					isSplitWipe = true;

					if(action == WindowAnimateAction.Show)
					{
						topRect.Width = (int)Math.Round(this.formBounds.Width * processPercent / 2.0);
						bottomRect.Width = topRect.Width;
					}
					else
					{
						topRect.Width = (int)Math.Round((this.formBounds.Width - this.formBounds.Width * processPercent) / 2.0);
						bottomRect.Width = topRect.Width;
					}
					bottomRect.X = this.formBounds.Right - topRect.Width;

					topPoint = Point.Empty;
					bottomPoint = new Point(this.formBounds.Width - topRect.Width, 0);
					break;
			}

			// Single-edge wipes render straight from formBuffer; split wipes are composited into
			// sceneBuffer first, because two separate areas must show in one frame.
			if(!isSplitWipe)
			{
				this.formBuffer.RenderLayeredWindow(this.targetFormHandle, uiRect, srcPoint, this.formAlpha);
			}
			else
			{
				Rectangle uiSize = new Rectangle(0, 0, uiRect.Width, uiRect.Height);

				// Each frame clears the form-sized area to fully transparent so strips from the
				// previous frame do not remain.
				this.sceneBuffer.Bitmap.FillColor(uiSize, Color.FromArgb(0, Color.Black));

				HandleRef srcHRef = new HandleRef(this.formBuffer, this.formBuffer.Handle);

				// Moves the strip rectangles from screen to buffer coordinates before blending
				// into sceneBuffer.
				topRect.Offset(-this.formBounds.X, -this.formBounds.Y);
				bottomRect.Offset(-this.formBounds.X, -this.formBounds.Y);

				this.sceneBuffer.DC.AlphaBlend(topRect, srcHRef, new Rectangle(topPoint, topRect.Size), 0, 0xFF, 0);
				this.sceneBuffer.DC.AlphaBlend(bottomRect, srcHRef, new Rectangle(bottomPoint, bottomRect.Size), 0, 0xFF, 0);

				// uiRect still spans the whole form here, and the cleared gap between the strips
				// stays transparent.
				this.sceneBuffer.RenderLayeredWindow(this.targetFormHandle, uiRect, Point.Empty, this.formAlpha);
			}
		}

		private void ShakeWindow(WindowAnimateAction action, double processPercent)
		{
			// Inset is 30 px, capped at a tenth of the width and of the height; a 200x150 form
			// gets 15.
			int shakesize = 30;
			if(form.Width / OneFrame < shakesize)
				shakesize = form.Width / OneFrame;
			if(form.Height / OneFrame < shakesize)
				shakesize = form.Height / OneFrame;
			Rectangle uiRect;
			byte alpha = 0xFF;
			
			// Show shrinks the inset from shakesize to 0 while alpha rises to formAlpha; Hide does
			// the reverse.
			if(action == WindowAnimateAction.Show)
			{
				int p = (int)Math.Round(shakesize - shakesize * processPercent);
				uiRect = this.formBounds;
				uiRect.Inflate(- p, - p);
				alpha = (byte)Math.Round(processPercent * formAlpha);
			}
			else
			{
				int p = (int)Math.Round(shakesize * processPercent);
				uiRect = this.formBounds;
				uiRect.Inflate(- p, - p);
				alpha = (byte)Math.Round(formAlpha * (1 - processPercent));
			}
			// AlphaBlend stretches the whole captured image into the inset size at the scene
			// buffer's origin, and that area is then rendered at uiRect.
			sceneBuffer.DC.AlphaBlend(new Rectangle(0, 0, uiRect.Width, uiRect.Height),
			                          new HandleRef(formBuffer, formBuffer.Handle),
				                      new Rectangle(0, 0, formBuffer.Width, formBuffer.Height),
				                      0, 0xFF, 0);
			sceneBuffer.RenderLayeredWindow(targetFormHandle, uiRect, alpha);
		}

		/// <summary>
		/// Hook for WindowAnimateType.Custom: it does nothing here and receives the same progress
		/// fraction as the built-in painters.
		/// </summary>
		protected virtual void CustomAnimateWindow(WindowAnimateAction action, WindowAnimateDirection dir, double processPercent)
		{
		}

		/// <summary>
		/// 开始动画。
		/// </summary>
		/// <param name="action">动画操作类型</param>
		/// <param name="duration">动画持续时间(ms)</param>
		/// <param name="type">动画类型</param>
		/// <param name="dir">动画方向</param>
		public void AnimateWindow(WindowAnimateAction action, int duration, WindowAnimateType type, WindowAnimateDirection dir)
		{
			// Default is treated as Blend.
			if(type == WindowAnimateType.Default)
			{
				type = WindowAnimateType.Blend;
			}

			// Hiding an already hidden window is skipped for Blend, Box, Slide and Wipe; Fly,
			// AeroShake and Custom still run.
			if(action == WindowAnimateAction.Hide && !Win32NativeMethods.IsWindowVisible(new HandleRef(this.form, this.form.Handle)))
			{
				switch(type)
				{
					case WindowAnimateType.Blend:
					case WindowAnimateType.Box:
					case WindowAnimateType.Slide:
					case WindowAnimateType.Wipe:
						return;
				}
			}

			// Window transitions stay disabled for the whole animation and are re-enabled in
			// finally, even if a step throws.
			this.form.SetWindowTransitionsForeDisabled(true);

			try
			{
				// Solves v0*D + a*D²/2 = 1 for the missing term. With D=200 and initialSpeed 0.01,
				// speedAcc is (2-4)/40000 = -0.00005, so progress decelerates to exactly 1.
				if(!Double.IsNaN(initialSpeed))
				{
					speedAcc = (2d - 2 * initialSpeed * duration) / (duration * duration);
				}
				else if(!Double.IsNaN(speedAcc))
				{
					initialSpeed = (1 - speedAcc * duration * duration / 2d) / duration;
				}

				this.Init(action, type);

				if(action == WindowAnimateAction.Show)
				{
					// With a scene window the form stays hidden until the animation ends;
					// otherwise it is shown now so its frames are visible.
					if(this.sceneForm == null)
					{
						this.form.ShowWindowWithRepaint(true, !ShowWithoutActivation);
					}
				}

				long totalElapsed = 0;
				Stopwatch watch = new Stopwatch();
				watch.Start();

				while(true)
				{
					// Progress uses the time recorded on the previous pass, clamped to duration,
					// so the first frame is drawn at 0 and the last at exactly 1.
					double processPercent = CalcProcessPercent(Math.Min(totalElapsed, duration), duration);

					long elapsedMilliseconds = watch.ElapsedMilliseconds;

					switch(type)
					{
						case WindowAnimateType.Blend:
							this.BlendWindow(action, processPercent);
							break;

						case WindowAnimateType.Slide:
							this.SlideWindow(action, dir, processPercent);
							break;

						case WindowAnimateType.Box:
							this.BoxWindow(action, processPercent);
							break;

						case WindowAnimateType.Fly:
							this.FlyWindow(action, dir, processPercent);
							break;

						case WindowAnimateType.AeroShake:
							this.ShakeWindow(action, processPercent);
							break;

						case WindowAnimateType.Wipe:
							this.WipeWindow(action, dir, processPercent);
							break;

						case WindowAnimateType.Custom:
							this.CustomAnimateWindow(action, dir, processPercent);
							break;
					}

					// The check comes after drawing, so the final frame at full progress is always
					// rendered before leaving the loop.
					if(totalElapsed >= duration)
					{
						break;
					}

					long elapsed = watch.ElapsedMilliseconds;
					long realElapsed = elapsed - totalElapsed;

					// Pads short frames: if a frame took 3 ms, the loop sleeps 7. totalElapsed
					// takes the time read before sleeping.
					if(realElapsed < OneFrame)
					{
						Thread.Sleep((int)(OneFrame - realElapsed));
					}

					totalElapsed = elapsed;
				}

				watch.Stop();

				if(action == WindowAnimateAction.Show)
				{
					// The real form is shown only now, and an opaque one is forced to paint before
					// CleanUp frees the scene window covering it.
					if(sceneForm != null)
					{
						this.form.ShowWindowWithRepaint(true, !ShowWithoutActivation);
						if(!form.AllowTransparency)
						{
							form.Update();
						}
					}
				}
				else if(action == WindowAnimateAction.Hide)
				{
					// Hides through SetWindowPos flags, so the window is not activated and the
					// z-order of it and its owner is unchanged.
					this.form.SetWindowPosFlags(this.form.Bounds, Win32NativeMethods.SWP_NOACTIVATE | Win32NativeMethods.SWP_NOZORDER | Win32NativeMethods.SWP_HIDEWINDOW | Win32NativeMethods.SWP_NOOWNERZORDER);
				}

				this.CleanUp(action, type);
			}
			finally
			{
				this.form.SetWindowTransitionsForeDisabled(false);
			}
		}

		/// <summary>
		/// When true, AnimateWindow shows the form without activating it; it is read at show time,
		/// so set it before calling AnimateWindow.
		/// </summary>
		public bool ShowWithoutActivation
		{
			get { return showWithoutActivation; }
			set { showWithoutActivation = value; }
		}
	}
}
