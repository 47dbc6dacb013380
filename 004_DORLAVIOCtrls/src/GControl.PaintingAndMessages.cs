/*
 * Paints a windowless drawn control and routes window messages to it. PaintControl clips and
 * shifts the DC to the control's destination. It then takes one of three paths: it reuses the
 * stored bitmap cache, it paints straight onto the DC when the control is fully opaque and
 * untransformed, or it paints into an off-screen BufferedDeviceContext and blits that back with
 * opacity and transform, possibly keeping the bitmap as the new cache. Both painting paths run
 * through PaintWithEffect, which hands off to a Renderer or to InternalPaintWindow, where hot-fade
 * buffering wraps PaintWindow. Messages enter through Perform, which lets OnWindowProc act before
 * WndProc, child dispatch and the per-message handlers in DefWndProc.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DORLAVIO.Forms;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls
{
	/// <summary>
	/// GControl 是绘图控件的基础.
	/// </summary>
	public partial class GControl
	{
		/// <summary>
		/// 对控件绘制边界区域进行对父容器的控件可视区域进行裁剪.
		/// </summary>
		/// <param name="rect">边界区域.</param>
		protected void IntersectParentClipRect(ref Rectangle rect)
		{
			// Clips first to the control's own bounds, so the result never reaches past
			// 0,0,Width,Height in control coordinates.
			rect.Intersect(new Rectangle(0, 0, Width, Height));

			IGControlContainer container = Parent;
			// offset is this control's origin in the current container's coordinates. Each
			// container's client rectangle is shifted by minus that offset into this control's
			// space. Example: a control at (10,5) inside a client area of (0,0,100,50) gets
			// (-10,-5,100,50), which limits rect to x < 90 and y < 45.
			Point offset = PointToParent(Point.Empty);

			// The walk ends at the top of the tree, or as soon as nothing is left visible.
			while (container != null && !rect.IsEmpty)
			{
				Rectangle clientRect = container.ClientRectangle;
				clientRect.Offset(-offset.X, -offset.Y);
				rect.Intersect(clientRect);
				// Carries the offset up one level, so the next ancestor's client area is shifted
				// by the control's position in that ancestor.
				offset = container.PointToParent(offset);
				// The `as` cast ends the walk when a parent is not an IGControlContainer.
				container = container.Parent as IGControlContainer;
			}
		}

		/// <summary>
		/// 使用Cache的绘图.
		/// </summary>
		/// <param name="args">绘制参数.</param>
		/// <param name="renderDestRect">渲染区域.</param>
		/// <param name="clipRectangle">控件客户区域.</param>
		/// <param name="forceGdiPlusRender">强制用GDI+绘制.</param>
		/// <returns>是否使用缓存完成绘制.</returns>
		private bool PaintWithBitmapCache(SkinPaintEventArgs args, Rectangle renderDestRect, Rectangle clipRectangle,
			bool forceGdiPlusRender)
		{
			// With no cache this returns false, and PaintControl goes on to paint the control in
			// full.
			GControlBitmapCache cache = BitmapCache;

			if (cache != null)
			{
				bool haveTransform = HasTransform;
				double rotation = Rotation;
				double opacity = Opacity;
				// Only a transform with rotation exactly 90, 180 or 270 stays on GDI. Any other
				// transform goes through GDI+, including rotation 0 combined with some other
				// transform, as do the forced and cache-required cases. For example, rotation 45
				// uses GDI+, while 180 uses GDI with the matrix.
				bool useGdiPlusPaint = forceGdiPlusRender || cache.NeedUseGDIPlusRender ||
					(haveTransform && rotation != 90D && rotation != 180D && rotation != 270D);

				Matrix matrix = null;
				if (haveTransform)
				{
					matrix = Transform.Matrix;
				}

				// Three blit paths: plain GDI with opacity, GDI+ with an optional matrix, or GDI
				// with a right-angle matrix.
				if (!haveTransform && !useGdiPlusPaint)
				{
					cache.Render(args.DC, renderDestRect, opacity);
				}
				else if (useGdiPlusPaint)
				{
					cache.Render(args.Graphics, renderDestRect, opacity, matrix);
				}
				else
				{
					cache.Render(args.DC, renderDestRect, opacity, matrix);
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 使用不需要做Opacity,Transform,BufferedPaint的绘制.
		/// </summary>
		/// <param name="args"></param>
		/// <param name="destRect"></param>
		/// <param name="clipRectangle"></param>
		private void PaintAsOpaque(SkinPaintEventArgs args, Rectangle destRect, Rectangle clipRectangle)
		{
			using (SkinPaintEventArgs newArgs = new SkinPaintEventArgs(args, clipRectangle))
			{
				// 更新TextRenderingHint
				TextRenderingHint textRendingHint = args.TextRenderingHint;
				TextRenderingHint thisTextRenderingHint = this.TextRenderingHint;
				// A zero hint (SystemDefault) means the control has no hint of its own, so the
				// inherited one is kept.
				if (thisTextRenderingHint != 0)
				{
					// The override is placed on the caller's args only for the duration of
					// PaintWithEffect and is restored right after it.
					args.TextRenderingHint = thisTextRenderingHint;
				}

				// 直接绘图
				PaintWithEffect(newArgs);
				args.TextRenderingHint = textRendingHint;

				// If painting flagged the alpha channel as damaged, it is repaired over destRect
				// only, and the flag is cleared so the repair is not done twice.
				if (newArgs.NeedFixAlpha)
				{
					newArgs.FixAlphaChannel(destRect);
					newArgs.NeedFixAlpha = false;
				}
			}
		}

		/// <summary>
		/// 通过BufferedPaint绘图.
		/// </summary>
		/// <param name="args">绘图参数.</param>
		/// <param name="destRect">目标区域(当前区域).</param>
		/// <param name="renderDestRect">渲染区域.</param>
		/// <param name="clipRectangle">控件客户区域.</param>
		/// <param name="forceUseBitmapCache">强制启用BitmapCache.</param>
		private void BufferedPaint(SkinPaintEventArgs args, Rectangle destRect, Rectangle renderDestRect,
			Rectangle clipRectangle, bool forceUseBitmapCache)
		{
			// 判断是否需要GDIPlus绘图
			bool haveTransform = HasTransform;
			double rotation = Rotation;
			// Uses the same right-angle rule as PaintWithBitmapCache to choose between GDI and
			// GDI+ for the final blit.
			bool useGdiPlusPaint = haveTransform && rotation != 90D && rotation != 180D && rotation != 270D;

			// 如果使用变形
			Matrix matrix = null;
			if (haveTransform)
			{
				matrix = Transform.Matrix;
			}

			// 获取填充色
			Color fillColor;
			// A forced cache is filled with black. Otherwise the buffer is filled with the
			// container's back colour when that colour is set and not fully transparent, and with
			// white when it is not.
			if (forceUseBitmapCache)
			{
				fillColor = Color.Black;
			}
			else
			{
				Color parentBackColor = ContainerBackColor;
				if (!parentBackColor.IsEmpty && parentBackColor.A > 0)
				{
					fillColor = parentBackColor;
				}
				else
				{
					fillColor = Color.White;
				}
			}
			// Only the RGB bits are tested; alpha is ignored. Any non-black fill forces a GDI+
			// blit. Example: white gives 0xFFFFFF, which is not 0, so GDI+ is used; black gives 0,
			// so GDI stays possible.
			if ((fillColor.ToArgb() & 0xFFFFFF) != 0)
				useGdiPlusPaint = true;

			// 创建BufferedDeviceContext
			using (BufferedDeviceContext cdc = new BufferedDeviceContext(args.DC, renderDestRect,
				GDIPixelFormat.Format32bppARGBPremultiplied, true, fillColor))
			{
				// 执行绘图
				try
				{
					// 设置透明输出
					cdc.DC.RenderTransparency |= args.RenderTransparency;

					// Order of precedence for the text hint: the control's own hint, then whatever
					// the buffer DC already has, then the caller's hint.
					TextRenderingHint hint = TextRenderingHint;
					if (hint != 0)
						cdc.DC.TextRenderingHint = hint;
					else if (cdc.DC.TextRenderingHint == 0)
						cdc.DC.TextRenderingHint = args.TextRenderingHint;

					// 使用新的DC绘图
					using (SkinPaintEventArgs newArgs = new SkinPaintEventArgs(cdc.DC, renderDestRect))
					{
						// Copies DisableHotFade across so the inner paint respects a fade that is
						// already buffering.
						newArgs.DisableHotFade = args.DisableHotFade;

						PaintWithEffect(newArgs);

						// BeginFadePaint sets DisableBitmapCache while a buffered fade runs. A
						// forced cache is then dropped, although UseBitmapCache can still keep
						// one.
						if (newArgs.DisableBitmapCache)
						{
							forceUseBitmapCache = false;
						}
					}
				}
				finally
				{
					// 恢复Alpha通道
					cdc.RestoreAlphaChannel();

					// 使用新的DC进行贴图
					if (!haveTransform)
					{
						// The blit happens in finally, so whatever was drawn reaches the target
						// even if painting threw. The exception still propagates to PaintControl's
						// catch. After the blit, the buffer's bitmap replaces BitmapCache,
						// together with the fill colour, when caching is forced or enabled.
						if (useGdiPlusPaint)
						{
							// 使用GDI+进行非透明贴图
							cdc.Render(args.Graphics, Opacity, null);
						}
						else
						{
							// 使用速度较快的GDI进行非透明贴图
							cdc.Render(args.HDC, OpacityAsByte);
						}
					}
					else
					{
						// With a transform, the matrix goes to GDI+ for arbitrary angles, or to
						// the DC render for right angles.
						if (useGdiPlusPaint)
						{
							// 使用GDI+进行透明贴图
							cdc.Render(args.Graphics, Opacity, matrix);
						}
						else
						{
							// 使用速度较快的GDI进行透明贴图
							cdc.Render(args.DC, Opacity, matrix);
						}
					}

					// 保存BitmapCache
					if (forceUseBitmapCache || UseBitmapCache)
					{
						// Bitmap被GControlBitmapCache接管
						BitmapCache = new GControlBitmapCache(this, cdc.ReleaseBitmap(), fillColor);
					}
				}
			}
		}

		/// <summary>
		/// 绘制背景、子控件和边框.
		/// </summary>
		/// <param name="args">绘制参数.</param>
		/// <param name="destRect">显示区域.</param>
		/// <param name="clipRectangle">需要绘制的偏移区域.</param>
		public void PaintControl(SkinPaintEventArgs args, Rectangle destRect, Rectangle clipRectangle)
		{
			// Once a paint has failed, this state makes every later paint draw the red error cross
			// instead. This file sets the state and never clears it.
			if (GetState(GControlStates.ExceptionWhilePainting))
			{
				PaintException(args, destRect);
				return;
			}

			// 保存DC
			args.DC.SaveHdc();
			// error starts true and is cleared only on the success paths. Any exception leaves it
			// true, and the finally block acts on that.
			bool error = true;

			try
			{
				// 设置TextRenderingHint
				TextRenderingHint parentTextRenderingHint = args.TextRenderingHint;
				// Stores the inherited hint in the property store; a zero hint is not stored.
				if (parentTextRenderingHint != 0)
				{
					propertyStore.SetInteger(PropParentTextRenderingHint, (int)parentTextRenderingHint);
				}

				// 判断是否指定了变形
				bool haveTransform = HasTransform;

				// 根据目标区域生成相关坐标
				Rectangle rect = new Rectangle(0, 0, destRect.Width, destRect.Height);
				// rendRect is destRect enlarged by RenderExtension. Clipping and buffering use it,
				// not the bare bounds.
				Rectangle rendRect = LayoutUtils.InflateRect(destRect, RenderExtension);

				// 使用停靠，裁剪到控件边界
				if (!haveTransform && ClipToBounds)
				{
					// Clipping to bounds is applied only when there is no transform.
					args.DC.IntersectClip(rendRect);
				}

				// 修改DC的窗口偏移量,相当于偏移目标区域
				args.DC.OffsetWindowOrg(destRect.Left, destRect.Top);

				// 修改渲染区域偏移量
				rendRect.Offset(-destRect.Left, -destRect.Top);

				// 修改显示区域偏移量
				Rectangle clientRectangle = clipRectangle;
				// After the origin shift, every rectangle is in control-local coordinates.
				// Example: destRect (20,30,100,40) and a clip of (25,30,50,40) give a local clip
				// of (5,0,50,40).
				clientRectangle.Offset(-destRect.Left, -destRect.Top);

				// 如果启用变形
				clientRectangle = PtoCTransformRectangle(clientRectangle);

				// 交集
				clientRectangle.Intersect(rendRect);

				// 根据ClipRegion裁剪
				Region clipRegion = ClipRegion;

				if (clipRegion != null)
				{
					args.DC.IntersectClip(ClipRegion);
				}

				// 绘制前事件
				OnBeforePaint(args);

				// 如果UseBitmapCache
				bool useBitmapCache = UseBitmapCache;
				// A cache hit returns early with error cleared. The finally block still raises
				// OnAfterPaint and restores the DC.
				if (useBitmapCache)
				{
					if (PaintWithBitmapCache(args, rendRect, clientRectangle, false))
					{
						error = false;
						return;
					}
				}

				// 如果该控件创建缓冲
				byte opacity = OpacityAsByte;
				// 使用新的DC而不是原来的DC
				bool shouldUseBufferedPaint = (HotFade && !InFadeAnimate && !HasBitmapCache);

				// Direct painting requires full opacity (255), no transform, no cache and no
				// hot-fade buffering. Otherwise the buffered path runs whenever opacity is above
				// 0, so opacity 0 paints nothing. shouldUseBufferedPaint is passed in as
				// forceUseBitmapCache, so the first hot-fade paint leaves behind the cache that
				// PrepareFadeBuffer later copies.
				if ((opacity == 255) && !haveTransform && !useBitmapCache && !shouldUseBufferedPaint)
				{
					// 直接绘图
					PaintAsOpaque(args, rect, clientRectangle);
				}
				else if (opacity > 0)
				{
					BufferedPaint(args, rect, rendRect, clientRectangle, shouldUseBufferedPaint);
				}

				error = false;
			}
			catch (Exception exception)
			{
				// Exceptions are reported through Application.OnThreadException and not rethrown,
				// so one control's failure does not abort the surrounding paint.
				Application.OnThreadException(exception);
			}
			finally
			{
				// 绘制后事件
				OnAfterPaint(args);

				// 恢复DC
				args.DC.RestoreHdc();

				// On failure the state is set and the control invalidated, so the next paint draws
				// the error cross.
				if (error)
				{
					SetState(GControlStates.ExceptionWhilePainting, true);
					Invalidate();
				}
			}
		}

		private void PaintException(SkinPaintEventArgs e, Rectangle rect)
		{
			int borderWidth = 2;
			using (Pen pen = new Pen(Color.Red, borderWidth))
			{
				// 勾出长方形区域
				Rectangle finalRect = rect;
				// The frame is inset by one pixel, and the fill is inset one more. Example: rect
				// (0,0,100,50) gives a 2 px red frame at (1,1,98,48), a white fill of (2,2,97,47),
				// and diagonals drawn corner to corner over the full rect.
				Rectangle clientRect = finalRect;
				clientRect.X += 1;
				clientRect.Y += 1;
				clientRect.Width -= 1;
				clientRect.Height -= 1;

				e.Graphics.DrawRectangle(pen, clientRect.X, clientRect.Y, clientRect.Width - 1, clientRect.Height - 1);

				// 把长方形内部填充为白色
				clientRect.Inflate(-1, -1);
				e.Graphics.FillRectangle(Brushes.White, clientRect);

				// 画“叉叉”		
				e.Graphics.DrawLine(pen, finalRect.Left, finalRect.Top, finalRect.Right, finalRect.Bottom);
				e.Graphics.DrawLine(pen, finalRect.Left, finalRect.Bottom, finalRect.Right, finalRect.Top);
			}
		}

		private void fadeAnimator_FrameChanged(object sender, EventArgs e)
		{
			// Frame events can arrive off the owning thread. BeginInvoke marshals the invalidation
			// back to that thread.
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler(OnFadeFrameChanged), new object[] { sender, e });
			}
			else
			{
				OnFadeFrameChanged(sender, e);
			}
		}

		private void OnFadeFrameChanged(object sender, EventArgs e)
		{
			// Each frame only invalidates. The repaint then passes through BeginFadePaint, which
			// draws the next blended frame.
			Invalidate(GControlInvalidateFlags.None);
		}

		private void StopFade()
		{
		}

		/// <summary>
		/// 创建一个新的paintargs用于渐显.
		/// </summary>
		/// <param name="args">原始args.</param>
		/// <param name="newArgs">创建出来的args.</param>
		/// <returns>是否可以进行绘图.</returns>
		private bool BeginFadePaint(SkinPaintEventArgs args, out SkinPaintEventArgs newArgs)
		{
			// 是否可以进行绘图
			bool canPaint = true;

			// newArgs defaults to args, and EndFadePaint compares the two to decide whether it
			// owns a separate set of args to dispose.
			newArgs = args;

			// Buffer args created here set DisableHotFade, which keeps the fade from starting
			// again inside its own buffered paint.
			if (!args.DisableHotFade && HotFade)
			{
				Rectangle renderRectangle = RenderClientRectangle;

				// 已经有了动画
				SkinFadeAnimatorItem fadeAnimator = FadeAnimator;

				// 创建动画
				if (fadeAnimator == null)
				{
					// The animator is created on first use and subscribed once. The same instance
					// is reused on every later paint.
					fadeAnimator = GetFadeAnimator();
					FadeAnimator = fadeAnimator;
					// 添加绘制事件
					fadeAnimator.FrameChanged += new EventHandler(fadeAnimator_FrameChanged);
				}

				// 如果状态发生改变
				if (fadeAnimator.HandleState(Enabled, Hot, Pressed, Focused))
				{
					// 准备缓冲区
					PrepareFadeBuffer(args, fadeAnimator);

					// HandleState returns true when the Enabled/Hot/Pressed/Focused state changes.
					// Only then is the starting frame seeded from the cache and
					// CheckDiscardBitmapCache run.
					CheckDiscardBitmapCache();
				}

				// 判断是否成功绘图
				DeviceContext cdc;
				// When this returns false, InternalPaintWindow skips PaintWindow and EndFadePaint
				// entirely.
				canPaint = fadeAnimator.BeginBufferedPaint(args.DC, renderRectangle, out cdc);
				// The flag set here travels back through PaintWithEffect to BufferedPaint, which
				// then keeps no forced cache during a fade.
				if (!canPaint || fadeAnimator.BufferedPaintStarted)
				{
					args.DisableBitmapCache = true;
				}

				if (cdc != null && fadeAnimator.BufferedPaintStarted)
				{
					// 传递透明渲染属性
					cdc.RenderTransparency |= args.RenderTransparency;
					// These args wrap the animator's buffer DC with the original clip.
					// EndFadePaint disposes them.
					SkinPaintEventArgs paintArgs = new SkinPaintEventArgs(cdc, args.ClipRectangle);
					paintArgs.TextRenderingHint = args.TextRenderingHint;
					paintArgs.DisableHotFade = true;

					newArgs = paintArgs;

					fadeAnimator.RefreshTimer();
				}
			}

			return canPaint;
		}

		/// <summary>
		/// Subclasses can override this to supply their own animator; it is called once, on the
		/// first hot-fade paint.
		/// </summary>
		protected virtual SkinFadeAnimatorItem GetFadeAnimator()
		{
			return new SkinFadeAnimatorItem();
		}

		/// <summary>
		/// 准备好缓冲区以进行淡出绘图.
		/// </summary>
		/// <param name="args"></param>
		/// <param name="fadeAnimator"></param>
		private void PrepareFadeBuffer(SkinPaintEventArgs args, SkinFadeAnimatorItem fadeAnimator)
		{
			// Without a cache there is no previous image, so the from-buffer is left untouched.
			GControlBitmapCache cache = BitmapCache;

			// 如果有
			if (cache != null)
			{
				try
				{
					Rectangle rect = RenderClientRectangle;

					BufferedDeviceContext bufferFrom = fadeAnimator.FromBufferAsNeed;
					if (fadeAnimator.FirstDraw)
					{
						// On the first draw, the cached image seeds the from-buffer. It is cloned
						// when the sizes match and rendered through PaintWithBitmapCache when they
						// do not.
						if (bufferFrom.Size == cache.Bitmap.Size)
						{
							bufferFrom.Bitmap = (WindowsBitmap)cache.Bitmap.Clone();
						}
						else
						{
							using (SkinPaintEventArgs newArgs = new SkinPaintEventArgs(bufferFrom.DC, args.ClipRectangle))
							{
								bufferFrom.DC.RenderTransparency = args.RenderTransparency;
								newArgs.TextRenderingHint = args.TextRenderingHint;
								PaintWithBitmapCache(newArgs, rect, newArgs.ClipRectangle, false);
							}
						}
					}
				}
				catch (Exception exception)
				{
					// Any failure is traced and the fade ended, so painting goes on without the
					// animation.
					Trace.WriteLine(exception.ToString());
					fadeAnimator.EndFade();
				}
			}
		}

		/// <summary>
		/// 结束.
		/// </summary>
		/// <param name="args"></param>
		/// <param name="newArgs"></param>
		private void EndFadePaint(SkinPaintEventArgs args, SkinPaintEventArgs newArgs)
		{
			// 如果有Alpha通道修复
			if (newArgs.NeedFixAlpha)
			{
				// The alpha repair runs before the args are disposed, while their DC is still
				// usable.
				newArgs.FixAlphaChannel(newArgs.ClipRectangle);
				newArgs.NeedFixAlpha = false;
			}

			// 释放使用的绘图context
			if (newArgs != args)
			{
				// Only args created by BeginFadePaint are disposed; the caller's args are left
				// alone.
				newArgs.Dispose();
			}

			SkinFadeAnimatorItem fadeAnimator = FadeAnimator;
			if (fadeAnimator != null)
			{
				// 用缓冲更新BitmapCache
				if (fadeAnimator.BufferedPaintStarted)
				{
					BufferedDeviceContext buffer = fadeAnimator.CurrentBuffer;
					if (buffer != null)
					{
						// A clone of the current frame becomes the cache, so the animator keeps
						// its own buffer and the next state change starts from the latest frame.
						BitmapCache = new GControlBitmapCache(this, (WindowsBitmap)buffer.CloneBitmap(),
							buffer.FillColor);
					}
				}

				// 结束绘图
				fadeAnimator.EndBufferedPaint(true);
			}
		}

		/// <summary>
		/// 内部使用的渲染程序
		/// </summary>
		/// <param name="args">参数</param>
		internal void InternalPaintWindow(SkinPaintEventArgs args)
		{
			SkinPaintEventArgs newEventArgs;
			// A false result means nothing is drawn this time and no buffered paint is ended.
			if (BeginFadePaint(args, out newEventArgs))
			{
				// 开始渲染
				PaintWindow(newEventArgs);

				// 如果启用了淡出
				EndFadePaint(args, newEventArgs);
			}
		}

		/// <summary>
		/// 渲染窗口
		/// </summary>
		/// <param name="args">绘图参数</param>
		public virtual void PaintWindow(SkinPaintEventArgs args)
		{
			// 背后的背景层
			OnPaintBackground(args);

			// 控件及前面的层
			PaintAllForeground(args);
		}

		/// <summary>
		/// 进行渲染
		/// </summary>
		/// <param name="e">绘图参数</param>
		internal void PaintWithEffect(SkinPaintEventArgs e)
		{
			// When a Renderer is set, it receives the control and args in place of the default
			// fade-and-paint path.
			GControlRenderer renderer = Renderer;

			if (renderer != null)
			{
				// 有渲染方案
				renderer.DoRender(this, e);
			}
			else
			{
				// 没有渲染方案，调用默认渲染能力
				InternalPaintWindow(e);
			}
		}

		/// <summary>
		/// 是否有Paint事件
		/// </summary>
		private bool HavePaintEvent()
		{
			// The Paint event is raised only when a handler exists, which avoids creating a
			// PaintEventArgs for nothing.
			return Events[EventPaint] != null;
		}

		protected void PaintAllForeground(SkinPaintEventArgs args)
		{

			// Order: foreground, skinned OnPaint, Paint event handlers, then the caret last so it
			// draws on top.
			OnPaintForeground(args);
			OnPaint(args);

			if (HavePaintEvent())
			{
				using (PaintEventArgs e = new PaintEventArgs(args.Graphics, args.ClipRectangle))
				{
					OnPaint(e);
				}
				args.ResetGraphics();
			}

			OnPaintCaret(args);
		}

		/// <summary>
		/// 获取当前的控件绘制出来后的图片.
		/// </summary>
		/// <param name="fillColor">填充颜色.</param>
		/// <returns>位图.</returns>
		public Bitmap GetBitmap(Color fillColor)
		{
			Rectangle renderBounds = RenderBounds;
			Size size = renderBounds.Size;
			// Empty bounds are clamped to 1x1 so the bitmap always has a positive size.
			size.Width = Math.Max(size.Width, 1);
			size.Height = Math.Max(size.Height, 1);
			using (WindowsBitmap bitmap = new WindowsBitmap(size.Width, size.Height, GDIPixelFormat.Format32bppARGB))
			{
				bitmap.FillColor(fillColor);

				using (DeviceContext dc = DeviceContext.FromCompatibleDC(IntPtr.Zero))
				{
					dc.SelectObject(bitmap);

					dc.RenderTransparency = true;
					dc.TextRenderingHint = ActualTextRenderingHint;
					Rectangle rect = renderBounds;
					// Output is shifted by minus RenderBounds' top-left, so the rendered area
					// lands on the bitmap.
					dc.OffsetWindowOrg(-rect.Left, -rect.Top);
					using (SkinPaintEventArgs e = new SkinPaintEventArgs(dc, renderBounds))
					{
						PaintControl(e, bounds, bounds);
					}
				}

				// GDI drawing does not keep the alpha byte, so alpha is restored before conversion
				// to a managed Bitmap.
				bitmap.RestoreAlphaChannel();
				return bitmap.ToBitmap(true);
			}
		}

		/// <summary>
		/// Draws this control, and any children in the specified Graphics,
		/// into the provided bitmap from the specified top-left coordinate in the graphics.
		/// </summary>
		/// <param name="bitmap">The target bitmap to paint into.
		/// A copy of this control will be painted onto its surface.</param>
		/// <param name="targetBounds">The target bounds in the graphics to draw.
		/// The width and height will determine the size of our copy.</param>
		/// <example>
		/// 	<code>
		/// 		Bitmap bmp = new Bitmap(myControl.Width, myControl.Height);
		/// 		myControl.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
		/// 	</code>
		/// </example>
		/// <exception cref="T:System.ArgumentNullException">
		/// The Bitmap parameter is null.
		/// </exception>
		public void DrawToBitmap(Bitmap bitmap, Rectangle targetBounds)
		{
			//创建和指定大小一致的位图
			using (WindowsBitmap cdib = new WindowsBitmap(Math.Max(Width, 1), Math.Max(Height, 1), GDIPixelFormat.Format32bppARGB))
			{
				using (DeviceContext dc = DeviceContext.FromCompatibleDC(IntPtr.Zero))
				{
					dc.SelectObject(cdib);

					dc.RenderTransparency = true;
					dc.TextRenderingHint = ActualTextRenderingHint;
					using (SkinPaintEventArgs e = new SkinPaintEventArgs(dc, FullClientRectangle))
					{
						// 使用Fill颜色填充背景
						cdib.FillColor(Color.FromArgb(1, Color.White));

						// This calls PaintWithEffect directly, not PaintControl. Opacity,
						// transform, clip regions, the bitmap cache and the error-cross state are
						// therefore all skipped.
						PaintWithEffect(e);
					}
				}

				cdib.RestoreAlphaChannel();
				BitmapData data = cdib.LockBits();
				Bitmap refBitmap = new Bitmap(data.Width, data.Height, data.Stride, data.PixelFormat, data.Scan0);
				cdib.UnLockBits(data);
				Graphics graphics = Graphics.FromImage(bitmap);
				// The control-sized image is scaled into targetBounds; for example, a 100x50
				// control drawn into a 200x100 target is doubled.
				graphics.DrawImage(refBitmap, targetBounds);
				graphics.Dispose();
				refBitmap.Dispose();
			}
		}

		bool IFocusableGControl.InvokeIsInputKey(Keys keyData)
		{
			return IsInputKey(keyData);
		}

		bool IFocusableGControl.InvokeIsInputChar(char charCode)
		{
			return IsInputChar(charCode);
		}

		protected virtual bool IsInputKey(Keys keyData)
		{
			// Any key combined with Alt is never treated as an input key.
			if ((keyData & Keys.Alt) == Keys.Alt)
				return false;
			// The control's own WM_GETDLGCODE answer is tested against a mask. Tab also accepts
			// DLGC_WANTTAB, arrows also accept DLGC_WANTARROWS, and other keys need
			// DLGC_WANTALLKEYS. Example: a control answering only DLGC_WANTARROWS gets Left, but
			// not Tab.
			int mask = NativeMethods.DLGC_WANTALLKEYS;
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Tab:
					mask = NativeMethods.DLGC_WANTALLKEYS | NativeMethods.DLGC_WANTTAB;
					break;
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
					mask = NativeMethods.DLGC_WANTALLKEYS | NativeMethods.DLGC_WANTARROWS;
					break;
			}
			return (Perform(NativeMethods.WM_GETDLGCODE, 0, 0) & mask) != 0;
		}

		protected virtual bool IsInputChar(char charCode)
		{
			int mask = 0;
			// A tab character is also accepted through DLGC_WANTTAB. Other characters need
			// DLGC_WANTCHARS or DLGC_WANTALLKEYS.
			if (charCode == '\t')
				mask = NativeMethods.DLGC_WANTCHARS | NativeMethods.DLGC_WANTALLKEYS | NativeMethods.DLGC_WANTTAB;
			else
				mask = NativeMethods.DLGC_WANTCHARS | NativeMethods.DLGC_WANTALLKEYS;
			return (Perform(NativeMethods.WM_GETDLGCODE, 0, 0) & mask) != 0;
		}

		public virtual bool PreProcessMessage(ref Message msg)
		{
			// The key code in WParam is combined with the modifiers held at that moment, so
			// shortcut matching sees combinations such as Ctrl+C.
			Keys key = (Keys)(int)msg.WParam | ModifierKeys;
			if (msg.Msg == Win32NativeMethods.MessageConstants.WM_KEYDOWN || msg.Msg == Win32NativeMethods.MessageConstants.WM_SYSKEYDOWN)
			{
				// Key-down order: command keys first, then input keys, then dialog keys. An input
				// key sets Result to 1 and returns false, so the control receives the key itself.
				if (ProcessCmdKey(ref msg, key))
				{
					return true;
				}
				else if (IsInputKey(key))
				{
					msg.Result = (IntPtr)1;
					return false;
				}

				return ProcessDialogKey(key);
			}
			else if (msg.Msg == Win32NativeMethods.MessageConstants.WM_CHAR || msg.Msg == Win32NativeMethods.MessageConstants.WM_SYSCHAR)
			{
				// WM_SYSCHAR is never treated as an input character and always goes to
				// dialog-character handling.
				if (msg.Msg == Win32NativeMethods.MessageConstants.WM_CHAR && IsInputChar((char)(int)msg.WParam))
				{
					msg.Result = (IntPtr)1;
					return false;
				} 
				else
				{
					return ProcessDialogChar((char)(int)msg.WParam);
				}												
			}
			else if (msg.Msg == Win32NativeMethods.MessageConstants.WM_MOUSEWHEEL)
			{
				// LParam carries screen coordinates, with X in the low word and Y in the high
				// word. The wheel delta is the signed high word of WParam.
				Point loc = new Point((int)msg.LParam);
				loc = PointToClient(loc); //转换成相对于控件的坐标
				return ProcessMouseWheel(new HandledMouseEventArgs(MouseButtons.None, 0,
					loc.X, loc.Y, DORLAVIO.Forms.Win32NativeMethods.Util.SignedHIWORD (msg.WParam)));
			}

			return false;
		}

		protected virtual bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			bool result = false;

			// 基本上不存在
			ContextMenu contextMenu = (ContextMenu)Properties.GetObject(PropContextMenu);
			// An attached ContextMenu gets the key first, through its non-public ProcessCmdKey
			// found by reflection. If it does not handle the key, the parent chain is asked next.
			if (contextMenu != null)
			{
				// 获取它的类型
				Type menuType = typeof(ContextMenu);

				// 获取非公开的实例函数
				MethodInfo method = menuType.GetMethod("ProcessCmdKey",
                    System.Reflection.BindingFlags.DeclaredOnly |
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
					new System.Type[] { typeof(Message).MakeByRefType(), typeof(System.Windows.Forms.Keys) }, null);

				// 调用
				if (method != null)
				{
					result = (bool)(method.Invoke(contextMenu, new object[] { msg, keyData }));
					if (result)
					{
						return result;
					}
				}
			}

			// 检测键盘支持，如Ctrl+C,ESC等
			if (parent != null)
				result = parent.ProcessCmdKey(ref msg, keyData);
			return result;
		}

		protected virtual bool ProcessDialogChar(char charCode)
		{
			return parent != null && parent.ProcessDialogChar(charCode);
		}

		/// <summary>
		/// 供子孙类的ProcessDialogKey调用的ParentProcessDialogKey.
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		internal bool ParentProcessDialogKey(Keys keyData)
		{
			// Returns false when there is no parent, so overrides of ProcessDialogKey can always
			// fall back up the chain through this method.
			return parent != null && parent.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// 检查TAB键.
		/// </summary>
		/// <param name="keyData">keyData</param>
		/// <returns>是否匹配消息</returns>
		protected virtual bool ProcessDialogKey(Keys keyData)
		{
			return ParentProcessDialogKey(keyData);
		}

		protected virtual bool ProcessMnemonic(char charCode)
		{
			return false;
		}

		protected virtual bool ProcessMouseWheel(HandledMouseEventArgs e)
		{
			return false;
		}

		void IFocusableGControl.DoCancelMode(IGControl sender)
		{
			DoCancelMode(sender);
		}

		protected virtual void DoCancelMode(IGControl sender)
		{
			// A cancel raised by this control or one of its descendants is ignored. Otherwise
			// capture is released, and a held press is finished with a synthetic left-button-up
			// carrying a packed -1 lParam; without capture, Pressed is simply cleared.
			if (sender != this && !Contains(sender))
			{
				if (Capture)
				{
					// 去掉捕获
					Capture = false;

					// 检查按下
					if (Pressed)
					{
						Perform(NativeMethods.WM_LBUTTONUP, 0, -1);
					}
				}
				else
				{
					Pressed = false;
				}

				OnCancelMode(EventArgs.Empty);
			}
		}

		protected void SendCancelMode(GControl sender)
		{
			SendCancelMode(sender, false);
		}

		/// <summary>
		/// 发送“取消”消息.
		/// </summary>
		/// <param name="sender">取消消息发出的控件.</param>
		/// <param name="setClosing">设置为关闭模式.</param>
		private void SendCancelMode(GControl sender, bool setClosing)
		{
			// The cancel is forwarded to the top container unless this control is that container.
			// With setClosing true and a visible modal control, modelMouseClosing is set first.
			// The protected overload always passes false.
			IGControlTopContainer container = TopContainer;
			if (container != null)
			{
				IGControl modalControl = container.ModalingControl;
				if (setClosing && (modalControl != null && modalControl.Visible))
				{
					modelMouseClosing = true;
				}

				if (container != this)
				{
					container.SendCancelMode(sender);
				}
			}
		}

		// 慎用此函数
		public void PerformBase(ref Message m)
		{
			// Goes straight to default handling, bypassing OnWindowProc and child dispatch.
			DefWndProc(ref m);
		}

		public IntPtr Perform(int msg, IntPtr wParam, IntPtr lParam)
		{
			// The message is addressed to ContainerHandle, and whatever Result the handlers set is
			// returned.
			Message m = Message.Create(ContainerHandle, msg, wParam, lParam);
			Perform(ref m);
			return m.Result;
		}

		public int Perform(int msg, int wParam, int lParam)
		{
			return (int)Perform(msg, (IntPtr)wParam, (IntPtr)lParam);
		}

		public void Perform(ref Message m)
		{
			bool handled = false;
			// OnWindowProc gets the first chance; setting handled stops WndProc from running.
			OnWindowProc(ref m, ref handled);
			if (!handled)
			{
				WndProc(ref m);
			}
		}

		protected virtual void DispatchChildMsg(ref Message m, ref bool handled)
		{
		}

		protected virtual void WndProc(ref Message m)
		{
			// Messages arriving during or after disposal are dropped.
			if (Disposing || IsDisposed)
				return;

			bool handled = false;
			// Children may claim a message before the default per-message handling runs.
			DispatchChildMsg(ref m, ref handled);
			if (!handled)
			{
				DefWndProc(ref m);
			}
		}

		protected virtual void DefWndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case NativeMethods.WM_SETTINGCHANGE:
					WmSettingsChanged(ref m);
					break;
				case NativeMethods.WM_NCHITTEST:
					WmNCHitTest(ref m);
					break;
				case NativeMethods.WM_SETCURSOR:
					WmSetCursor(ref m);
					break;
				case NativeMethods.WM_CONTEXTMENU:
					WmContextMenu(ref m);
					break;
				case (int)WindowsMessages.WM_CANCELMODE:
					// Same cancel handling as DoCancelMode, but with no check on who sent it.
					if (Capture)
					{
						Capture = false;
						if (GetState(GControlStates.Pressed))
						{
							Perform(NativeMethods.WM_LBUTTONUP, 0, -1);
						}
					}
					else
					{
						Pressed = false;
					}
					OnCancelMode(EventArgs.Empty);
					break;
				case NativeMethods.WM_MOUSEMOVE:
					WmMouseMove(ref m);
					break;
				case NativeMethods.WM_MOUSELEAVE:
					WmMouseLeave(ref m);
					break;
				case NativeMethods.WM_MOUSEHOVER:
					// A hover message raises both hover and enter handling.
					WmMouseHover(ref m);
					WmMouseEnter(ref m);
					break;
				case NativeMethods.WM_LBUTTONDOWN:
					WmMouseDown(ref m, MouseButtons.Left, 1);
					break;
				case Win32NativeMethods.MessageConstants.WM_LBUTTONDBLCLK:
					WmMouseDown(ref m, MouseButtons.Left, 2);
					// A double-click goes through WmMouseDown with a click count of 2, and
					// DoubleClicked is marked only when the StandardDoubleClick style is set.
					if (GetStyle(ControlStyles.StandardDoubleClick))
					{
						SetState(GControlStates.DoubleClicked, true);
					}
					break;
				case NativeMethods.WM_LBUTTONUP:
					WmMouseUp(ref m, MouseButtons.Left, 1);
					break;
				case NativeMethods.WM_MBUTTONDOWN:
					WmMouseDown(ref m, MouseButtons.Middle, 1);
					break;
				case Win32NativeMethods.MessageConstants.WM_MBUTTONDBLCLK:
					WmMouseDown(ref m, MouseButtons.Middle, 2);
					if (GetStyle(ControlStyles.StandardDoubleClick))
					{
						SetState(GControlStates.DoubleClicked, true);
					}
					break;
				case NativeMethods.WM_MBUTTONUP:
					WmMouseUp(ref m, MouseButtons.Middle, 1);
					break;
				case NativeMethods.WM_RBUTTONDOWN:
					WmMouseDown(ref m, MouseButtons.Right, 1);
					break;
				case Win32NativeMethods.MessageConstants.WM_RBUTTONDBLCLK:
					WmMouseDown(ref m, MouseButtons.Right, 2);
					if (GetStyle(ControlStyles.StandardDoubleClick))
					{
						SetState(GControlStates.DoubleClicked, true);
					}
					break;
				case NativeMethods.WM_RBUTTONUP:
					WmMouseUp(ref m, MouseButtons.Right, 1);
					break;

				//如果ContextMenu正在显示，那么不会滚动
				case NativeMethods.WM_MOUSEWHEEL:
					ContextMenuStrip cms = ContextMenuStrip;
					if (cms == null || !cms.Visible)
						WmMouseWheel(ref m);
					break;

				// 当点击窗体时，会先把之前获取到的所有父窗体的捕获都设置为NULL
				case NativeMethods.WM_CAPTURECHANGED:
					OnMouseCaptureChanged(EventArgs.Empty);
					break;
				case NativeMethods.WM_IME_CHAR:
					WmImeChar(ref m);
					break;
				case Win32NativeMethods.MessageConstants.WM_IME_SETCONTEXT:
					WmImeSetContext(ref m);
					break;
				case NativeMethods.WM_UPDATEUISTATE:
					WmUpdateUIState(ref m);
					break;
				case NativeMethods.WM_THEMECHANGED:
					WmThemeChanged(ref m);
					break;

				// 键盘消息
				case NativeMethods.WM_KEYDOWN:
				case NativeMethods.WM_KEYUP:
				case NativeMethods.WM_CHAR:
				case NativeMethods.WM_SYSKEYDOWN:
				case NativeMethods.WM_SYSKEYUP:
				case NativeMethods.WM_SYSCHAR:
				case NativeMethods.WM_UNICHAR:
					// Key and character messages, including the system and Unicode variants, all
					// share one handler.
					WmKeyChar(ref m);
					break;

				// 输入法组字
				case NativeMethods.WM_IME_STARTCOMPOSITION:
					WmImeStartComposition(ref m);
					break;
				case NativeMethods.WM_IME_ENDCOMPOSITION:
					WmImeEndComposition(ref m);
					break;
				case NativeMethods.WM_IME_COMPOSITION:
					WmImeComposition(ref m);
					break;

				// Messages not listed here are ignored, and their Result is left unchanged.
				default:
					break;
			}
		}

		protected virtual void OnSetCursor(GControlSetCursorEventArgs e)
		{
			// The control's cursor is applied only inside the client area, with no context-menu
			// control, and on an AnyWhere hit. The message counts as handled only for a wait
			// cursor or an explicitly set Cursor, which leaves other cases open to other handlers.
			if (ClientRectangle.Contains(e.Location) && contextMenuControl == null &&
				e.HitTest == GControlHitTestCode.AnyWhere)
			{
				Cursor.Current = Cursor;
				if (UseWaitCursor || ShouldSerializeCursor())
					e.Handle = true;
			}
		}

		// 设置鼠标
		private void WmSetCursor(ref Message m)
		{		
			// 获取位置
			Point mousePos = GControl.messagePos;
			// The position comes from the shared messagePos, not from the message. The hit-test
			// code comes from the low word of LParam, and Result 1 marks the cursor as set.
			Point pos = PointToClient(mousePos);
			if (ClientRectangle.Contains(pos))
			{
				GControlSetCursorEventArgs e = new GControlSetCursorEventArgs(mousePos, pos,
					(GControlHitTestCode)DORLAVIO.Forms.Win32NativeMethods.Util.LOWORD(m.LParam));
				OnSetCursor(e);
				if (e.Handle)
				{
					m.Result = (IntPtr)1;
				}
			}
		}
		
		private void WmNCHitTest(ref Message m)
		{
			//LParam是相对于全局屏幕的
			Point client = new Point(DORLAVIO.Forms.Win32NativeMethods.Util.SignedLOWORD(m.LParam), DORLAVIO.Forms.Win32NativeMethods.Util.SignedHIWORD(m.LParam));
			//转换为客户区坐标
			Point res = PointToClient(client);
			// DoHitTest runs on client coordinates, and its code becomes the message result.
			m.Result = (IntPtr)(uint)DoHitTest(res);
		}

		private void RemovePendingMessages(int msgMin, int msgMax)
		{
			Win32NativeMethods.MSG msg = new Win32NativeMethods.MSG();
			HandleRef handle = new HandleRef(this, this.ContainerHandle);
			// Every queued message in the range for ContainerHandle is removed and discarded; the
			// loop body is intentionally empty.
			while(Win32NativeMethods.PeekMessage(ref msg, handle, msgMin, msgMax, Win32NativeMethods.PeekMessageFlags.PM_REMOVE))
			{
			}
		}
	}
}
