/*
 * Implements a scroll bar, horizontal or vertical, that draws itself and exposes value, range,
 * page and step properties plus Scroll, Scrolling and ValueChanged events. Each paint first runs
 * CalcThumb, which turns Minimum, Maximum, PageSize and the control size into pixel geometry in
 * the shared sp struct; hit testing, thumb dragging, timed repeat scrolling and the three draw
 * routines all read that struct. Left-button messages are taken in DefWndProc: a press on an arrow
 * or the track scrolls once through DoScroll and starts a repeat timer, while a press on the thumb
 * enters a blocking message loop in DragThumb until the button is released. DoScroll is where a
 * scroll type becomes a new Value; Scrolling handlers may rewrite the value before it is applied
 * and Scroll is raised. Drawing uses the skin when it is valid, else visual styles, else classic
 * frame controls.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using DORLAVIO.Design;
using DORLAVIO.Engine;
using DORLAVIO.Forms;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls
{
	/// <summary>
	/// 滚动条控件
	/// </summary>
	[ToolboxBitmap(typeof(HScrollBar))]
	[ToolboxItem(true)]
	public class GScrollBar : GControl, ISkinControl
	{
		#region 静态字段
		/// <summary>
		/// Skin name the helper starts with; also the designer default of SkinName.
		/// </summary>
		public const string DefaultSkin = "ScrollBar";

		/// <summary>
		/// 垂直滚动条的宽度
		/// </summary>
		private static int systemScrollBarWidth = 0;

		/// <summary>
		/// 水平滚动条的高度
		/// </summary>
		private static int systemScrollBarHeight = 0;

		/// <summary>
		/// 鼠标在滚动条上时箭头按钮的状态(Vista以上)
		/// </summary>
		private const ScrollBarArrowButtonState UpHover = (ScrollBarArrowButtonState)17;
		private const ScrollBarArrowButtonState DownHover = (ScrollBarArrowButtonState)18;
		private const ScrollBarArrowButtonState LeftHover = (ScrollBarArrowButtonState)19;
		private const ScrollBarArrowButtonState RightHover = (ScrollBarArrowButtonState)20;

		/// <summary>
		/// 拖动滑块时处理的消息
		/// </summary>
		private const int WM_NCMOUSEMOVE = 0x00A0;
		/// <summary>
		/// DragThumb's loop acts on these messages. Client and non-client mouse moves move the
		/// thumb, and client and non-client left-button releases end the drag. Every other message
		/// is dispatched normally.
		/// </summary>
		private const int WM_NCLBUTTONUP = 0x00A2;
		private const int WM_MOUSEMOVE = 0x0200;
		private const int WM_LBUTTONUP = 0x0202;
		/// <summary>
		/// Passed to PeekMessage so each message is removed from the queue when it is peeked and is
		/// handled only once.
		/// </summary>
		private const int PM_REMOVE = 0x0001;
		#endregion

		#region 字段
		/// <summary>
		/// Loads skin parts and states by render id for the current SkinName. Its SkinChanged event
		/// triggers a preferred-size check, and it is disposed in Dispose.
		/// </summary>
		GSmartSkinHelper skinHelper;

		/// <summary>
		/// Decides whether X or Y, and width or height, is used in every geometry, hit-test and
		/// drawing step.
		/// </summary>
		private SkinScrollBarKind scrollKind = SkinScrollBarKind.Horizontal;

		#region 滚动时状态变量
		/// <summary>
		/// Pixel geometry computed by CalcThumb: arrow length, track length between the arrows,
		/// thumb length and offset, and the pixel length of one large change. Thumb offsets are
		/// measured from the inner edge of the first arrow.
		/// </summary>
		private ScrollBarPos sp;

		/// <summary>
		/// 非客户区滚动的消息ID
		/// </summary>
		private int scrollMsgID = 0;

		/// <summary>
		/// 上按或下按的指示
		/// </summary>
		private int downBtn = -1;

		/// <summary>
		/// 进入时指示
		/// </summary>
		private int enterBtn = -1;

		/// <summary>
		/// 控制连续滚动的定时器
		/// </summary>
		private Timer scrollTimer;
		#endregion

		#region 属性控制变量
		/// <summary>
		/// 最大值
		/// </summary>
		private int maximum = 100;

		/// <summary>
		/// 最小值
		/// </summary>
		private int minimum = 0;

		/// <summary>
		/// 值
		/// </summary>
		private int value = 0;

		/// <summary>
		/// 每次滚动的距离
		/// </summary>
		private int smallChange = 1;

		/// <summary>
		/// 每次滚动的大距离
		/// </summary>
		private int largeChange = 10;

		/// <summary>
		/// 每次滚动的页宽度
		/// </summary>
		private int pageSize = 0;

		/// <summary>
		/// 滚动条箭头按钮大小
		/// </summary>
		private int arrowSize = -1;

		/// <summary>
		/// 滚动过程中保存滚动位置的变量
		/// </summary>
		private int scrollPos = 0;

		/// <summary>
		/// 滚动条最小滚动条大小
		/// </summary>
		private int minThumbSize = 0;
		#endregion

		#region 状态变量
		/// <summary>
		/// 滚动条各种状态,
		/// 为0或不为0使用
		/// </summary>
		private GScrollBarStates states = 0;
		#endregion
		#endregion

		#region 构造函数
		/// <summary>
		/// 初始化 <see cref="GScrollBar" /> 类的新实例。
		/// </summary>
		public GScrollBar()
		{
			// The helper is created first because ArrowSize and the preferred size both consult
			// skin parts.
			skinHelper = new GSmartSkinHelper(this, DefaultSkin);
			skinHelper.SkinChanged += skinHelper_SkinChanged;

			// Clicking the bar never moves focus to it.
			this.SetStyle(ControlStyles.Selectable, false);

			//默认是实时拖动滚动条
			SetScrollState(GScrollBarStates.TrackDrag, true);
			this.Pressable = false;
		}

		/// <summary>
		/// Raises PreferredSizeChanged only when the new skin gives a different preferred size, so
		/// a layout owner can adopt the skin's arrow thickness.
		/// </summary>
		void skinHelper_SkinChanged(object sender, EventArgs e)
		{
			if (GetPreferredSize(this.Size) != Size)
			{
				OnPreferredSizeChanged(EventArgs.Empty);
			}
		}
		#endregion

		#region 方法
		/// <summary>
		/// Sets or clears a single flag in the packed states field and leaves the other flags as
		/// they are.
		/// </summary>
		private void SetScrollState(GScrollBarStates flag, bool value)
		{
			states = value ? states | flag : states & ~flag;
		}

		private bool GetScrollState(GScrollBarStates flag)
		{
			// True only when every bit of flag is set, which for these single-bit flags means that
			// one bit.
			return (states & flag) == flag;
		}

		/// <summary>
		/// 释放控件使用的资源。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The skin helper is released whether or not disposing is true; the repeat timer is
			// released only when disposing is true.
			Disposing = true;

			skinHelper.Dispose();

			if (disposing)
			{
				if (scrollTimer != null)
				{
					scrollTimer.Dispose();
					scrollTimer = null;
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// 重置滚动条箭头按钮大小属性到撑满状态
		/// </summary>
		private void ResetArrowSize()
		{
			// Stores 0, which the ArrowSize getter then returns as is instead of the skin or
			// system default.
			ArrowSize = 0;
		}

		/// <summary>
		/// 是否箭头按钮被设置为撑满
		/// </summary>
		/// <returns>如果箭头按钮被设置为撑满为打开，否则为关闭</returns>
		private bool ShouldSerializeArrowSize()
		{
			// A negative field means the arrow size is computed, so the designer writes out only a
			// size that was set explicitly.
			return arrowSize >= 0;
		}

		/// <summary>
		/// 设置滚动条对象的一组参数
		/// </summary>
		/// <param name="value">滑块的位置</param>
		/// <param name="min">滑块所滚动范围的下边界</param>
		/// <param name="max">滑块所滚动范围的上边界</param>
		/// <param name="page">一页有多少个条目</param>
		public void SetParams(int value, int min, int max, int page)
		{
			// Applies value, range and page together, so they never have to be valid one at a
			// time. The value must lie in [min, max] or ArgumentException is thrown. A page of 0
			// or less leaves MaxPosition equal to max.
			if (max < min
				|| value < min
				|| value > max)
			{
				throw new ArgumentException();
			}

			//对参数进行调整
			if (value < min) value = min;
			if (value > max) value = max;

			bool render = false;

			//调整页宽
			if (page != pageSize)
			{
				pageSize = page;
				render = true;
			}

			//调整最大和最小值
			if (minimum != min || maximum != max)
			{
				minimum = min;
				maximum = max;

				//调整Value值
				render = true;
			}

			// With SnapToPage the value is rounded to the nearest multiple of the page size,
			// counted from 0: value 23 with page 10 gives round(2.3) * 10 = 20.
			if (SnapToPage && pageSize > 0)
			{
				value = (int)(Math.Round((double)value / pageSize) * pageSize);
			}

			// ValueChanged fires only when the value really changes; a change of range or page
			// alone only repaints.
			if (value != this.value)
			{
				render = true;
				this.value = value;
				OnValueChanged(EventArgs.Empty);
			}

			// One Invalidate covers all the changes; the thumb geometry is recomputed in the next
			// paint.
			if (render) Invalidate();
		}

		/// <summary>
		/// 取得缺省情况下控件的大小
		/// </summary>
		/// <param name="proposedSize">大小控制义范围</param>
		/// <returns>控件的大小</returns>
		protected override Size GetPreferredSizeCore(Size proposedSize)
		{
			// Only the thickness is chosen; the length comes from proposedSize. A horizontal bar
			// takes the display height of the skin's left arrow and a vertical bar the display
			// width of its top arrow. When that part is missing or has no size, the system scroll
			// bar metric is used.
			if (scrollKind == SkinScrollBarKind.Horizontal)
			{
				SkinItemPart skinPart = skinHelper.LoadSkinPart(SkinScrollBarRender.HorLeftArrow);
				int sbHeight;
				if (skinPart != null && skinPart.Position.Height > 0)
				{
					sbHeight = skinPart.Position.DisplayHeight;
				}
				else
				{
					sbHeight = SystemInformation.HorizontalScrollBarHeight;
				}
				return new Size(proposedSize.Width, sbHeight);
			}
			else
			{
				SkinItemPart skinPart = skinHelper.LoadSkinPart(SkinScrollBarRender.VerTopArrow);
				int sbWidth;
				if (skinPart != null && skinPart.Position.Width > 0)
				{
					sbWidth = skinPart.Position.DisplayWidth;
				}
				else
				{
					sbWidth = SystemInformation.VerticalScrollBarWidth;
				}
				return new Size(sbWidth, proposedSize.Height);
			}
		}

		/// <summary>
		/// 计算滚动条上的滑块位置与大小
		/// </summary>
		private void CalcThumb()
		{
			//正在拖拽滑块时
			//一切以操作时的各种参数为准
			if (Tracking)
			{
				// While a drag is in progress DragThumb sets sp.ThumbPos from the mouse, and
				// recomputing it here from Value would overwrite that position.
				return;
			}

			// When the bar is shorter than two arrows, the two arrows share its length evenly. For
			// example, Width 20 with ArrowSize 17 gives arrows of 10 and a track of 0.
			int arrowSize = 0;
			int scrollArea = 0;
			int thumbSize = 0;
			if (Kind == SkinScrollBarKind.Horizontal)
			{
				arrowSize = this.ArrowSize;
				if (Width < arrowSize * 2)
				{
					arrowSize = Width / 2;
				}
				scrollArea = Width - arrowSize * 2;
				// Starts from the system thumb length. That length is kept only when there is no
				// page size and no MinThumbSize, and it is still capped to the track.
				thumbSize = SystemInformation.HorizontalScrollBarThumbWidth;
			}
			else
			{
				arrowSize = this.ArrowSize;
				if (Height < arrowSize * 2)
				{
					arrowSize = Height / 2;
				}
				scrollArea = Height - arrowSize * 2;
				thumbSize = SystemInformation.VerticalScrollBarThumbHeight;
			}
			//可能出现负值
			scrollArea = Math.Max(0, scrollArea);

			//未指定最小滑块大小时，按系统版本取值
			int minSize = this.minThumbSize;
			// When MinThumbSize is 0 the floor depends on GetVersion: a result below 0x80000000
			// gives 16 pixels, any other result gives half the arrow length.
			if (minSize == 0)
			{
				if (Win32NativeMethods.GetVersion() < 0x80000000)
				{
					minSize = 16;
				}
				else
				{
					minSize = arrowSize / 2;
				}
			}

			//得滚动显示区域的大小
			int count = Maximum - Minimum + 1;
			// count is the number of positions in [Minimum, Maximum]; Minimum 0 and Maximum 99
			// give 100.
			int thumbPos = 0;

			if (count > 0)
			{
				if (pageSize != 0)
				{
					// The thumb length is the page's share of the track but never less than the
					// floor. Page 10 of count 100 on a 166-pixel track gives round(16.6) = 17.
					thumbSize = Math.Max((int)Math.Round((double)pageSize * scrollArea / count), minSize);
				}
				else if (minThumbSize > 0)
				{
					//不知情况，姑且如下处理
					thumbSize = minThumbSize;
				}
				// Pixel length of one LargeChange, which DoScrollTick uses to decide when paging
				// has reached the cursor. LargeChange 10 of 100 on 166 pixels gives 17.
				sp.LargeStep = (int)Math.Round((double)largeChange * scrollArea / count);

				//thumbSize应不超过scrollArea
				thumbSize = Math.Min(thumbSize, scrollArea);

				//取得位置
				int value = this.Value;
				// The offset scales the value's place in [Minimum, MaxPosition] to the free track
				// length. Value 45 with MaxPosition 90 and free length 166 - 17 = 149 gives
				// round(74.5) = 74, because Math.Round rounds halves to even.
				if (count != pageSize)
				{
					thumbPos = (int)Math.Round(
						((double)(scrollArea - thumbSize) * (value - Minimum)) / (MaxPosition - Minimum));
				}
				else
				{
					//当页宽和数据范围相同时，滑块应满屏大小
					//将滑块多大一点，再缩小1，避免浮点计算造成的误差
					thumbPos = 0;
					// When the page covers every position, MaxPosition equals Minimum and the
					// scaling above would divide by zero. Instead the thumb sits at offset 0 and
					// is one pixel shorter.
					thumbSize--;
				}
				//除浮点计算不够精确，应对thumbPos进行修正
				thumbPos = Math.Min(thumbPos, scrollArea - thumbSize);
			}
			else
			{
				// An empty or inverted range gets no thumb and no large step.
				thumbSize = 0;
				sp.LargeStep = 0;
			}

			// sp is written only here, so the early return while tracking keeps the geometry
			// DragThumb is working with.
			sp.ThumbSize = thumbSize;
			sp.ThumbPos = thumbPos;
			sp.ScrollArea = scrollArea;
			sp.ScrollArrowSize = arrowSize;
		}

		/// <summary>
		/// 矫正符合范围的数值
		/// </summary>
		/// <param name="value">要矫正的数值</param>
		/// <returns>矫正过的数值</returns>
		internal int CorrectToRange(int value)
		{
			// Clamps to [Minimum, MaxPosition] rather than to Maximum, so paging cannot scroll
			// past the last full page: Maximum 99 and page 10 give an upper bound of 90. If
			// MaxPosition is below Minimum, Minimum wins because the Max is applied last.
			value = Math.Min(value, MaxPosition);
			value = Math.Max(value, Minimum);
			return value;
		}

		/// <summary>
		/// 由鼠标点返回当前点击区域的指标
		/// </summary>
		/// <param name="x">鼠标点的X位置</param>
		/// <returns>当前点击区域的指标</returns>
		private int GetPos(int x)
		{
			// Maps a coordinate along the bar to a region, checked in order against the last
			// CalcThumb geometry. The results reuse ScrollEventType numbers so DoScroll can take
			// them directly. With arrow 17, ThumbPos 74, ThumbSize 17 and track 166: below 17 is
			// the start arrow, below 91 the track before the thumb, below 108 the thumb, below 183
			// the track after it, below 200 the end arrow, and anything beyond returns -1.
			int arrowSize = 0;
			if (Kind == SkinScrollBarKind.Horizontal)
			{
				arrowSize = Math.Min(sp.ScrollArrowSize, Width / 2);
			}
			else
			{
				arrowSize = Math.Min(sp.ScrollArrowSize, Height / 2);
			}
			int dwHit = -1;
			if (x < arrowSize)
			{
				dwHit = (int)ScrollEventType.SmallDecrement;
			}
			else if (x < arrowSize + sp.ThumbPos)
			{
				dwHit = (int)ScrollEventType.LargeDecrement;
			}
			else if (x < arrowSize + sp.ThumbPos + sp.ThumbSize)
			{
				// 5 is the value of ScrollEventType.ThumbTrack, which the draw code compares
				// downBtn and enterBtn against for the thumb.
				dwHit = 5;
			}
			else if (x < arrowSize + sp.ScrollArea)
			{
				dwHit = (int)ScrollEventType.LargeIncrement;
			}
			else if (x < arrowSize * 2 + sp.ScrollArea)
			{
				dwHit = (int)ScrollEventType.SmallIncrement;
			}
			return dwHit;
		}

		/// <summary>
		/// 由控件中的一个点返回对应滑块的位置
		/// </summary>
		/// <param name="pt">控件中的点</param>
		/// <returns>滑块的位置</returns>
		private int PointToThumbPos(Point pt)
		{
			// Returns the cursor's offset from the inner edge of the first arrow, in the same
			// frame as sp.ThumbPos, limited to [0, length minus one arrow]. DoScrollTick compares
			// it with the thumb to know when to stop paging.
			int arrowSize = 0;
			if (Kind == SkinScrollBarKind.Horizontal)
			{
				arrowSize = Math.Min(sp.ScrollArrowSize, Width / 2);
				return Math.Min(Math.Max(pt.X - arrowSize, 0), Width - arrowSize);
			}
			else
			{
				arrowSize = Math.Min(sp.ScrollArrowSize, Height / 2);
				return Math.Min(Math.Max(pt.Y - arrowSize, 0), Height - arrowSize);
			}
		}

		/// <summary>
		/// 拖动滑块，直到鼠标左键释放
		/// </summary>
		private void DragThumb()
		{
			//鼠标没有被本控件或子控件捕获时，取消其它控件的模式
			bool childCaptured = CapturedControlIsChild;
			// If the mouse is not already held by this control or one of its children, other
			// controls are told to cancel their mode before capture is taken.
			if (!Capture && !childCaptured)
			{
				SendCancelMode(this);
			}

			// While Tracking is set, CalcThumb skips recomputation and the Value setter skips
			// Invalidate. Tracking is also the loop condition below.
			Tracking = true;

			// Every move is measured as a delta from the press point and added to the thumb offset
			// at press time, so the spot where the user grabbed the thumb stays under the cursor.
			Point startPoint = PointToClient(Cursor.Position);
			int startThumbPos = sp.ThumbPos;
			// scrollPos carries the value that DoScroll reads for ThumbTrack and ThumbPosition.
			scrollPos = this.value;
			int newValue = scrollPos;

			//滚动事件修改值后，滑块需保持的偏移
			int holdOffset = 0;
			// holdBase is the thumb offset at which a handler moved the value somewhere else, and
			// holdOffset is the pixel distance to where that value would place the thumb. While
			// the mouse stays within that distance on the same side, the value is left alone.
			int holdBase = 0;

			bool oldCapture = Capture;
			// The thumb is repainted through the top container, using a rectangle in that
			// container's coordinates computed once before the loop.
			Rectangle invalidRect = RectToTopContainer(RenderClientRectangle);
			IGControlTopContainer topContainer = TopContainer;
			// Capture keeps mouse moves and the release coming to this control even when the
			// cursor leaves it; the previous capture state is restored in finally.
			Capture = true;
			try
			{
				Win32NativeMethods.MSG msg = new Win32NativeMethods.MSG();
				int thumbPos = 0;
				do
				{
					// A local message loop: messages are removed one at a time, and WaitMessage
					// sleeps while the queue is empty. The call therefore blocks until the left
					// button is released.
					if (Win32NativeMethods.PeekMessage(ref msg, Win32NativeMethods.NullHandleRef, 0, 0, PM_REMOVE))
					{
						Win32NativeMethods.TranslateMessage(ref msg);
						switch (msg.message)
						{
							case WM_NCMOUSEMOVE:
							case WM_MOUSEMOVE:
								{
									// msg.pt_x and msg.pt_y are screen coordinates, so the same
									// conversion serves both client and non-client moves.
									Point pt = PointToClient(new Point(msg.pt_x, msg.pt_y));
									int delta;
									if (Kind == SkinScrollBarKind.Horizontal)
									{
										delta = pt.X - startPoint.X;
									}
									else
									{
										delta = pt.Y - startPoint.Y;
									}
									thumbPos = startThumbPos + delta;

									//在保持偏移的范围内，只移动滑块，不改变值
									if (holdOffset != 0)
									{
										// Inside the held range only the thumb moves, and only in
										// Smooth mode; otherwise the move is ignored.
										if (Math.Sign(holdOffset) == Math.Sign(thumbPos - holdBase)
											&& Math.Abs(thumbPos - holdBase) <= Math.Abs(holdOffset) + 1)
										{
											if (Smooth && thumbPos != sp.ThumbPos)
											{
												sp.ThumbPos = thumbPos;
												((IControl)topContainer).Invalidate(invalidRect);
											}
											break;
										}
										// Leaving the held range in either direction drops the
										// hold, and the value is again derived from the thumb.
										holdOffset = 0;
									}

									//由滑块位置计算值
									thumbPos = Math.Max(thumbPos, 0);
									// At or past the far end the value is exactly MaxPosition, so
									// the last position is reached without rounding loss.
									if (thumbPos >= sp.ScrollArea - sp.ThumbSize)
									{
										thumbPos = sp.ScrollArea - sp.ThumbSize;
										newValue = MaxPosition;
									}
									else
									{
										// Otherwise the offset is scaled into [Minimum,
										// MaxPosition]: offset 74 on a free length of 149 with
										// range 0 to 90 gives round(44.7) = 45.
										newValue = Minimum + (int)Math.Round(
											thumbPos / ((double)sp.ScrollArea - sp.ThumbSize) * (MaxPosition - Minimum));
									}

									// With SnapToPage the value is rounded to a page multiple
									// counted from Minimum, and the thumb jumps to that value's
									// offset. Without Smooth the thumb also jumps to the value's
									// offset, so it moves in steps. Both branches test MaxPosition
									// == Minimum to avoid dividing by zero.
									if (SnapToPage && pageSize > 0)
									{
										newValue = Minimum + (int)Math.Round((double)(newValue - Minimum) / pageSize) * pageSize;
										thumbPos = MaxPosition == Minimum ? 0 : (int)Math.Round(
											(double)(sp.ScrollArea - sp.ThumbSize) * (newValue - Minimum) / (MaxPosition - Minimum));
									}
									else if (!Smooth)
									{
										thumbPos = MaxPosition == Minimum ? 0 : (int)Math.Round(
											(double)(sp.ScrollArea - sp.ThumbSize) * (newValue - Minimum) / (MaxPosition - Minimum));
									}
									newValue = CorrectToRange(newValue);
									// The offset before any handler change is kept for setting up
									// a hold after DoScroll.
									int trackThumbPos = thumbPos;

									//发出正在滚动事件，事件中可修改新值
									ScrollEventArgs se = new ScrollEventArgs(ScrollEventType.ThumbTrack, this.value, newValue, ScrollOrientation);
									// Scrolling handlers may replace NewValue, and the result is
									// clamped. If it differs from the value sent, a hold starts at
									// the current offset so small moves do not undo the handler's
									// choice.
									OnScrolling(se);
									se.NewValue = CorrectToRange(se.NewValue);
									if (se.NewValue != newValue)
									{
										holdBase = thumbPos;
										holdOffset = (int)Math.Round(
											(double)(sp.ScrollArea - sp.ThumbSize) * (se.NewValue - newValue) / (MaxPosition - Minimum));
										newValue = CorrectToRange(se.NewValue);
										if (!Smooth)
										{
											thumbPos = (int)Math.Round(
												(double)(sp.ScrollArea - sp.ThumbSize) * (newValue - Minimum) / (MaxPosition - Minimum));
										}
									}

									// Neither the thumb nor the value moved, so no repaint or
									// event is needed.
									if (thumbPos == sp.ThumbPos && newValue == scrollPos)
									{
										break;
									}

									sp.ThumbPos = thumbPos;
									((IControl)topContainer).Invalidate(invalidRect);
									if (Smooth)
									{
										// In Smooth mode the container paints immediately, so the
										// thumb follows the mouse without waiting for a later
										// paint.
										topContainer.Update();
									}

									if (newValue == scrollPos)
									{
										break;
									}

									scrollPos = newValue;
									// raiseScrolling is false because Scrolling was already raised
									// above for this move; DoScroll sets Value and raises Scroll.
									DoScroll(ScrollEventType.ThumbTrack, false);

									//值跟随改变时，保持滑块与实际值的偏移
									if (TrackFeedBack && this.value != scrollPos)
									{
										// With TrackFeedBack, if Value ended up different from
										// what was sent, scrollPos follows the actual value. A
										// hold is then set from the drag offset to that value's
										// offset.
										holdBase = trackThumbPos;
										holdOffset = (int)Math.Round(
											(double)(sp.ScrollArea - sp.ThumbSize) * (this.value - minimum) / (MaxPosition - Minimum)) - holdBase;
										scrollPos = this.value;
									}
								}
								break;
							case WM_NCLBUTTONUP:
							case WM_LBUTTONUP:
								// Tracking is cleared first so the loop ends and the final value
								// change repaints normally.
								Tracking = false;
								if (TrackFeedBack)
								{
									// With TrackFeedBack the last value actually set is kept
									// instead of the one derived from the mouse.
									newValue = this.value;
								}
								scrollPos = newValue;
								// ThumbPosition is sent even when the value is unchanged, with
								// Scrolling raised, and is followed by EndScroll. Resetting
								// downBtn makes the thumb draw unpressed again.
								DoScroll(ScrollEventType.ThumbPosition, true);
								DoScroll(ScrollEventType.EndScroll, false);
								downBtn = -1;
								Invalidate();
								break;
							default:
								// Keyboard, paint and timer messages are passed on so the window
								// keeps working during the drag.
								Win32NativeMethods.DispatchMessage(ref msg);
								break;
						}
					}
					else
					{
						Win32NativeMethods.WaitMessage();
					}
				} while (Tracking);
			}
			finally
			{
				// Also runs when a handler throws, which leaves tracking off and capture as it was
				// before the drag.
				Tracking = false;
				Capture = oldCapture;
			}
		}

		/// <summary>
		/// 处理鼠标按下信息
		/// </summary>
		/// <param name="e">标准事件参数</param>
		/// <param name="handled">是否处理</param>
		private void LButtonDown(MouseEventArgs e, ref bool handled)
		{
			// Only the left button acts. The region under the press goes into downBtn, which the
			// draw code uses for the pressed look, and a repaint is requested only when the region
			// changed.
			if (e.Button == MouseButtons.Left)
			{
				//判断鼠标是不是在箭头上面
				int scrollType = 0;
				int pos = 0;
				if (Kind == SkinScrollBarKind.Horizontal)
				{
					pos = e.X;
				}
				else
				{
					pos = e.Y;
				}
				int old = downBtn;
				downBtn = GetPos(pos);

				//该地方需要重绘
				if (downBtn != old)
				{
					Invalidate();
				}

				// A thumb press starts a blocking drag only when TrackDrag is set, which the
				// constructor does. Setting handled keeps the default window procedure from also
				// seeing the press.
				if (downBtn == 5) //thumb
				{
					if (TrackDrag)
					{
						DragThumb();
						handled = true;
					}
				}
				else   //两个箭头或滚动区域
				{
					// A press on an arrow or the track scrolls once right away, with Scrolling
					// raised; the timer then repeats the same action.
					DoScroll((ScrollEventType)downBtn, true);

					this.scrollMsgID = scrollType;

					//启动连续滚动定时器, 当两边的箭头被按下时, 启动连续滚动
					if (scrollTimer == null)
					{
						// The timer is created on first use and lives until DoEndScrollTick
						// disposes it.
						scrollTimer = new Timer();
						scrollTimer.Tick += new EventHandler(scrollTimerTick);
					}
					// The first repeat waits SkinUtils.KeyboardDelay; DoScrollTick switches later
					// ticks to SkinUtils.KeyboardSpeed.
					scrollTimer.Interval = SkinUtils.KeyboardDelay;
					scrollTimer.Start();
				}
			}
		}

		/// <summary>
		/// 处理按键释放信息
		/// </summary>
		/// <param name="e">标准事件参数</param>
		/// <param name="handled">是否处理</param>
		private void LButtonUp(MouseEventArgs e, ref bool handled)
		{
			// Stops repeat scrolling, which raises EndScroll if a timer was running, and clears
			// the pressed region.
			if (e.Button == MouseButtons.Left)
			{
				DoEndScrollTick();
				downBtn = -1;
				Invalidate();
			}
		}

		/// <summary>
		/// 处理移动鼠标的事件
		/// </summary>
		/// <param name="e">标准事件参数</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Hover tracking is frozen while a region is pressed, so the pressed part keeps its
			// look as the mouse crosses other parts.
			base.OnMouseMove(e);

			if (downBtn == -1)
			{
				int oldEnter = enterBtn;

				int pos = 0;
				if (this.Kind == SkinScrollBarKind.Horizontal)
				{
					pos = e.X;
				}
				else
				{
					pos = e.Y;
				}
				enterBtn = GetPos(pos);

				if (enterBtn != oldEnter)
				{
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 处理鼠标离开滚动条的事件
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			// Leaving the control stops repeat scrolling and clears the hover region. A repaint is
			// requested only if that changed what is shown.
			base.OnMouseLeave(e);

			DoEndScrollTick();

			//处理鼠标出去后，停止重绘的问题
			int oldDownBtn = downBtn;
			int oldEnterBtn = enterBtn;
			this.enterBtn = -1;

			if (downBtn != oldDownBtn || enterBtn != oldEnterBtn)
			{
				Invalidate();
			}
		}

		//修改WM_LBUTTONDOWN的实现，便于回收资源
		private void WMLButtonDown(ref Message m, int clicks)
		{
			// The press position is unpacked from LParam as signed words, so points left of or
			// above the client area keep negative coordinates.
			bool handled = false;
			LButtonDown(new MouseEventArgs(MouseButtons.Left, clicks,
				Win32NativeMethods.Util.SignedLOWORD(m.LParam), Win32NativeMethods.Util.SignedHIWORD(m.LParam), 0), ref handled);
			if (!handled)
			{
				base.DefWndProc(ref m);
			}
		}

		//修改WM_LBUTTONUP的实现，便于回收资源
		private void WMLButtonUp(ref Message m)
		{
			// The release position is unpacked the same way. The default procedure always runs
			// afterwards, because LButtonUp never sets handled.
			bool handled = false;
			LButtonUp(new MouseEventArgs(MouseButtons.Left, 1,
				Win32NativeMethods.Util.SignedLOWORD(m.LParam), Win32NativeMethods.Util.SignedHIWORD(m.LParam), 0), ref handled);
			if (!handled)
			{
				base.DefWndProc(ref m);
			}
		}

		/// <summary>
		/// 处理鼠标左键的按下、双击和释放消息
		/// </summary>
		/// <param name="m">要处理的消息</param>
		protected override void DefWndProc(ref Message m)
		{
			// Left-button down, double-click and up are routed to the scroll logic. A double-click
			// counts as one more press, so quick clicks on an arrow each scroll. All other
			// messages go to the base procedure.
			switch (m.Msg)
			{
				case Win32NativeMethods.WM.LBUTTONDOWN:
					WMLButtonDown(ref m, 1);
					break;
				case Win32NativeMethods.WM.LBUTTONDBLCLK:
					WMLButtonDown(ref m, 2);
					break;
				case Win32NativeMethods.WM.LBUTTONUP:
					WMLButtonUp(ref m);
					break;
				default:
					base.DefWndProc(ref m);
					break;
			}
		}

		/// <summary>
		/// 皮肤更改事件处理方法
		/// </summary>
		public void OnSkinChanged()
		{
			// Cached skin data is dropped before the size check so that the check reads the new
			// skin.
			skinHelper.ClearCache();

			if (GetPreferredSize(Size) != Size)
			{
				OnPreferredSizeChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// 当发生尺寸调整事件时处理
		/// </summary>
		/// <param name="e">标准参数</param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// Recomputing here keeps sp current for hit tests that arrive before the next paint.
			CalcThumb();
		}

		/// <summary>
		/// 绘制滚动条具体实现直接使用外皮
		/// </summary>
		/// <param name="args">绘制附加参数</param>
		private void DrawScrollSkin(SkinPaintEventArgs args)
		{
			// Draws from the skin in this order: background, both arrows, the tail overlays on the
			// arrows, then the thumb and its grip. It uses the sp computed at the start of the
			// paint.
			var rect = ClientRectangle;
			int arrowSize = sp.ScrollArrowSize;

			//窗体非常大了，就可能为-2147483648, 导致调整参数时出现异常，
			//现在采用检查风险值，直接退出本方法，以防Skin对象的参数错误
			if ((rect.Right < 0 || rect.Right > 10000) || (rect.Bottom < 0 || rect.Bottom > 10000))
			{
				return;
			}

			//是否打开外皮
			bool enabled = Enabled && (Maximum - Minimum > 0);
			// A range of one position or none is drawn as disabled even when the control itself is
			// enabled.
			Rectangle rt = rect;

			//滚动条背景，水平
			SkinItemState state;
			if (Kind == SkinScrollBarKind.Horizontal)
			{
				state = skinHelper.LoadSkinState(SkinScrollBarRender.HorBackground, 0);
				if (state != null)
				{
					state.Draw(args.WinGraphics, rt);
				}
			}
			else
			{
				//滚动条背景，垂直
				SkinItemState backgroundState = skinHelper.LoadSkinState(SkinScrollBarRender.VerBackground, 0);
				if (backgroundState != null)
				{
					backgroundState.Draw(args.WinGraphics, rt);
				}
			}

			rt = rect;
			Rectangle endArrowRect = rect;

			if (Kind == SkinScrollBarKind.Horizontal)
			{
				// The arrows are limited to half the bar, as in CalcThumb.
				arrowSize = Math.Min(arrowSize, (rect.Right - rect.Left) / 2);
				rt.Width = arrowSize;

				// The end arrow is anchored to the right edge.
				endArrowRect.Offset(endArrowRect.Width - arrowSize, 0);
				endArrowRect.Width = arrowSize;

				//箭头按钮，水平左箭头
				state = skinHelper.LoadSkinState(SkinScrollBarRender.HorLeftArrow,
					enabled, enterBtn == (int)ScrollEventType.SmallDecrement,
					downBtn == (int)ScrollEventType.SmallDecrement, false);
				if (state != null)
				{
					var stretchRect = rt;
					int stateWidth = state.Owner.Position.DisplayWidth; //要用display宽度
					// A skin image wider than the arrow slot is drawn at its full width from the
					// left edge and overlaps the track instead of being squeezed.
					if (stateWidth > rt.Width)
					{
						stretchRect.Width = stateWidth;
					}
					state.Draw(args.WinGraphics, stretchRect);
				}

				//箭头按钮，水平右箭头
				state = skinHelper.LoadSkinState(SkinScrollBarRender.HorRightArrow,
					enabled, enterBtn == (int)ScrollEventType.SmallIncrement,
					downBtn == (int)ScrollEventType.SmallIncrement, false);
				if (state != null)
				{
					var stretchRect = endArrowRect;
					int stateWidth = state.Owner.Position.DisplayWidth; //要用display宽度
					if (stateWidth > endArrowRect.Width)
					{
						// The right arrow grows leftwards from the right edge instead.
						stretchRect.X = endArrowRect.Right - stateWidth;
						stretchRect.Width = stateWidth;
					}
					state.Draw(args.WinGraphics, stretchRect);
				}

				//滚动条背景，水平左侧
				state = skinHelper.LoadSkinState(SkinScrollBarRender.HorLeftTail,
					enabled, enterBtn == (int)ScrollEventType.SmallDecrement,
					downBtn == (int)ScrollEventType.SmallDecrement, false);
				if (state != null)
				{
					// The tails reuse the arrow rectangles and the arrows' hover and press states,
					// drawn with SkinStretchMode.None.
					state.Draw(args.WinGraphics, rt, 0, SkinStretchMode.None, true, false);
				}

				//滚动条背景，水平右侧
				state = skinHelper.LoadSkinState(SkinScrollBarRender.HorRightTail,
					enabled, enterBtn == (int)ScrollEventType.SmallIncrement,
					downBtn == (int)ScrollEventType.SmallIncrement, false);
				if (state != null)
				{
					state.Draw(args.WinGraphics, endArrowRect, 0, SkinStretchMode.None, true, false);
				}

			}
			else
			{
				arrowSize = Math.Min(arrowSize, (rect.Bottom - rect.Top) / 2);
				rt.Height = arrowSize;

				endArrowRect.Offset(0, endArrowRect.Height - arrowSize);
				endArrowRect.Height = arrowSize;

				//箭头按钮，垂直上箭头
				state = skinHelper.LoadSkinState(SkinScrollBarRender.VerTopArrow,
					enabled, enterBtn == (int)ScrollEventType.SmallDecrement,
					downBtn == (int)ScrollEventType.SmallDecrement, false);
				if (state != null)
				{
					var stretchRect = rt;
					int stateHeight = state.Owner.Position.DisplayHeight;  //要用display高度
					if (stateHeight > rt.Height)
					{
						stretchRect.Height = stateHeight;
					}
					state.Draw(args.WinGraphics, stretchRect);
				}

				//箭头按钮，垂直下箭头
				state = skinHelper.LoadSkinState(SkinScrollBarRender.VerBottomArrow,
					enabled, enterBtn == (int)ScrollEventType.SmallIncrement,
					downBtn == (int)ScrollEventType.SmallIncrement, false);
				if (state != null)
				{
					var stretchRect = endArrowRect;
					int stateHeight = state.Owner.Position.DisplayHeight;  //要用display高度
					if (stateHeight > endArrowRect.Height)
					{
						stretchRect.Y = endArrowRect.Bottom - stateHeight;
						stretchRect.Height = stateHeight;
					}
					state.Draw(args.WinGraphics, stretchRect);
				}

				//滚动条背景，垂直上侧
				state = skinHelper.LoadSkinState(SkinScrollBarRender.VerTopTail,
					enabled, enterBtn == (int)ScrollEventType.SmallDecrement,
					downBtn == (int)ScrollEventType.SmallDecrement, false);
				if (state != null)
				{
					state.Draw(args.WinGraphics, rt, 0, SkinStretchMode.None, true, false);
				}

				//滚动条背景，垂直下侧
				state = skinHelper.LoadSkinState(SkinScrollBarRender.VerBottomTail,
					enabled, enterBtn == (int)ScrollEventType.SmallIncrement,
					downBtn == (int)ScrollEventType.SmallIncrement, false);
				if (state != null)
				{
					state.Draw(args.WinGraphics, endArrowRect, 0, SkinStretchMode.None, true, false);
				}
			}

			//创建滚块
			rt = rect;
			if (Kind == SkinScrollBarKind.Horizontal)
			{
				// The thumb starts after the first arrow plus sp.ThumbPos, in the same frame
				// GetPos uses.
				rt.X += arrowSize + sp.ThumbPos;
				rt.Width = sp.ThumbSize;
			}
			else
			{
				rt.Y += arrowSize + sp.ThumbPos;
				rt.Height = sp.ThumbSize;
			}

			//防止出Bug
			if (enabled && (sp.ScrollArea > 0 && sp.ThumbSize < sp.ScrollArea))
			{
				rt.Offset(-rect.Left, -rect.Top);

				//分隔条按钮，水平常规状态
				if (Kind == SkinScrollBarKind.Horizontal)
				{
					state = skinHelper.LoadSkinState(SkinScrollBarRender.HorThumbNormal,
						enabled, enterBtn == (int)ScrollEventType.ThumbTrack,
						downBtn == (int)ScrollEventType.ThumbTrack, true);
					if (state != null)
					{
						state.Draw(args.WinGraphics, rt);
					}

					//分隔条按钮，水平横向栅格
					state = skinHelper.LoadSkinState(SkinScrollBarRender.HorThumbGrip,
						enabled, enterBtn == (int)ScrollEventType.ThumbTrack,
						downBtn == (int)ScrollEventType.ThumbTrack, false);
					if (state != null)
					{
						// The grip is drawn only when its image is narrower than the thumb, so a
						// short thumb shows no grip.
						if (state.Width < rt.Width)
						{
							state.Draw(args.WinGraphics, rt, 0, SkinStretchMode.None, true, true);
						}
					}
				}
				else
				{
					//分隔条按钮，垂直
					state = skinHelper.LoadSkinState(SkinScrollBarRender.VerThumbNormal,
						enabled, enterBtn == (int)ScrollEventType.ThumbTrack,
						downBtn == (int)ScrollEventType.ThumbTrack, false);
					if (state != null)
					{
						state.Draw(args.WinGraphics, rt);
					}

					//分隔条按钮，垂直纵向栅格
					state = skinHelper.LoadSkinState(SkinScrollBarRender.VerThumbGrip,
						enabled, enterBtn == (int)ScrollEventType.ThumbTrack,
						downBtn == (int)ScrollEventType.ThumbTrack, false);
					if (state != null)
					{
						if (state.Height < rt.Height)
						{
							state.Draw(args.WinGraphics, rt, 0, SkinStretchMode.None, true, true);
						}
					}
				}
			}
		}

		/// <summary>
		/// 取得滚动条界面控件状态
		/// </summary>
		/// <param name="enabled">控件是否启用</param>
		/// <param name="hot">是否高亮显示</param>
		/// <param name="pressed">是否按下</param>
		/// <returns>滚动条界面控件状态</returns>
		private ScrollBarState GetScrollBarState(bool enabled, bool hot, bool pressed)
		{
			// The priority is disabled, then pressed, then hot, then normal, so a pressed part
			// stays pressed while it is hovered.
			ScrollBarState state;
			if (!enabled)
			{
				state = ScrollBarState.Disabled;
			}
			else if (pressed)
			{
				state = ScrollBarState.Pressed;
			}
			else if (hot)
			{
				state = ScrollBarState.Hot;
			}
			else
			{
				state = ScrollBarState.Normal;
			}
			return state;
		}

		/// <summary>
		/// 取得箭头按钮绘制状态
		/// </summary>
		/// <param name="enabled">控件是否启用</param>
		/// <param name="btn">按钮标识</param>
		/// <returns>箭头按钮显示状态</returns>
		private ScrollBarArrowButtonState GetArrowButtonState(bool enabled, int btn)
		{
			// btn 0 is the start arrow and btn 1 the end arrow, matching SmallDecrement and
			// SmallIncrement in downBtn and enterBtn. The priority is the same as in
			// GetScrollBarState with one extra step: on Vista or later, an idle arrow on a hovered
			// bar gets the hover constants. Any other btn returns LeftNormal.
			ScrollBarArrowButtonState state = ScrollBarArrowButtonState.LeftNormal;
			if (scrollKind == SkinScrollBarKind.Horizontal)
			{
				switch (btn)
				{
					case 0:
						if (!enabled)
						{
							state = ScrollBarArrowButtonState.LeftDisabled;
						}
						else if (downBtn == btn)
						{
							state = ScrollBarArrowButtonState.LeftPressed;
						}
						else if (enterBtn == btn)
						{
							state = ScrollBarArrowButtonState.LeftHot;
						}
						else
						{
							if (SkinUtils.IsVistaOrUp && Hot)
							{
								state = LeftHover;
							}
							else
							{
								state = ScrollBarArrowButtonState.LeftNormal;
							}
						}
						break;
					case 1:
						if (!enabled)
						{
							state = ScrollBarArrowButtonState.RightDisabled;
						}
						else if (downBtn == btn)
						{
							state = ScrollBarArrowButtonState.RightPressed;
						}
						else if (enterBtn == btn)
						{
							state = ScrollBarArrowButtonState.RightHot;
						}
						else
						{
							if (SkinUtils.IsVistaOrUp && Hot)
							{
								state = RightHover;
							}
							else
							{
								state = ScrollBarArrowButtonState.RightNormal;
							}
						}
						break;
				}
			}
			else
			{
				switch (btn)
				{
					case 0:
						if (!enabled)
						{
							state = ScrollBarArrowButtonState.UpDisabled;
						}
						else if (downBtn == btn)
						{
							state = ScrollBarArrowButtonState.UpPressed;
						}
						else if (enterBtn == btn)
						{
							state = ScrollBarArrowButtonState.UpHot;
						}
						else
						{
							if (SkinUtils.IsVistaOrUp && Hot)
							{
								state = UpHover;
							}
							else
							{
								state = ScrollBarArrowButtonState.UpNormal;
							}
						}
						break;
					case 1:
						if (!enabled)
						{
							state = ScrollBarArrowButtonState.DownDisabled;
						}
						else if (downBtn == btn)
						{
							state = ScrollBarArrowButtonState.DownPressed;
						}
						else if (enterBtn == btn)
						{
							state = ScrollBarArrowButtonState.DownHot;
						}
						else
						{
							if (SkinUtils.IsVistaOrUp && Hot)
							{
								state = DownHover;
							}
							else
							{
								state = ScrollBarArrowButtonState.DownNormal;
							}
						}
						break;
				}
			}
			return state;
		}

		/// <summary>
		/// 开源Theme绘制版本
		/// </summary>
		private void DrawScrollTheme(SkinPaintEventArgs e)
		{
			// Visual-styles drawing with ScrollBarRenderer. When scrolling is possible, the track
			// is split at the thumb into two pieces that show press and hover separately, followed
			// by the thumb and its grip. Otherwise a single track piece covers the whole area. The
			// arrows are drawn last in both cases.
			Rectangle rect = this.ClientRectangle;
			Rectangle rt;

			//是否打开外皮
			bool enabled = Enabled && (Maximum - Minimum > 0);
			if (scrollKind == SkinScrollBarKind.Horizontal)
			{
				if (enabled)
				{
					//常规状态下的阴影部分
					ScrollBarState sbs = GetScrollBarState(this.Enabled, enterBtn == (int)ScrollEventType.LargeDecrement,
						downBtn == (int)ScrollEventType.LargeDecrement);
					// The track pieces are laid out from sp alone, so they line up with the
					// regions GetPos reports.
					rt = new Rectangle(rect.Left + sp.ScrollArrowSize,
						rect.Top, sp.ThumbPos, rect.Height);
					ScrollBarRenderer.DrawLeftHorizontalTrack(e.WinGraphics, rt, sbs);

					sbs = GetScrollBarState(this.Enabled, enterBtn == (int)ScrollEventType.LargeIncrement,
						downBtn == (int)ScrollEventType.LargeIncrement);
					rt = new Rectangle(rect.Left + sp.ScrollArrowSize + sp.ThumbPos + sp.ThumbSize,
						rect.Top, sp.ScrollArea - sp.ThumbPos - sp.ThumbSize, rect.Height);
					ScrollBarRenderer.DrawRightHorizontalTrack(e.WinGraphics, rt, sbs);

					//滚块
					rt = new Rectangle(rect.Left + sp.ScrollArrowSize + sp.ThumbPos,
						rect.Top, sp.ThumbSize, rect.Height);
					sbs = GetScrollBarState(enabled, enterBtn == (int)ScrollEventType.ThumbTrack,
						downBtn == (int)ScrollEventType.ThumbTrack);
					ScrollBarRenderer.DrawHorizontalThumb(e.WinGraphics, rt, sbs);
					ScrollBarRenderer.DrawHorizontalThumbGrip(e.WinGraphics, rt, sbs);
				}
				else
				{
					ScrollBarState sbs = GetScrollBarState(this.Enabled, enterBtn == (int)ScrollEventType.LargeDecrement,
						downBtn == (int)ScrollEventType.LargeDecrement);
					rt = new Rectangle(rect.Left + sp.ScrollArrowSize, rect.Top, sp.ScrollArea, rect.Height);
					ScrollBarRenderer.DrawLeftHorizontalTrack(e.WinGraphics, rt, sbs);
				}

				//两侧箭头按钮
				ScrollBarArrowButtonState ss = GetArrowButtonState(enabled, 0);
				rt = new Rectangle(rect.Left, rect.Top, sp.ScrollArrowSize, rect.Height);
				ScrollBarRenderer.DrawArrowButton(e.WinGraphics, rt, ss);

				ss = GetArrowButtonState(enabled, 1);
				rt = new Rectangle(rect.Right - sp.ScrollArrowSize, rect.Top, sp.ScrollArrowSize, rect.Height);
				ScrollBarRenderer.DrawArrowButton(e.WinGraphics, rt, ss);

			}
			else
			{
				if (enabled)
				{
					//常规状态下的阴影部分
					ScrollBarState sbs = GetScrollBarState(this.Enabled, enterBtn == (int)ScrollEventType.LargeDecrement,
						downBtn == (int)ScrollEventType.LargeDecrement);
					rt = new Rectangle(rect.Left, rect.Top + sp.ScrollArrowSize, rect.Width, sp.ThumbPos);
					ScrollBarRenderer.DrawUpperVerticalTrack(e.WinGraphics, rt, sbs);

					sbs = GetScrollBarState(this.Enabled, enterBtn == (int)ScrollEventType.LargeIncrement,
						downBtn == (int)ScrollEventType.LargeIncrement);
					rt = new Rectangle(rect.Left, rect.Top + sp.ScrollArrowSize + sp.ThumbPos + sp.ThumbSize,
						rect.Width, sp.ScrollArea - sp.ThumbPos - sp.ThumbSize);
					ScrollBarRenderer.DrawLowerVerticalTrack(e.WinGraphics, rt, sbs);

					//滚块
					rt = new Rectangle(rect.Left, rect.Top + sp.ScrollArrowSize + sp.ThumbPos,
						rect.Width, sp.ThumbSize);
					sbs = GetScrollBarState(enabled, enterBtn == (int)ScrollEventType.ThumbTrack,
						downBtn == (int)ScrollEventType.ThumbTrack);
					ScrollBarRenderer.DrawVerticalThumb(e.WinGraphics, rt, sbs);
					ScrollBarRenderer.DrawVerticalThumbGrip(e.WinGraphics, rt, sbs);
				}
				else
				{
					ScrollBarState sbs = GetScrollBarState(this.Enabled, enterBtn == (int)ScrollEventType.LargeDecrement,
						downBtn == (int)ScrollEventType.LargeDecrement);
					rt = new Rectangle(rect.Left, rect.Top + sp.ScrollArrowSize, rect.Width, sp.ScrollArea);
					ScrollBarRenderer.DrawUpperVerticalTrack(e.WinGraphics, rt, sbs);
				}
				//两侧箭头按钮
				ScrollBarArrowButtonState ss = GetArrowButtonState(enabled, 0);
				rt = new Rectangle(rect.Left, rect.Top, rect.Width, sp.ScrollArrowSize);
				ScrollBarRenderer.DrawArrowButton(e.WinGraphics, rt, ss);

				ss = GetArrowButtonState(enabled, 1);
				rt = new Rectangle(rect.Left, rect.Bottom - sp.ScrollArrowSize, rect.Width, sp.ScrollArrowSize);
				ScrollBarRenderer.DrawArrowButton(e.WinGraphics, rt, ss);
			}
		}

		/// <summary>
		/// 取得滚动条按钮的绘制状态
		/// </summary>
		/// <param name="enabled">是否允许</param>
		/// <param name="btn">按钮</param>
		/// <returns>绘制状态</returns>
		private int GetButtonState(bool enabled, int btn)
		{
			// Returns DrawFrameControl state flags with the same priority: inactive, pushed plus
			// flat, hot, or none. btn uses the region codes: 0 and 1 for the arrows and 5 for the
			// thumb.
			int state;
			if (!enabled)
			{
				state = (int)DFCS.INACTIVE;
			}
			else if (downBtn == btn)
			{
				state = (int)DFCS.PUSHED | (int)DFCS.FLAT;
			}
			else if (enterBtn == btn)
			{
				state = (int)DFCS.HOT;
			}
			else
			{
				state = 0;
			}
			return state;
		}

		/// <summary>
		/// 传统版本绘制滚动条
		/// </summary>
		/// <param name="e">绘图参数</param>
		private void DrawScrollDefault(SkinPaintEventArgs e)
		{
			//取得各个对象
			HandleRef hDC = new HandleRef(this, e.HDC);
			// Classic drawing. The track is filled with a checkerboard of button face and
			// highlight colors, and the pressed side of the track with the inverted pair. The
			// thumb and arrows are then drawn as frame controls.
			Rectangle rc = this.ClientRectangle;
			Win32NativeMethods.RECT rect;
			Win32NativeMethods.RECT rectBtn = new Win32NativeMethods.RECT(rc);
			//启用真实滚动条
			bool enabled = Enabled && (Maximum - Minimum > 0);

			int nBtnState;

			if (scrollKind == SkinScrollBarKind.Horizontal)
			{
				//绘制缺省状态阴影
				Rectangle rt = new Rectangle(
					rc.Left + sp.ScrollArrowSize,
					rc.Top,
					sp.ScrollArea,
					rc.Height);
				using (WindowsChessboardBrush cbBrush 
					= new WindowsChessboardBrush(e.DC, SystemColors.ButtonFace, SystemColors.ButtonHighlight))
				{
					e.WinGraphics.FillRectangle(cbBrush, rt);
				}
				//如启用滚动条，绘制按下状态的阴影
				if (enabled)
				{
					//具体绘制那一边
					if (downBtn == (int)ScrollEventType.LargeDecrement)
					{
						rt = new Rectangle(
							rc.Left + sp.ScrollArrowSize,
							rc.Top,
							sp.ThumbPos,
							rc.Height);
					}
					else if (downBtn == (int)ScrollEventType.LargeIncrement)
					{
						rt = new Rectangle(
							rc.Left + sp.ScrollArrowSize + sp.ThumbPos + sp.ThumbSize,
							rc.Top,
							sp.ScrollArea - sp.ThumbPos - sp.ThumbSize,
							rc.Height);
					}
					else
					{
						rt = Rectangle.Empty;
					}

					//绘制阴影
					if (!rt.IsEmpty)
					{
						using (WindowsChessboardBrush cbBrush = new WindowsChessboardBrush(e.DC,
							GControlPaint.InvertColor(SystemColors.ButtonFace), 
							GControlPaint.InvertColor(SystemColors.ButtonHighlight)))
						{
							e.WinGraphics.FillRectangle(cbBrush, rt);
						}
					}
					//分隔符
					rectBtn.left += sp.ScrollArrowSize + sp.ThumbPos;
					// rectBtn starts as the whole client rectangle and is narrowed to the thumb,
					// which is drawn only when scrolling is possible.
					rectBtn.right = rectBtn.left + sp.ThumbSize;
					rectBtn.top += 1;
					nBtnState = GetButtonState(enabled, 5);
					Win32NativeMethods.DrawFrameControl(hDC, ref rectBtn, 
						(int)DFC.DFC_BUTTON, nBtnState | (int)DFCS.BUTTONPUSH);
				}
				//两侧的按钮
				nBtnState = GetButtonState(enabled, 0);
				rect = Win32NativeMethods.RECT.FromXYWH(
					rc.Left,
					rc.Top,
					sp.ScrollArrowSize,
					rc.Height);
				Win32NativeMethods.DrawFrameControl(hDC, ref rect, 
					(int)DFC.DFC_SCROLL, nBtnState | (int)DFCS.SCROLLLEFT);

				nBtnState = GetButtonState(enabled, 1);
				rect = Win32NativeMethods.RECT.FromXYWH(
					rc.Right - sp.ScrollArrowSize,
					rc.Top,
					sp.ScrollArrowSize,
					rc.Height);
				Win32NativeMethods.DrawFrameControl(hDC, ref rect, 
					(int)DFC.DFC_SCROLL, nBtnState | (int)DFCS.SCROLLRIGHT);
			}
			else //垂直滚动条
			{
				//绘制缺省状态阴影
				Rectangle rt = new Rectangle(
					rc.Left,
					rc.Top + sp.ScrollArrowSize,
					rc.Width,
					sp.ScrollArea);

				using (WindowsChessboardBrush cbBrush 
					= new WindowsChessboardBrush(e.DC, SystemColors.ButtonFace, SystemColors.ButtonHighlight))
				{
					e.WinGraphics.FillRectangle(cbBrush, rt);
				}
				//如启用滚动条，绘制按下状态的阴影
				if (enabled)
				{
					//具体绘制那一边
					if (downBtn == (int)ScrollEventType.LargeDecrement)
					{
						rt = new Rectangle(
							rc.Left,
							rc.Top + sp.ScrollArrowSize,
							rc.Width,
							sp.ThumbPos);
					}
					else if (downBtn == (int)ScrollEventType.LargeIncrement)
					{
						rt = new Rectangle(
							rc.Left,
							rc.Top + sp.ScrollArrowSize + sp.ThumbPos + sp.ThumbSize,
							rc.Width,
							sp.ScrollArea - sp.ThumbPos - sp.ThumbSize);
					}
					else
					{
						rt = Rectangle.Empty;
					}
					//绘制阴影
					if (!rt.IsEmpty)
					{
						using (WindowsChessboardBrush cbBrush 
							= new WindowsChessboardBrush(e.DC, 
							GControlPaint.InvertColor(SystemColors.ButtonFace), 
							GControlPaint.InvertColor(SystemColors.ButtonHighlight)))
						{
							e.WinGraphics.FillRectangle(cbBrush, rt);
						}
					}
					//分隔符
					rectBtn.top += (sp.ScrollArrowSize + sp.ThumbPos);
					rectBtn.bottom = rectBtn.top + sp.ThumbSize;
					nBtnState = GetButtonState(enabled, 5);
					Win32NativeMethods.DrawFrameControl(hDC, ref rectBtn, 
						(int)DFC.DFC_BUTTON, nBtnState | (int)DFCS.BUTTONPUSH);
				}

				//两侧的按钮
				nBtnState = GetButtonState(enabled, 0);
				rect = Win32NativeMethods.RECT.FromXYWH(
					rc.Left,
					rc.Top,
					rc.Width,
					sp.ScrollArrowSize);
				Win32NativeMethods.DrawFrameControl(hDC, ref rect, 
					(int)DFC.DFC_SCROLL, nBtnState | (int)DFCS.SCROLLUP);
				
				nBtnState = GetButtonState(enabled, 1);
				rect = Win32NativeMethods.RECT.FromXYWH(
					rc.Left,
					rc.Bottom - sp.ScrollArrowSize,
					rc.Width,
					sp.ScrollArrowSize);
				Win32NativeMethods.DrawFrameControl(hDC, ref rect, 
					(int)DFC.DFC_SCROLL, nBtnState | (int)DFCS.SCROLLDOWN);
			}

			e.NeedFixAlpha = true;
		}

		/// <summary>
		/// 绘制滚动条
		/// </summary>
		protected override void OnPaintForeground(SkinPaintEventArgs e)
		{
			// Geometry is recomputed on every paint, so property setters only need to call
			// Invalidate.
			CalcThumb();

			//界面绘制的优先次序为
			//Skin -> VisualStyles -> Native
			if (skinHelper.IsSkinValid)
			{
				DrawScrollSkin(e);
			}
			else if (Application.RenderWithVisualStyles)
			{
				DrawScrollTheme(e);
			}
			else
			{
				DrawScrollDefault(e);
			}
		}

		/// <summary>
		/// 导致滚动条滚动
		/// </summary>
		/// <param name="type">滚动类型</param>
		/// <param name="raiseScrolling">是否发出滚动事件</param>
		private void DoScroll(ScrollEventType type, bool raiseScrolling)
		{
			// In right-to-left mode each directional type is mirrored so an arrow press moves the
			// value the other way. Thumb types are mirrored later through ReflectPosition.
			if (RightToLeft == RightToLeft.Yes)
			{
				switch (type)
				{
					case ScrollEventType.First:
						type = ScrollEventType.Last;
						break;
					case ScrollEventType.Last:
						type = ScrollEventType.First;
						break;
					case ScrollEventType.SmallDecrement:
						type = ScrollEventType.SmallIncrement;
						break;
					case ScrollEventType.SmallIncrement:
						type = ScrollEventType.SmallDecrement;
						break;
					case ScrollEventType.LargeDecrement:
						type = ScrollEventType.LargeIncrement;
						break;
					case ScrollEventType.LargeIncrement:
						type = ScrollEventType.LargeDecrement;
						break;
				}
			}
			// Calculate
			int newValue = this.Value;
			int oldValue = this.Value;
			int step;
			switch (type)
			{
				case ScrollEventType.First:
					newValue = this.Minimum;
					break;
				case ScrollEventType.Last:
					newValue = this.MaxPosition;
					break;
				case ScrollEventType.SmallDecrement:
					step = SmallChange;
					if (SnapToPage && pageSize > 0)
					{
						step = pageSize;
					}
					newValue = Math.Max(Value - step, Minimum);
					break;
				case ScrollEventType.SmallIncrement:
					step = SmallChange;
					if (SnapToPage && pageSize > 0)
					{
						step = pageSize;
					}
					newValue = Math.Min(Value + step, MaxPosition);
					break;
				case ScrollEventType.LargeDecrement:
					step = LargeChange;
					if (SnapToPage && pageSize > 0)
					{
						step = pageSize;
					}
					newValue = Math.Max(Value - step, Minimum);
					break;
				case ScrollEventType.LargeIncrement:
					step = LargeChange;
					if (SnapToPage && pageSize > 0)
					{
						step = pageSize;
					}
					newValue = Math.Min(Value + step, MaxPosition);
					break;
				case ScrollEventType.ThumbPosition:
				case ScrollEventType.ThumbTrack:
					if (RightToLeft == RightToLeft.Yes)
					{
						// In right-to-left mode the mirrored position is not clamped here; the
						// clamp below still applies.
						newValue = ReflectPosition(scrollPos);
					}
					else
					{
						newValue = CorrectToRange(scrollPos);
					}
					break;
			}

			//Empiric..
			if (SnapToPage && pageSize > 0)
			{
				// The result is rounded to the nearest page multiple: 47 with page 10 gives 50.
				newValue = (int)(Math.Round((double)newValue / pageSize) * pageSize);
			}

			// Clamping after the snap keeps the value in [Minimum, MaxPosition] even if rounding
			// went past the end.
			newValue = CorrectToRange(newValue);

			//value has been changed
			if (newValue == oldValue
				&& type != ScrollEventType.EndScroll
				&& type != ScrollEventType.ThumbPosition)
			{
				// An unchanged value raises nothing, except for EndScroll and ThumbPosition, which
				// are raised even without a change so that handlers see the scroll finish.
				return;
			}

			ScrollEventArgs se = new ScrollEventArgs(type, oldValue, newValue, ScrollOrientation);
			if (raiseScrolling)
			{
				// Scrolling handlers may change NewValue, and the result is clamped again before
				// it is applied.
				OnScrolling(se);
				se.NewValue = CorrectToRange(se.NewValue);
			}
			// The Value setter raises ValueChanged only for a real change; Scroll is raised either
			// way.
			Value = se.NewValue;

			OnScroll(se);
		}

		/// <summary>
		/// 用镜像点的形式反映点的位置
		/// </summary>
		/// <param name="position">点所在的位置</param>
		/// <returns>镜像点的位置</returns>
		private int ReflectPosition(int position)
		{
			// Only horizontal positions are mirrored, across the range less one page: Minimum 0,
			// Maximum 99, page 10 and position 20 give 69.
			if (Kind == SkinScrollBarKind.Horizontal)
			{
				return Minimum + (Maximum - pageSize) - position;
			}
			else
			{
				return position;
			}
		}

		/// <summary>
		/// 当滚动定时器到达时
		/// </summary>
		/// <param name="sender">事件源</param>
		/// <param name="e">事件参数</param>
		private void scrollTimerTick(object sender, EventArgs e)
		{
			DoScrollTick();
		}

		/// <summary>
		/// 处理滚动的动作
		/// </summary>
		private void DoScrollTick()
		{
			//连续滚动启动
			if (scrollTimer != null)
			{
				// From the first tick on, the interval is the repeat speed instead of the initial
				// delay.
				scrollTimer.Interval = SkinUtils.KeyboardSpeed;
			}

			// downBtn still holds the region pressed in LButtonDown, and an arrow simply repeats
			// its step.
			ScrollEventType st = (ScrollEventType)downBtn;
			Point pt;
			int thumbTo;
			switch (st)
			{
				//点中了滑块的两边
				case ScrollEventType.LargeDecrement:
				case ScrollEventType.LargeIncrement:
					// Track paging moves the thumb toward the cursor and stops once it arrives.
					// Forward paging stops when the thumb's middle, or one more large step, would
					// pass the cursor; backward paging is the mirror case.
					pt = PointToClient(Cursor.Position);
					if (ClientRectangle.Contains(pt))
					{
						thumbTo = PointToThumbPos(pt);
						//向后翻动
						if (st == ScrollEventType.LargeIncrement)
						{
							if (sp.ThumbPos + sp.ThumbSize / 2 > thumbTo
								|| sp.ThumbPos + sp.LargeStep > thumbTo)
							{
								// downBtn is cleared so the track no longer draws as pressed;
								// DoEndScrollTick then disposes the timer and raises EndScroll.
								downBtn = -1;
								DoEndScrollTick();
								Invalidate();
								return;
							}
						}
						//向前翻动
						else if (st == ScrollEventType.LargeDecrement)
						{
							if (sp.ThumbPos + sp.ThumbSize / 2 < thumbTo
								|| sp.ThumbPos - sp.LargeStep + sp.ThumbSize < thumbTo)
							{
								downBtn = -1;
								DoEndScrollTick();
								Invalidate();
								return;
							}
						}
					}
					else //移出去了
					{
						// Leaving the client area ends repeating; downBtn is left for LButtonUp to
						// clear.
						DoEndScrollTick();
						return;
					}
					break;
			}
			DoScroll(st, true);
		}

		/// <summary>
		/// 回收滚动动作
		/// </summary>
		private void DoEndScrollTick()
		{
			// EndScroll is raised only when a repeat timer existed, so a second call raises
			// nothing.
			if (scrollTimer != null)
			{
				scrollTimer.Dispose();
				scrollTimer = null;

				//最后再向外抛出一个EndScroll动作
				DoScroll(ScrollEventType.EndScroll, false);
			}
		}

		/// <summary>
		/// 在Value属性发生改变时发生
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected virtual void OnValueChanged(EventArgs e)
		{
			// Handlers live in the control's Events list under a private static key, so events
			// with no subscribers need no field.
			EventHandler handler = (EventHandler)Events[EventValueChanged];
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// 在完成滚动性操作时发生
		/// </summary>
		/// <param name="e">滚动性操作参数</param>
		protected virtual void OnScroll(ScrollEventArgs e)
		{
			ScrollEventHandler handler = (ScrollEventHandler)Events[EventScroll];
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// 在滚动性操作过程中发生
		/// </summary>
		/// <param name="e">滚动性操作参数</param>
		protected virtual void OnScrolling(ScrollEventArgs e)
		{
			// Raised before a new value is applied; handlers may change NewValue.
			ScrollEventHandler handler = (ScrollEventHandler)Events[EventScrolling];
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// A system settings change can alter scroll bar metrics, so the preferred size is checked
		/// again.
		/// </summary>
		protected override void OnSettingsChanged(EventArgs e)
		{
			base.OnSettingsChanged(e);
			if (GetPreferredSize(this.Size) != Size)
			{
				OnPreferredSizeChanged(e);
			}
		}
		#endregion

		#region 属性
		/// <summary>
		/// 获取缺省大小
		/// </summary>
		protected override Size DefaultSize
		{
			// The default thickness follows the system scroll bar metric, and the default length
			// is 120 pixels.
			get
			{
				if (scrollKind == SkinScrollBarKind.Horizontal)
				{
					return new Size(120, SystemInformation.HorizontalScrollBarHeight);
				}
				else
				{
					return new Size(SystemInformation.VerticalScrollBarWidth, 120);
				}
			}
		}

		/// <summary>
		/// 输入法编辑器（IME）模式
		/// </summary>
		protected override ImeMode DefaultImeMode
		{
			get
			{
				return ImeMode.Disable;
			}
		}

		/// <summary>
		/// 输入法编辑器（IME）模式
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new ImeMode ImeMode
		{
			get
			{
				return base.ImeMode;
			}
			set
			{
				base.ImeMode = value;
			}
		}

		/// <summary>
		/// 控件皮肤
		/// </summary>
		[Browsable(true)]
		[Category("DORLAVIO")]
		[Description("控件皮肤")]
		[Editor(typeof(SkinNameTypeEditor), typeof(UITypeEditor))]
		[DefaultValue(DefaultSkin)]
		public string SkinName
		{
			get
			{
				return skinHelper.SkinName;
			}
			set
			{
				// Changing the skin name repaints the bar.
				skinHelper.SkinName = value;
				Invalidate();
			}
		}

		/// <summary>
		/// 获取或设置滚动条方向
		/// </summary>
		[Description("滚动条方向，水平或垂直")]
		[Category("Behavior")]
		[DefaultValue(SkinScrollBarKind.Horizontal)]
		public SkinScrollBarKind Kind
		{
			get
			{
				return this.scrollKind;
			}
			set
			{
				// Changing orientation only repaints; the control's size is left as it is.
				if (scrollKind != value)
				{
					scrollKind = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 获取滚动条的滚动方位
		/// </summary>
		[DefaultValue(ScrollOrientation.HorizontalScroll)]
		[Category("Behavior")]
		[Browsable(false)]
		public ScrollOrientation ScrollOrientation
		{
			get
			{
				// Maps Kind to the orientation reported in ScrollEventArgs.
				if (scrollKind == SkinScrollBarKind.Horizontal)
					return ScrollOrientation.HorizontalScroll;
				return ScrollOrientation.VerticalScroll;
			}
		}

		/// <summary>
		/// 获取一个值之中用户是否拖动了滑块
		/// </summary>
		[Browsable(false)]
		public bool Tracking
		{
			get
			{
				// Read from the packed flags; only DragThumb sets it.
				return GetScrollState(GScrollBarStates.Tracking);
			}
			private set
			{
				SetScrollState(GScrollBarStates.Tracking, value);
			}
		}

		/// <summary>
		/// 获取或设置一个值之中用户是否是实时拖动滑块
		/// </summary>
		[Browsable(false)]
		private bool TrackDrag
		{
			get
			{
				return GetScrollState(GScrollBarStates.TrackDrag);
			}
			set
			{
				SetScrollState(GScrollBarStates.TrackDrag, value);
			}
		}
		/// <summary>
		/// 获取或设置一个值之中,鼠标拖动滑块的时，值是否跟着改变
		/// </summary>
		[Browsable(false)]
		[DefaultValue(false)]
		public bool TrackFeedBack
		{
			get
			{
				// When set, DragThumb and its release step follow the value that handlers actually
				// left instead of the value derived from the mouse.
				return GetScrollState(GScrollBarStates.TrackFeedBack);
			}
			set
			{
				SetScrollState(GScrollBarStates.TrackFeedBack, value);
			}
		}

		/// <summary>
		/// 拖动滑块时，是用平滑方式出现，还是聚集方式一点一点的出现
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool Smooth
		{
			get
			{
				// When set, the thumb follows the mouse pixel by pixel during a drag; when clear,
				// it jumps to the offset of the current value.
				return this.GetScrollState(GScrollBarStates.Smooth);
			}
			set
			{
				if (value != Smooth)
				{
					SetScrollState(GScrollBarStates.Smooth, value);
				}
			}
		}

		/// <summary>
		/// 步进和选择是否按页进行
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool SnapToPage
		{
			get
			{
				// Has an effect only while PageSize is above 0.
				return GetScrollState(GScrollBarStates.SnapToPage);
			}
			set
			{
				if (value != SnapToPage)
				{
					SetScrollState(GScrollBarStates.SnapToPage, value);
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 获取或设置Value的最大值。
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(100)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public int Maximum
		{
			get
			{
				return maximum;
			}
			set
			{
				if (maximum != value)
				{
					//保持合理的值
					if (minimum > value)
					{
						// A Maximum below the current Minimum pulls Minimum down, so the range
						// never becomes inverted.
						minimum = value;
					}
					//保持value在合理范围内
					if (value < this.value)
					{
						// Value is lowered through its setter, so ValueChanged fires, before
						// maximum changes. The setter checks against the old, larger maximum,
						// which the new value is below.
						Value = value;
					}
					this.maximum = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 获取或设置Value的最小值。
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(0)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public int Minimum
		{
			get
			{
				return minimum;
			}
			set
			{
				if (minimum != value)
				{
					//保持一定的合理性
					if (maximum < value)
					{
						// Maximum and the value are raised by writing the fields directly, so no
						// ValueChanged is raised here.
						maximum = value;
					}
					//保持value一定的合理性
					if (value > this.value)
					{
						this.value = value;
					}
					minimum = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 获取或设置最小滑块大小的属性
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(0)]
		public int MinThumbSize
		{
			get
			{
				return minThumbSize;
			}
			set
			{
				if (value != minThumbSize)
				{
					// 0 lets CalcThumb choose the floor. A positive value is the floor and, when
					// there is no page size, also the thumb length itself.
					minThumbSize = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 获取或设置当前滑块的位置
		/// </summary>
		[Category("Behavior")]
		[Bindable(true)]
		[DefaultValue(0)]
		public int Value
		{
			get
			{
				return this.value;
			}
			set
			{
				//按页滚动左对齐
				if (SnapToPage && pageSize > 0)
				{
					// The value is rounded to the nearest page multiple before the range check: 23
					// with page 10 becomes 20.
					value = (int)(Math.Round((double)value / pageSize) * pageSize);
				}

				if (this.value != value)
				{
					// The check is against Maximum rather than MaxPosition, so this setter can
					// place the value inside the last page, which the scroll code does not do.
					if (value < minimum || value > maximum)
					{
						throw new ArgumentOutOfRangeException("Value");
					}

					this.value = value;
					// During a drag DragThumb repaints the thumb itself, so no invalidation is
					// needed.
					if (!Tracking)
					{
						Invalidate();
					}
					// ValueChanged fires only when the stored value changes.
					OnValueChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// 获取或设置单击该控件下端或右端箭头按钮时，Value 属性要更改的值。
		/// </summary>
		[DefaultValue(1)]
		[Category("Behavior")]
		public int SmallChange
		{
			// The reported step is the smaller of the two stored steps: SmallChange 20 with
			// LargeChange 10 reads as 10.
			get
			{
				//大距离不能比小距离小，尽管小距离可以大于大距离
				return Math.Min(smallChange, largeChange);
			}
			set
			{
				if (smallChange != value)
				{
					// Negative steps are rejected; 0 is accepted.
					if (value < 0)
					{
						throw new ArgumentOutOfRangeException("SmallChange");
					}
					smallChange = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 获取或设置用户单击滚动条与滚动框之间的滚动条时，Value 属性更改的值
		/// </summary>
		[Category("Behavior")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[DefaultValue(10)]
		public int LargeChange
		{
			get
			{
				// The large step never exceeds the number of positions: a range of 0 to 5 limits
				// it to 6.
				int range = maximum - minimum;
				return Math.Min(this.largeChange, range + 1);
			}
			set
			{
				if (largeChange != value)
				{
					if (value < 0)
					{
						throw new ArgumentOutOfRangeException("LargeChange");
					}
					this.largeChange = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 由多少条数据组成一页
		/// </summary>
		[Category("Behavior")]
		public int PageSize
		{
			get
			{
				return pageSize;
			}
			set
			{
				// Changing PageSize only repaints; Value is not re-clamped to the new MaxPosition
				// until the next scroll.
				if (value != pageSize)
				{
					pageSize = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 实际允许的最大值
		/// </summary>
		[Browsable(false)]
		public int MaxPosition
		{
			get
			{
				//分页是不可能超过这个值
				if (pageSize > 0)
				{
					// With paging, the last valid value still leaves a full page in view: Maximum
					// 99 and page 10 give 90.
					return Maximum - pageSize + 1;
				}
				else
				{
					return Maximum;
				}
			}
		}

		/// <summary>
		/// 获取或设置滚动条箭头按钮大小，如为0则采用默认值
		/// </summary>
		[Category("Behavior")]
		public int ArrowSize
		{
			// A stored size of 0 or more is returned as is. Otherwise a skin arrow part whose size
			// is -1 gives 0. In every other case the arrow length is the system vertical scroll
			// bar width for horizontal bars, or the horizontal scroll bar height for vertical
			// bars.
			get
			{
				//如果用户指定了滚动条箭头按钮大小
				//则返回
				if (this.arrowSize >= 0)
				{
					return this.arrowSize;
				}
				
				//采用默认值
				SkinItemPart skinPart;
				switch (ScrollOrientation)
				{
					case ScrollOrientation.HorizontalScroll:
						skinPart = skinHelper.LoadSkinPart(SkinScrollBarRender.HorLeftArrow);
						if (skinPart != null && skinPart.Position.Width == -1)
						{
							//表明没有控制按钮的大小
							return 0;
						}
						else
						{
							return SystemScrollBarWidth;
						}
					case ScrollOrientation.VerticalScroll:
					default:
						skinPart = skinHelper.LoadSkinPart(SkinScrollBarRender.VerTopArrow);
						if (skinPart != null && skinPart.Position.Height == -1)
						{
							//表明没有控制按钮的大小
							return 0;
						}
						else
						{
							return SystemScrollBarHeight;
						}
				}
			}
			set
			{
				if (value != this.arrowSize)
				{
					// The size is stored and the bar repainted; CalcThumb still halves it when the
					// bar is too short for two arrows.
					this.arrowSize = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 不再显示基类Text属性
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}

		/// <summary>
		/// 获取水平滚动条的高度
		/// </summary>
		public static int SystemScrollBarHeight
		{
			get
			{
				// Read once and cached for all instances, with 0 marking not yet read, so later
				// changes to the system metric are not seen here.
				if (systemScrollBarHeight == 0)
				{
					systemScrollBarHeight = SystemInformation.HorizontalScrollBarHeight;
				}
				return systemScrollBarHeight;
			}
		}

		/// <summary>
		/// 获取垂直滚动条的宽度
		/// </summary>
		public static int SystemScrollBarWidth
		{
			get
			{
				if (systemScrollBarWidth == 0)
				{
					// Cached the same way as the height, with 0 marking not yet read.
					systemScrollBarWidth = SystemInformation.VerticalScrollBarWidth;
				}
				return systemScrollBarWidth;
			}
		}
		#endregion

		#region 事件
		/// <summary>
		/// Keys for the control's Events list; each event has one key instance shared by all scroll
		/// bars.
		/// </summary>
		private static readonly object EventValueChanged = new object();
		private static readonly object EventScroll = new object();
		private static readonly object EventScrolling = new object();

		/// <summary>
		/// Value属性值改变事件
		/// </summary>
		[Category("Action")]
		public event EventHandler ValueChanged
		{
			add
			{
				Events.AddHandler(EventValueChanged, value);
			}
			remove
			{
				Events.RemoveHandler(EventValueChanged, value);
			}
		}

		/// <summary>
		/// 滚动条滚动事件
		/// </summary>
		[Category("Action")]
		public event ScrollEventHandler Scroll
		{
			add
			{
				Events.AddHandler(EventScroll, value);
			}
			remove
			{
				Events.RemoveHandler(EventScroll, value);
			}
		}

		/// <summary>
		/// 滚动条正在滚动事件
		/// </summary>
		[Category("Action")]
		public event ScrollEventHandler Scrolling
		{
			add
			{
				Events.AddHandler(EventScrolling, value);
			}
			remove
			{
				Events.RemoveHandler(EventScrolling, value);
			}
		}
		#endregion
		
		#region 其他类型定义
		/// <summary>
		/// Bit flags packed into the states field; SetScrollState and GetScrollState set and test
		/// them.
		/// </summary>
		[Flags]
		private enum GScrollBarStates : sbyte
		{
			//状态
			Tracking = 0x0001,
			TrackDrag = 0x0002,
			Smooth = 0x0004,
			SnapToPage = 0x0008,

			TrackFeedBack = 0x0010,
		}

		/// <summary>
		/// Geometry filled by CalcThumb and read by hit testing, dragging and drawing. Offsets are
		/// in pixels from the inner edge of the first arrow.
		/// </summary>
		internal struct ScrollBarPos
		{
			/// <summary>
			/// 滚动区域大小
			/// </summary>
			public int ScrollArea;
			
			/// <summary>
			/// 滚动条两端箭头按钮大小
			/// </summary>
			public int ScrollArrowSize;
			
			/// <summary>
			/// 滑块大小
			/// </summary>
			public int ThumbSize;
			
			/// <summary>
			/// 滑块的位置
			/// </summary>
			public int ThumbPos;
			
			/// <summary>
			/// 连续滚动的大小值
			/// </summary>
			public int LargeStep;
		}
		
		#endregion
	}
}
