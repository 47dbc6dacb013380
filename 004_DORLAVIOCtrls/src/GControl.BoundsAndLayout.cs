/*
 * Manages the geometry of a windowless control that lives inside a parent container: its bounds,
 * client rectangle, anchor data, scaling, repaint requests, coordinate mapping and hit testing.
 * Bounds changes go through SetBounds to SetBoundsCore and then to the private SetBoundsInternal,
 * which clamps the size, records which parts were set, updates anchor rules and the client
 * rectangle, raises change events and asks the parent to re-layout. Repaint requests and point or
 * rectangle conversions all climb the parent chain the same way, applying this control's
 * Transform, its Location and, for client controls of a virtually scrolled parent, the parent's
 * scroll position. A shared LayoutSuspending flag decides whether a bounds change also
 * invalidates, re-lays out and resets scaling.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using DORLAVIO.Threading;

namespace DORLAVIO.Ctrls
{
	public partial class GControl : Component, ISupportOleDropSource, IGToolTipControl, IFocusableGControl
	{
		#region Invoking
		/// <summary>
		/// Returns null both when CanInvoke is false and when BeginInvoke throws; the exception is
		/// only written to the trace, so callers must check for null instead of catching.
		/// </summary>
		public IAsyncResult SafeBeginInvoke(Delegate method, params object[] args)
		{
			try{
				if(this.CanInvoke)
					return this.BeginInvoke(method, args);
			}
			catch(Exception ex){
				System.Diagnostics.Trace.WriteLine("SafeBeginInvoke Error: " + ex.Message);
				System.Diagnostics.Trace.Write(ex.StackTrace);
			}
			return null;
		}

		/// <summary>
		/// Blocks until the operation finishes and returns its result. The argument must be a
		/// DispatcherOperation, so a null returned by SafeBeginInvoke must not be passed here.
		/// </summary>
		public object EndInvoke(IAsyncResult asyncResult)
		{
			DispatcherOperation op = (DispatcherOperation)asyncResult;
			op.Wait();
			return op.Result;
		}
		#endregion

		#region Bounds and ClientRectangle
		/// <summary>
		/// Rebuilds the client rectangle from the full size through the virtual hook. Repaint and
		/// ClientSizeChanged happen only when the result differs, so repeated calls are cheap.
		/// </summary>
		public void AdjustClientRect()
		{
			Rectangle rect = new Rectangle(0, 0, Width, Height);
			AdjustClientRect(ref rect);
			if(clientRectangle != rect){
				clientRectangle = rect;
				Invalidate();
				OnClientSizeChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Hook for derived controls to shrink the client area. For example, a 2-pixel border on a
		/// 100x50 control would turn (0,0,100,50) into (2,2,96,46). The base leaves the full
		/// rectangle.
		/// </summary>
		protected virtual void AdjustClientRect(ref Rectangle rect)
		{
		}

		/// <summary>
		/// Adds the current non-client margin (Size minus ClientSize) to the requested client size.
		/// Example: Size 120x80 with ClientSize 100x60 and a request of 200x100 gives 220x120. This
		/// assumes the margin does not change with size.
		/// </summary>
		protected virtual Size SizeFromClientSize(Size clientSize)
		{
			Size currentSize = this.Size;
			Size currentClientSize = this.ClientSize;

			return new Size(clientSize.Width + currentSize.Width - currentClientSize.Width, clientSize.Height + currentSize.Height - currentClientSize.Height);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void SetClientSizeCore(Size newClientSize)
		{
			Size = SizeFromClientSize(newClientSize);
		}
		#endregion

		#region Anchor
		/// <summary>
		/// Returns early while AnchorMove is set, leaving the stored rules as they are. A plain
		/// Top|Left anchor needs no reference, so only the parent size is cleared.
		/// </summary>
		public void UpdateAnchorRules()
		{
			if(GetState(GControlStates.AnchorMove))
				return;

			AnchorStyles anchor = Anchor;
			if(anchor == (AnchorStyles.Top | AnchorStyles.Left)){
				originalParentSize = Size.Empty;
				return;
			}

			// Both fields of the starting value are overwritten below. Each axis stores one
			// number: the size when both edges are anchored, the near edge when only the far edge
			// is anchored, and otherwise the centre. For example, Left 10 and Width 40 with no
			// horizontal anchor store 30.
			Size dockOffset = AnchorRules;
			if((anchor & AnchorStyles.Right) == AnchorStyles.Right){
				if((anchor & AnchorStyles.Left) == AnchorStyles.Left)
					dockOffset.Width = Width;
				else
					dockOffset.Width = Left;
			}
			else{
				dockOffset.Width = Left + Width / 2;
			}

			if((anchor & AnchorStyles.Bottom) == AnchorStyles.Bottom){
				if((anchor & AnchorStyles.Top) == AnchorStyles.Top){
					dockOffset.Height = Height;
				}
				else{
					dockOffset.Height = Top;
				}
			}
			else{
				dockOffset.Height = Top + Height / 2;
			}

			AnchorRules = dockOffset;
			// The parent's display size is recorded alongside the rules as the reference they were
			// taken against.
			if(parent != null)
				OriginalParentSize = parent.DisplayRectangle.Size;
		}
		#endregion

		#region Re-layout
		/// <summary>
		/// Only client controls that have a parent forward the request; others are ignored.
		/// </summary>
		private void RequestReLayout(bool force)
		{
			if(parent != null && IsClientControl)
				parent.RequestReLayout(this, force);
		}

		public void RequestReLayout()
		{
			RequestReLayout(false);
		}
		#endregion

		#region Bounds
		public virtual void UpdateBounds()
		{
		}

		/// <summary>
		/// Even when nothing changes, scaling is reinitialised and HaveBounds is set, so an
		/// explicit call still marks the bounds as set.
		/// </summary>
		public void SetBounds(int x, int y, int width, int height)
		{
			if(x != bounds.Left || y != bounds.Top || width != bounds.Width || height != bounds.Height){
				SetBoundsCore(x, y, width, height, BoundsSpecified.All);
			}else{
				InitScaling(BoundsSpecified.All);
				SetState(GControlStates.HaveBounds, true);
			}
		}

		/// <summary>
		/// Parts missing from specified take the current values. Example: specified X|Width with
		/// (5,99,30,99) on a control at (0,0,20,10) becomes (5,0,30,10).
		/// </summary>
		public void SetBounds(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if((specified & BoundsSpecified.X) == 0)
				x = Left;

			if((specified & BoundsSpecified.Y) == 0)
				y = Top;
			
			if((specified & BoundsSpecified.Width) == 0)
				width = Width;
			
			if((specified & BoundsSpecified.Height) == 0)
				height = Height;

			// When the result equals the current bounds, only the Have flags for the specified
			// parts are set. No events are raised.
			if(Left != x || Top != y || Width != width || Height != height){
				SetBoundsCore(x, y, width, height, specified);
			}else{
				InitScaling(specified);
				
				if((specified & BoundsSpecified.X) == BoundsSpecified.X)
					SetState(GControlStates.HaveLeft, true);
				if((specified & BoundsSpecified.Y) == BoundsSpecified.Y)
					SetState(GControlStates.HaveTop, true);

				if((specified & BoundsSpecified.Width) == BoundsSpecified.Width)
					SetState(GControlStates.HaveWidth, true);
				if((specified & BoundsSpecified.Height) == BoundsSpecified.Height)
					SetState(GControlStates.HaveHeight, true);
			}
		}

		/// <summary>
		/// Unpacks the rectangle so overrides of the four-int overload also apply here.
		/// </summary>
		public void ApplyBoundsConstrains(ref Rectangle newBounds)
		{
			int x = newBounds.X;
			int y = newBounds.Y;
			int width = newBounds.Width;
			int height = newBounds.Height;

			ApplyBoundsConstrains(ref x, ref y, ref width, ref height);

			newBounds.X = x;
			newBounds.Y = y;
			newBounds.Width = width;
			newBounds.Height = height;
		}

		/// <summary>
		/// Limits apply only when their state flag is set, and a zero component means no limit. The
		/// minimum is applied first, so a maximum below it wins. Example: min 50x0 and max 80x0
		/// turn width 100 into 80 and width 30 into 50. The base never moves x or y.
		/// </summary>
		public virtual void ApplyBoundsConstrains(ref int x, ref int y, ref int width, ref int height)
		{
			if(GetState(GControlStates.HaveMinimumSize)){
				Size minSize = MinimumSize;
				if(minSize.Width > 0)
					width = System.Math.Max(width, minSize.Width);
				if(minSize.Height > 0)
					height = System.Math.Max(height, minSize.Height);
			}
			if(GetState(GControlStates.HaveMaximumSize)){
				Size maxSize = MaximumSize;
				if(maxSize.Width > 0)
					width = System.Math.Min(width, maxSize.Width);
				if(maxSize.Height > 0)
					height = System.Math.Min(height, maxSize.Height);
			}
		}

		/// <summary>
		/// Passes the current LayoutSuspending value, so when called from the public
		/// SetBoundsInternal the change skips invalidation, re-layout and InitScaling.
		/// </summary>
		protected virtual void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			SetBoundsInternal(x, y, width, height, specified, this.LayoutSuspending);
		}

		/// <summary>
		/// Moves by a delta through SetBoundsInternal, so with the base SetBoundsCore the move is
		/// applied while LayoutSuspending is true.
		/// </summary>
		public void OffsetBy(int xdelta, int ydelta)
		{
			SetBoundsInternal(Left + xdelta, Top + ydelta, Width, Height, BoundsSpecified.All);
		}

		internal void SetBoundsInternal(int x, int y, int width, int height)
		{
			SetBoundsInternal(x, y, width, height, BoundsSpecified.All);
		}

		/// <summary>
		/// Runs SetBoundsCore with LayoutSuspending set to true. The finally block clears it to
		/// false even if SetBoundsCore throws.
		/// </summary>
		public void SetBoundsInternal(int x, int y, int width, int height, BoundsSpecified specified)
		{
			LayoutSuspending = true;
			try{
				SetBoundsCore(x, y, width, height, specified);
			}
			finally{
				LayoutSuspending = false;
			}
		}

		/// <summary>
		/// Core of every bounds change: clamp, compare with the stored bounds, update state, then
		/// notify. InitScaling at the end also runs when nothing changed, unless layout is
		/// suspended.
		/// </summary>
		private void SetBoundsInternal(int x, int y, int width, int height, BoundsSpecified specified, bool isLayoutSuspending)
		{
			ApplyBoundsConstrains(ref x, ref y, ref width, ref height);

			bool location = bounds.Left != x || bounds.Top != y;
			bool size = bounds.Width != width || bounds.Height != height;

			if(location || size){
				if((specified & BoundsSpecified.X) == BoundsSpecified.X)
					SetState(GControlStates.HaveLeft, true);
				if((specified & BoundsSpecified.Y) == BoundsSpecified.Y)
					SetState(GControlStates.HaveTop, true);

				if((specified & BoundsSpecified.Width) == BoundsSpecified.Width)
					SetState(GControlStates.HaveWidth, true);
				if((specified & BoundsSpecified.Height) == BoundsSpecified.Height)
					SetState(GControlStates.HaveHeight, true);

				// This invalidation runs before bounds is replaced; the one after the update
				// covers the new placement.
				if(!isLayoutSuspending)
					Invalidate(GControlInvalidateFlags.DiscardCache);

				bounds = new Rectangle(x, y, width, height);
				// Anchor rules depend on the new Left, Top, Width and Height, so they are
				// refreshed right after bounds is assigned.
				UpdateAnchorRules();
			
				bool clientSize = false;
				// These flags are true only while the change events below are raised, so handlers
				// can tell what moved. They are reset at the end.
				this.IsLocationChanging = location;
				this.IsSizeChanging = size;
				// The client rectangle depends only on width and height, so a pure move leaves it,
				// the bitmap cache and the transform alone.
				if(size){
					Rectangle clientRect = new Rectangle(0, 0, width, height);
					AdjustClientRect(ref clientRect);
					clientSize = (clientRect != this.clientRectangle);
					if(clientSize)
						this.clientRectangle = clientRect;

					DiscardBitmapCache();
					// On a resize, a rotated control's transform is disposed and cleared.
					ClearRotationTransform();
				}

				if(!isLayoutSuspending)
					Invalidate(GControlInvalidateFlags.None);

				// Events fire in a fixed order: LocationChanged, SizeChanged, then
				// ClientSizeChanged. The parent re-layout request comes after all of them.
				if(location)
					OnLocationChanged(EventArgs.Empty);

				if(size){
					OnSizeChanged(EventArgs.Empty);
				}

				if(clientSize)
					OnClientSizeChanged(EventArgs.Empty);

				if(!isLayoutSuspending)
					RequestReLayout(false);

				this.IsSizeChanging = false;
				this.IsLocationChanging = false;
			}

			if(!isLayoutSuspending)
				InitScaling(specified);
		}
		#endregion

		#region Scaling
		/// <summary>
		/// Uses one factor for both the required and the remaining parts, with this control as the
		/// requester.
		/// </summary>
		public void Scale(SizeF factor)
		{
			ScaleControl(factor, factor, this);
		}
		
		public void Scale(SizeF includedFactor, SizeF excludedFactor, IControl requestingControl)
		{
			// A requester that is not a GControl arrives as null.
			Scale(includedFactor, excludedFactor, requestingControl as GControl);
		}

		public virtual void Scale(SizeF includedFactor, SizeF excludedFactor, GControl requestingControl)
		{
			ScaleControl(includedFactor, excludedFactor, requestingControl);
		}

		/// <summary>
		/// Parts in RequiredScaling get includedFactor and all other parts get excludedFactor.
		/// Example: RequiredScaling X|Y gives included X|Y and excluded Width|Height. An empty
		/// SizeF (0x0) disables its half.
		/// </summary>
		internal void ScaleControl(SizeF includedFactor, SizeF excludedFactor, GControl requestingControl)
		{
			BoundsSpecified included = BoundsSpecified.None, excluded = BoundsSpecified.None;
			if(!includedFactor.IsEmpty)
				included = RequiredScaling;

			if (!excludedFactor.IsEmpty)
				excluded = (excluded | ~this.RequiredScaling) & BoundsSpecified.All;

			if (included != BoundsSpecified.None)
				ScaleControl(includedFactor, included);

			if (excluded != BoundsSpecified.None)
				ScaleControl(excludedFactor, excluded);

			// After the required parts have been scaled, RequiredScaling is cleared, so a later
			// call scales every part with the excluded factor.
			if(!includedFactor.IsEmpty){
				RequiredScaling = BoundsSpecified.None;
				RequiredScalingEnabled = false;
			}
		}

		/// <summary>
		/// Saves the min and max sizes and whether they are explicitly set, then clears them so
		/// they do not clamp the scaled bounds while they are computed.
		/// </summary>
		protected virtual void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			Rectangle zeroRect = Rectangle.Empty;
			Size minSize = MinimumSize, maxSize = MaximumSize;
			bool minSet = ShouldSerializeMinimumSize();
			bool maxSet = ShouldSerializeMaximumSize();
			bool autoSize = AutoSizeInternal;
			MinimumSizeInternal = Size.Empty;
			MaximumSizeInternal = Size.Empty;

			Rectangle newBounds = GetScaledBounds(Bounds, factor, specified);

			float factorWidth = factor.Width;
			float factorHeight = factor.Height;

			// adjust padding & margin
			System.Windows.Forms.Padding padding = propertyStore.GetPadding(PropPadding);
			System.Windows.Forms.Padding margin = propertyStore.GetPadding(PropMargin);

			// clear the specified flags if the factor for that direction is one.
			if (factorWidth == 1) {
				specified &= ~(BoundsSpecified.X | BoundsSpecified.Width);
			}
			if (factorHeight == 1) {
				specified &= ~(BoundsSpecified.Y | BoundsSpecified.Height);
			}

			// scale padding and margin horizontally.
			if (factorWidth != 1) {
				// Math.Round uses round-half-to-even here, so a padding of 3 at factor 1.5 gives
				// 4.5, which rounds to 4.
				padding.Left = (int) Math.Round( padding.Left * factorWidth );
				padding.Right = (int) Math.Round( padding.Right * factorWidth );
				margin.Left = (int) Math.Round( margin.Left * factorWidth );
				margin.Right = (int) Math.Round( margin.Right * factorWidth );
			}

			// scale padding and margin vertically.
			if (factorHeight != 1) {
				padding.Top = (int) Math.Round( padding.Top * factorHeight );
				padding.Bottom = (int) Math.Round( padding.Bottom * factorHeight );
				margin.Top = (int) Math.Round( margin.Top * factorHeight );
				margin.Bottom = (int) Math.Round( margin.Bottom * factorHeight );
			}

			// only set padding and margin if they should be serialized.
			if (ShouldSerializePadding()) {
				propertyStore.SetPadding(PropPadding, padding);
			}
			if (ShouldSerializeMargin()) {
				propertyStore.SetPadding(PropMargin, margin);
			}
			
			// extraPadding is the size of an empty rectangle, so the subtract and add pairs below
			// leave the sizes as scaled.
			Size extraPadding = zeroRect.Size;

			// scale the minimum and maximum size constraints.
			if (!minSize.IsEmpty)
			{
				minSize -= extraPadding;
				minSize = ScaleSize(LayoutUtils.UnionSizes(Size.Empty, minSize), factor.Width, factor.Height) + extraPadding;
			}

			if (!maxSize.IsEmpty)
			{
				maxSize -= extraPadding;
				maxSize = ScaleSize(LayoutUtils.UnionSizes(Size.Empty, maxSize), factor.Width, factor.Height) + extraPadding;
			}

			// The scaled size is first limited by the scaled maximum, where zero is treated as
			// unbounded, and then raised to the scaled minimum.
			Size newMax = LayoutUtils.ConvertZeroToUnbounded(maxSize);
			Size bounds = LayoutUtils.IntersectSizes(newBounds.Size, newMax);
			bounds = LayoutUtils.UnionSizes(bounds, minSize); // maxsize must never be smaller than the min size
			
			// Constraints are restored only when they were explicitly set; otherwise they stay
			// empty after scaling.
			if(minSet){
				MinimumSizeInternal = minSize;
			}
			
			if(maxSet){
				MaximumSizeInternal = maxSize;
			}

			// now set the new bounds
			SetBoundsCore(newBounds.X, newBounds.Y, bounds.Width, bounds.Height, BoundsSpecified.All);
		}

		/// <summary>
		/// Dimensions with FixedWidth or FixedHeight style keep their size. Example: 40x20 scaled
		/// by 1.25 and 1.5 gives 50x30.
		/// </summary>
		internal Size ScaleSize(Size startSize, float x, float y)
		{
			Size size = startSize;

			if (!this.GetStyle(ControlStyles.FixedWidth))
				size.Width = (int) Math.Round(size.Width * x);

			if (!this.GetStyle(ControlStyles.FixedHeight))
				size.Height = (int) Math.Round(size.Height * y);

			return size;
		}

		/// <summary>
		/// Scales edges rather than lengths, so neighbouring controls round to matching edges.
		/// Example: X 10, Width 15, factor 1.5 gives newX 15 and right edge round(37.5)=38, so
		/// width 23, whereas round(22.5) would give 22. If Width is specified without X, the width
		/// is measured from the unscaled X.
		/// </summary>
		protected virtual Rectangle GetScaledBounds(Rectangle bounds, SizeF factor, BoundsSpecified specified)
		{
			float x = factor.Width; 
			float y = factor.Height;
			int newX = bounds.X;
			int newY = bounds.Y;

			if ((specified & BoundsSpecified.X) != 0)
				newX = (int) Math.Round((bounds.X * x));

			if ((specified & BoundsSpecified.Y) != 0)
				newY = (int) Math.Round((bounds.Y * y));

			int newWidth = bounds.Width;
			int newHeight = bounds.Height;

			// don't allow a fractional component to contribute to the width or height of the control... 
			if ((controlStyle & ControlStyles.FixedWidth) != ControlStyles.FixedWidth && (specified & BoundsSpecified.Width) != 0)
				newWidth = (int) Math.Round((bounds.X + bounds.Width) * x) - newX;

			if ((controlStyle & ControlStyles.FixedHeight) != ControlStyles.FixedHeight && (specified & BoundsSpecified.Height) != 0)
				newHeight = (int) Math.Round((bounds.Y + bounds.Height) * y) - newY;

			return new Rectangle(newX, newY, newWidth, newHeight);
		}
		#endregion

		#region GetPreferredSize
		/// <summary>
		/// The base ignores the proposal and reports the current size.
		/// </summary>
		protected virtual Size GetPreferredSizeCore(Size proposedSize)
		{
			return Size;
		}

		/// <summary>
		/// A zero component means unconstrained and becomes Int32.MaxValue before overrides see it.
		/// </summary>
		public virtual Size GetPreferredSize(Size proposedSize)
		{
			if (proposedSize.Width == 0)
				proposedSize.Width = Int32.MaxValue;

			if(proposedSize.Height == 0)
				proposedSize.Height = Int32.MaxValue;

			return GetPreferredSizeCore(proposedSize);
		}
		#endregion

		#region AdjustSize
		/// <summary>
		/// Does nothing unless AutoSize is on. Size.Empty asks for an unconstrained preferred size.
		/// </summary>
		public virtual void AdjustSize()
		{
			if (!this.AutoSize)
				return;

			AdjustSize(Size.Empty);
		}

		/// <summary>
		/// Resizes to the clamped preferred size and shifts the position to keep the anchored edge.
		/// Example: x 10, width 100, new width 60 gives newX 30 with no horizontal anchor and 50
		/// with Right only. Integer division truncates, so a new width of 61 gives an offset of 19.
		/// </summary>
		public virtual void AdjustSize(Size proposedSize)
		{
			int x = bounds.Left;
			int y = bounds.Top;
			int width = bounds.Width;
			int height = bounds.Height;
			Size prefSize = GetPreferredSize(proposedSize);
			AnchorStyles anchor = Anchor;
			int newX = x, newY = y, newWidth = prefSize.Width, newHeight = prefSize.Height;

			ApplyBoundsConstrains(ref newX, ref newY, ref newWidth, ref newHeight);

			// Repositioning happens only when GetState reports the Left and Width flags and the
			// width actually changed.
			if (GetState(GControlStates.HaveLeft | GControlStates.HaveWidth) && newWidth != width)
			{
				AnchorStyles horzAnchor = anchor & (AnchorStyles.Left | AnchorStyles.Right);
				if (horzAnchor == AnchorStyles.None)
				{
					// Center based on bounds
					newX = x + (width - newWidth) / 2;
				}
				else if (horzAnchor == AnchorStyles.Right)
				{
					// Right only, move to maintain right edge
					newX = x + (width - newWidth);
				}
			}

			if (GetState(GControlStates.HaveTop | GControlStates.HaveHeight) && newHeight != height)
			{
				switch (anchor & (AnchorStyles.Top | AnchorStyles.Bottom))
				{
					case AnchorStyles.None:
						newY = y + (height - newHeight) / 2;
						break;

					case AnchorStyles.Bottom:
						newY = y + (height - newHeight);
						break;
				}
			}
			
			// BoundsSpecified.None means the base SetBoundsInternal sets no Have flags for this
			// automatic resize.
			SetBoundsCore(newX, newY, newWidth, newHeight, BoundsSpecified.None);
		}
		#endregion

		#region Invalidate
		/// <summary>
		/// Both overloads pass NoCheckVisible, so the repaint is sent even when VisibleCore is
		/// false.
		/// </summary>
		private void InvalidateForce()
        {
			InvalidateForce(RenderClientRectangle);
        }

		private void InvalidateForce(Rectangle rect)
		{
			Invalidate(rect, GControlInvalidateFlags.NoCheckVisible);
		}

		/// <summary>
		/// Goes through Invalidate(Rectangle), which adds DiscardCache.
		/// </summary>
		public void Invalidate()
		{
			if(this.VisibleCore && !LockingUpdate && !IsDisposed)
				Invalidate(RenderClientRectangle);
		}

		public void InvalidateClient()
		{
			if(this.VisibleCore && !LockingUpdate && !IsDisposed)
				Invalidate(ClientRectangle);
		}

		public void Invalidate(Rectangle rect)
		{
			Invalidate(rect, GControlInvalidateFlags.DiscardCache);
		}

		/// <summary>
		/// Checks only locking and disposal here; the visibility check happens in the core
		/// overload.
		/// </summary>
		public void Invalidate(GControlInvalidateFlags flags)
		{
			if(!LockingUpdate && !IsDisposed)
				Invalidate(RenderClientRectangle, flags);
		}

		/// <summary>
		/// Takes a rectangle in client coordinates. It is forwarded to the parent only when the
		/// control has a parent, is visible (or NoCheckVisible is set), is not locked or disposed,
		/// and the parent's layout is not suspended.
		/// </summary>
		public virtual void Invalidate(Rectangle rect, GControlInvalidateFlags flags)
		{
			bool noCheckVisible = (flags & GControlInvalidateFlags.NoCheckVisible) == GControlInvalidateFlags.NoCheckVisible;
			bool visible = noCheckVisible || VisibleCore;
			if(parent != null){
				if(visible && !LockingUpdate && !IsDisposed && !parent.LayoutSuspended){
					if(ClipToBounds && (flags & GControlInvalidateFlags.NoClipToBounds) != GControlInvalidateFlags.NoClipToBounds)
						rect.Intersect(RenderClientRectangle);
				
					rect = RectToParent(rect);

					// With HotFade the cache is only marked stale through UpdateCacheRequired and
					// dropped later by CheckDiscardBitmapCache; otherwise it is dropped now.
					if((flags & GControlInvalidateFlags.DiscardCache) == GControlInvalidateFlags.DiscardCache){
						if(HotFade)
							SetState(GControlStates.UpdateCacheRequired, true);
						else
							DiscardBitmapCache();
					}

					((IControl)parent).Invalidate(rect);
				}
			}
			
			// Raised in every case. The rectangle is in parent coordinates when it was forwarded
			// and in client coordinates otherwise.
			OnInvalidated(new InvalidateEventArgs(rect));
		}
		#endregion

		#region PointToScreen & ClientToWindow
		/// <summary>
		/// Without a transform every mapping in this group returns its input unchanged. The CtoP
		/// methods apply Transform and the PtoC methods apply its inverse.
		/// </summary>
		public Rectangle CtoPTransformRectangle(Rectangle rect)
		{
			if(!HasTransform)
				return rect;

			return Transform.TransformRectangle(rect);
		}

		public Rectangle PtoCTransformRectangle(Rectangle rect)
		{
			if(!HasTransform)
				return rect;

			return Transform.InvertTransformRectangle(rect);
		}

		public void CtoPTransformVectors(PointF[] pts)
		{
			if(HasTransform){
				Transform.TransformVectors(pts);
			}
		}

		public void PtoCTransformVectors(PointF[] pts)
		{
			if(HasTransform){
				Transform.InvertTransformVectors(pts);
			}
		}

		public Point PtoCTransformPoint(Point pt)
		{
			if(!HasTransform)
				return pt;

			return Transform.InvertTransformPoint(pt);
		}

		public Point CtoPTransformPoint(Point pt)
		{
			if(!HasTransform)
				return pt;

			return Transform.TransformPoint(pt);
		}

		/// <summary>
		/// Only a control with nonzero rotation loses its transform here.
		/// </summary>
		private void ClearRotationTransform()
		{
			if(RotationInternal != 0.0){
				GControlTransform transform = TransformInternal;
				if(transform != null){
					transform.Dispose();
					TransformInternal = null;
				}
			}
		}
		#endregion

		#region BitmapCache for fast rendering
		public void DiscardBitmapCache()
		{
			BitmapCache = null;
		}
		
		/// <summary>
		/// Consumes the flag set by Invalidate under HotFade: it clears the flag, then drops the
		/// cache once.
		/// </summary>
		internal void CheckDiscardBitmapCache()
		{
			if(GetState(GControlStates.UpdateCacheRequired)){
				SetState(GControlStates.UpdateCacheRequired, false);
				DiscardBitmapCache();
			}
		}
		#endregion
		#region RTL
		/// <summary>
		/// Mirrors horizontal alignment only when RightToLeft is Yes. Left and right swap within
		/// each row, and centre alignments pass through unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal ContentAlignment RtlTranslateContent(ContentAlignment align)
		{
			if (RightToLeft.Yes != RightToLeft) {
				return align;
			}
			if((align & GWindowsFormsUtils.AnyTopAlign) != 0)
            {
				switch (align)
				{
					case ContentAlignment.TopLeft:
						return ContentAlignment.TopRight;
					case ContentAlignment.TopRight:
						return ContentAlignment.TopLeft;
				}
			}

			if ((align & GWindowsFormsUtils.AnyMiddleAlign) != 0) {
				switch(align)
				{
					case ContentAlignment.MiddleLeft:
						return ContentAlignment.MiddleRight;
					case ContentAlignment.MiddleRight:
						return ContentAlignment.MiddleLeft;
				}
			}
			if ((align & GWindowsFormsUtils.AnyBottomAlign) == 0) {
				return align;
			}
			switch(align) {
				case ContentAlignment.BottomLeft:
					return ContentAlignment.BottomRight;
				case ContentAlignment.BottomRight:
					return ContentAlignment.BottomLeft;
			}
			return align;
		}
		#endregion
		#region Update & Refresh
        /// <summary>
        /// Repaints through the parent unless updates are locked.
        /// </summary>
        public virtual void Update()
		{
			if(parent != null && !LockingUpdate)
				parent.Update();
		}

        public virtual void Refresh()
        {
            // Invalidate runs before Update so that the update includes the region just marked.
            Invalidate();
            Update();
        }
		#endregion
		#region Coordinate transforms
		/// <summary>
		/// Maps outward one level at a time: own transform, plus Location, minus the parent's
		/// scroll position for client controls of a virtually scrolled parent, then the parent's
		/// own mapping. Example: pt (5,5), Location (100,20) and AutoScrollPosition (0,-30) give
		/// (105,55) in the parent.
		/// </summary>
		public virtual Point PointToScreen(Point pt)
		{
			IGControlContainer p = parent;
			if(p != null){
				Point pp = pt;
				pp = CtoPTransformPoint(pp);
				pp.Offset(Location);
				if(!p.IsDisposed && p.VirtualScroll && IsClientControl){
					Point pos = p.AutoScrollPosition;
					pp.Offset(-pos.X, -pos.Y);
				}
				pt = p.PointToScreen(pp);
			}
			return pt;
		}

		public virtual Rectangle RectangleToScreen(Rectangle rect)
		{
			IGControlContainer p = parent;
			if(p != null){
				Rectangle pp = rect;
				pp = CtoPTransformRectangle(pp);
				pp.Offset(Location);
				if(!p.IsDisposed && p.VirtualScroll && IsClientControl){
					Point pos = p.AutoScrollPosition;
					pp.Offset(-pos.X, -pos.Y);
				}
				rect = p.RectangleToScreen(pp);
			}
			return rect;
		}

        /// <summary>
        /// The inverse of RectangleToScreen, in reverse order: parent mapping, minus Location, plus
        /// scroll, then the inverse transform last.
        /// </summary>
        public virtual Rectangle RectangleToClient(Rectangle rect)
        {
			IGControlContainer p = parent;
			if(p != null){
				Rectangle r = p.RectangleToClient(rect);
				Point loc = Location;
				r.Offset(-loc.X, -loc.Y);
				if(!p.IsDisposed && p.VirtualScroll && IsClientControl){
					Point pos = p.AutoScrollPosition;
					r.Offset(pos.X, pos.Y);
				}
				r = PtoCTransformRectangle(r);
				rect = r;
			}
			return rect;
        }

		public virtual Point PointToClient(Point pt)
		{
			IGControlContainer p = parent;
			if(p != null){
				Point pp = p.PointToClient(pt);
				Point loc = Location;
				pp.Offset(-loc.X, -loc.Y);
				if(!p.IsDisposed && p.VirtualScroll && IsClientControl){
					Point pos = p.AutoScrollPosition;
					pp.Offset(pos.X, pos.Y);
				}
				pt = PtoCTransformPoint(pp);
			}
			return pt;
		}

		/// <summary>
		/// Unlike PointToScreen, this still applies the transform and Location when there is no
		/// parent.
		/// </summary>
		public Point PointToParent(Point pt)
		{
			IGControlContainer p = parent;
			pt = CtoPTransformPoint(pt);
			pt.Offset(Location);
			if(p != null && !p.IsDisposed && p.VirtualScroll && IsClientControl){
				Point pos = p.AutoScrollPosition;
				pt.Offset(-pos.X, -pos.Y);
			}
			return pt;
		}

		/// <summary>
		/// Steps up the chain until destParent is reached. If destParent is not an ancestor, it
		/// stops at the first parent that is not an IGControl.
		/// </summary>
		public Point PointToParent(IGControl destParent, Point pt)
		{
			for(IGControl current = this; current != null && current != destParent; current = current.Parent as IGControl){
				pt = current.PointToParent(pt);
			}
			return pt;
		}

		/// <summary>
		/// Converts through screen coordinates, so the two controls need no common ancestor.
		/// </summary>
		public Point PointToControl(IControl control, Point pt)
		{
			pt = PointToScreen(pt);
			return control.PointToClient(pt);
		}

 		/// <summary>
 		/// Invalidate uses this to turn a client rectangle into the parent's coordinates.
 		/// </summary>
 		public Rectangle RectToParent(Rectangle rect)
		{
			rect = CtoPTransformRectangle(rect);
			rect.Offset(Location);			
			if(parent != null && !parent.IsDisposed && parent.VirtualScroll && IsClientControl){
				Point pos = parent.AutoScrollPosition;
				rect.Offset(-pos.X, -pos.Y);
			}
			return rect;
		}

		public Rectangle ParentRectToClient(Rectangle rect)
		{
			IGControlContainer p = parent;
			Point loc = Location;
			rect.Offset(-loc.X, -loc.Y);
			if(p != null && !p.IsDisposed && p.VirtualScroll && IsClientControl){
				Point pos = p.AutoScrollPosition;
				rect.Offset(pos.X, pos.Y);
			}
			rect = PtoCTransformRectangle(rect);
			return rect;
		}

		public Point ParentToClient(Point pt)
		{
			IGControlContainer p = parent;
			Point loc = Location;
			pt.Offset(-loc.X, -loc.Y);
			if(p != null && !p.IsDisposed && p.VirtualScroll && IsClientControl){
				Point pos = p.AutoScrollPosition;
				pt.Offset(pos.X, pos.Y);
			}
			pt = PtoCTransformPoint(pt);
			return pt;
		}

		/// <summary>
		/// Follows the same path as PointToScreen but ends at the parent's ClientToWindow instead
		/// of the screen.
		/// </summary>
		public virtual Point ClientToWindow(Point pt)
		{
			IGControlContainer p = parent;
			if(p != null){
				Point pp = pt;
				pp = CtoPTransformPoint(pp);
				pp.Offset(Location);
				if(!p.IsDisposed && p.VirtualScroll && IsClientControl){
					Point pos = p.AutoScrollPosition;
					pp.Offset(-pos.X, -pos.Y);
				}
				pt = p.ClientToWindow(pp);
			}
			return pt;
		}

		public virtual Point WindowToClient(Point pt)
		{
			IGControlContainer p = parent;
			if(p != null){
				Point pp = p.WindowToClient(pt);
				Point loc = Location;
				pp.Offset(-loc.X, -loc.Y);
				if(!p.IsDisposed && p.VirtualScroll && IsClientControl){
					Point pos = p.AutoScrollPosition;
					pp.Offset(pos.X, pos.Y);
				}
				pt = PtoCTransformPoint(pp);
			}
			return pt;
		}

		public Point PointToTopContainer(Point pt)
		{
			return ClientToWindow(pt);
		}

        /// <summary>
        /// Only the location is mapped; the size is kept even when a transform would scale or
        /// rotate it.
        /// </summary>
        public Rectangle RectToTopContainer(Rectangle rect)
		{
			rect.Location = ClientToWindow(rect.Location);
			return rect;
		}

        public Rectangle BoundsToTopContainer()
        {
			return RectToTopContainer(FullClientRectangle);
        }
		#endregion

		#region Control Org
		public void Show()
		{
			Visible = true;
		}

		/// <summary>
		/// Does nothing while modelMouseClosing is set. Otherwise it shows the control and
		/// registers it as the top container's modal control, if there is one.
		/// </summary>
		public void ShowModal()
		{
			if(!modelMouseClosing){
				Show();
				IGControlTopContainer tc = TopContainer;
				if(tc != null)
					tc.ModalingControl = this;
			}
		}

		public void Hide()
		{
			Visible = false;
		}

		/// <summary>
		/// The front and back positions are passed as child index -1 and 0 to the parent's
		/// GControls collection.
		/// </summary>
		public void BringToFront()
		{
			if(parent != null)
				parent.GControls.SetChildIndex(this, -1);
		}

		public void SendToBack()
		{
			if(parent != null)
				parent.GControls.SetChildIndex(this, 0);
		}
		#endregion

		#region Hit test
		/// <summary>
		/// Takes a point in parent coordinates and tests the full rectangle. Unlike HitOnBody, it
		/// ignores CanHitTest and HitTesting handlers.
		/// </summary>
		public bool PointOnBody(Point pt)
		{
			Point loc = Location;
			pt.Offset(-loc.X, -loc.Y);
			pt = PtoCTransformPoint(pt);
			return FullClientRectangle.Contains(pt);
		}

		public bool HitOnBody(Point pt)
		{
			// Relies on the enum order: any code at or above AnyWhere counts as a hit on the body.
			return (int)ParentHitTest(pt) >= (int)GControlHitTestCode.AnyWhere;
		}

		/// <summary>
		/// Takes a point in client coordinates. Inside the client rectangle gives AnyWhere, inside
		/// only the full rectangle gives NoneClient, and everything else, or CanHitTest false,
		/// gives NoWhere.
		/// </summary>
		public virtual GControlHitTestCode HitTest(Point pt)
		{
			GControlHitTestCode code = GControlHitTestCode.NoWhere;
			if(CanHitTest){
				if(clientRectangle.Contains(pt)){
					code = GControlHitTestCode.AnyWhere;
				}
				else if(FullClientRectangle.Contains(pt)){
					code = GControlHitTestCode.NoneClient;
				}
			}
			return code;
		}		

		private GControlHitTestCode DoHitTest(Point pt)
		{
			GControlHitTestCode hitTestCode = HitTest(pt);

			GControlHitTestEventArgs e = new GControlHitTestEventArgs(pt, hitTestCode);
			// HitTesting handlers may replace the code, and their choice is what is returned.
			OnHitTesting(e);

			return e.HitTestCode;
		}

		/// <summary>
		/// Converts from parent coordinates exactly as PointOnBody does before running the
		/// handler-aware test.
		/// </summary>
		public GControlHitTestCode ParentHitTest(Point pt)
		{
			Point loc = Location;
			pt.Offset(-loc.X, -loc.Y);
			pt = PtoCTransformPoint(pt);
			return DoHitTest(pt);
		}
		#endregion

		#region Misc
		/// <summary>
		/// Checks this control first, then each ancestor while the chain stays IGControl, and stops
		/// at the first one that is disposing.
		/// </summary>
		internal bool GetAnyDisposingInHierarchy() {
			IGControl ctl = this;
			bool disposing = false;
			while (ctl != null) {
				if (ctl.Disposing) {
					disposing = true;
					break;
				}
				ctl = ctl.Parent as IGControl;
			}
 			return disposing;
 		}
		#endregion
	}
}
