/*
 * Draws a region of a skin bitmap into a destination rectangle as a nine-slice, with fixed-size
 * corners and stretched edges and center. The constructor stores the source image, source
 * rectangle, margins and transparency setup. Each Blt call binds a Graphics and destination,
 * rebuilds the working margins from the originals and shrinks them when the destination is too
 * small. It then builds an ImageAttributes for the render style and colour key, and draws either
 * in one call or through StretchBltProc. StretchBltProc issues one StretchBlt per piece that the
 * stretch mode selects.
 */
using System;
using System.Reflection;	//for property info
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

using DORLAVIO.Engine;
#pragma warning disable 618

namespace DORLAVIO.Forms
{
	/// <summary>
	/// This structure defines a reusable renderer class that calculates destination
	/// aspects of StretchBlt-ing for skin.
	/// </summary>
	internal struct GPImageStretchBltRenderer
	{
		private Bitmap						_srcImage;
		private Rectangle					_srcRect;
		/// <summary>
		/// Working margins that Blt may shrink during a call; StretchBlt and StretchBltProc read
		/// them, not the constructor values.
		/// </summary>
		private SkinMargins				_srcMargins, _destMargins;
		private SkinTransMode			_transMode;
		private Color						_transColor;
		/// <summary>
		/// _DestGP, _DestRect and _SkinStretchMode are per-call state that Blt sets before any
		/// drawing helper reads them.
		/// </summary>
		private Graphics					_DestGP;
		private Rectangle					_DestRect;
		private SkinStretchMode			_SkinStretchMode;
		/// <summary>
		/// Null means draw without colour adjustment; Blt disposes it and resets it to null when
		/// each call ends.
		/// </summary>
		private System.Drawing.Imaging.ImageAttributes	_ImageAttr;
		/// <summary>
		/// Untouched originals, so shrinkage applied for one small destination does not carry into
		/// later calls.
		/// </summary>
		private SkinMargins				_origSrcMargins, _origDestMargins;

		/// <summary>
		/// Stores the source side only; nothing is drawn until Blt supplies a canvas and
		/// destination.
		/// </summary>
		internal GPImageStretchBltRenderer(Bitmap srcImage, Rectangle srcRect,
			SkinMargins srcMargins, SkinMargins destMargins, SkinTransMode transMode, Color transColor)
		{
			_srcImage = srcImage;
			_srcRect = srcRect;
			_srcMargins = srcMargins;
			_destMargins = destMargins;
			_origSrcMargins = srcMargins;
			_origDestMargins = destMargins;
			_transMode = transMode;
			_transColor = transColor;

			_DestGP = null;
			_DestRect = Rectangle.Empty;
			_SkinStretchMode = SkinStretchMode.Full;
			_ImageAttr = null;
		}

		internal bool Blt(Graphics Canvas, Rectangle DestRect, SkinStretchMode SkinStretchMode,
			SkinRenderStyle RenderStyle, Color newColor, byte sourceConstantAlpha)
		{
			#region somehow DestMargins control mechanism
			_DestGP = Canvas;
			_DestRect = DestRect;
			_SkinStretchMode = SkinStretchMode;
			// Working copies are rebuilt from the originals on every call, so each Blt starts from
			// the configured margins.
			_srcMargins = new SkinMargins(_origSrcMargins);
			_destMargins = new SkinMargins(_origDestMargins);
			// Target sizes are the middle band between the margins, e.g. a 30-wide source with
			// margins 10/10 gives 10, and a 100-wide destination with margins 10/10 gives 80.
			double dRatio;
			int TargetSourceWidth = _srcRect.Right - _srcRect.Left
				- _srcMargins.Left - _srcMargins.Right;
			int TargetSourceHeight = _srcRect.Bottom - _srcRect.Top
				- _srcMargins.Top - _srcMargins.Bottom;
			int TargetDestWidth = DestRect.Right - DestRect.Left
				- _destMargins.Left - _destMargins.Right;
			int TargetDestHeight = DestRect.Bottom - DestRect.Top
				- _destMargins.Top - _destMargins.Bottom;
			if( TargetSourceWidth < 0 )
				TargetSourceWidth = 0;
			if( TargetSourceHeight < 0 )
				TargetSourceHeight = 0;
			// When the destination is narrower than its two side margins combined, all side
			// margins are scaled down by the overflow ratio. The Left, Right, HCenter and Center
			// modes keep their widths. Example: destination 16 wide, margins 10/10 gives -4 and
			// dRatio 0.2, so each margin becomes 10 - 2 = 8. Source margins 10/10 also become 8,
			// and the source middle grows from 10 to 14.
			if( TargetDestWidth < 0 &&
				( _destMargins.Left + _destMargins.Right ) > 0 )
			{
				switch( SkinStretchMode )
				{
					case SkinStretchMode.Full:
					case SkinStretchMode.Top:
					case SkinStretchMode.Bottom:
					case SkinStretchMode.Border:
					case SkinStretchMode.VCenter:
						dRatio = (double)(-TargetDestWidth) /
							(_destMargins.Left + _destMargins.Right);
						_srcMargins.Left = _srcMargins.Left -
							(int)(_srcMargins.Left * dRatio );
						_srcMargins.Right = _srcMargins.Right -
							(int)(_srcMargins.Right * dRatio );
						TargetSourceWidth -= TargetDestWidth;

						_destMargins.Left = _destMargins.Left -
							(int)(_destMargins.Left * dRatio );
						_destMargins.Right = _destMargins.Right -
							(int)(_destMargins.Right * dRatio );
						TargetDestWidth = 0;

						// If the destination width still exceeds the reduced source margins, one
						// pixel is added to both left margins. With the 16-wide example, 16 - 8 -
						// 8 is 0, so nothing is added.
						if(( DestRect.Right - DestRect.Left
							- _srcMargins.Left - _srcMargins.Right ) > 0 )
						{
							_srcMargins.Left += 1;
							_destMargins.Left += 1;
						}
						break;
				}
			}
			// Same scaling for height, applied in the modes that draw top and bottom rows.
			if( TargetDestHeight < 0 &&
				( _destMargins.Top + _destMargins.Bottom ) > 0 )
			{
				switch( SkinStretchMode )
				{
					case SkinStretchMode.Full:
					case SkinStretchMode.Left:
					case SkinStretchMode.Right:
					case SkinStretchMode.Border:
					case SkinStretchMode.HCenter:
						dRatio = (double)(-TargetDestHeight) /
							(_destMargins.Top + _destMargins.Bottom);
						_srcMargins.Top = _srcMargins.Top -
							(int)(_srcMargins.Top * dRatio );
						_srcMargins.Bottom = _srcMargins.Bottom -
							(int)(_srcMargins.Bottom * dRatio );
						TargetSourceHeight -= TargetDestHeight;

						_destMargins.Top = _destMargins.Top -
							(int)(_destMargins.Top * dRatio );
						_destMargins.Bottom = _destMargins.Bottom -
							(int)(_destMargins.Bottom * dRatio );
						TargetDestHeight = 0;

						if(( DestRect.Bottom - DestRect.Top
							- _srcMargins.Top - _srcMargins.Bottom ) > 0 )
						{
							_srcMargins.Top += 1;
							_destMargins.Top += 1;
						}
						break;
				}
			}
			#endregion

			bool bRet = false;
			// A negative destination size returns false without drawing, but a zero size passes on
			// to the drawing code.
			if( DestRect.Width < 0 ||
				DestRect.Height < 0 )
				return bRet;

			try
			{
				// The saved state lets the finally block undo the pixel offset, quality and
				// compositing settings changed below.
				System.Drawing.Drawing2D.GraphicsState gState = _DestGP.Save();
				_ImageAttr = null;
				try
				{
					_DestGP.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
					_DestGP.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
					_DestGP.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;

					#region special float data converting to float[][] array in .NET Framework 3.5
					switch( RenderStyle )
					{
						// Each output channel gets 0.299R + 0.587G + 0.114B, and alpha is scaled
						// by sourceConstantAlpha / 255. SkipGrays leaves pixels that are already
						// gray unadjusted.
						case SkinRenderStyle.Grayscale:
							float Gray = (float)sourceConstantAlpha / 255;	// global alpha
							float[][] mGray = new float[][] {
								new float[] { 0.299f,0.299f,0.299f,0f,0f },
								new float[] { 0.587f,0.587f,0.587f,0f,0f },
								new float[] { 0.114f,0.114f,0.114f,0f,0f },
								new float[] { 0f,0f,0f,Gray,0f },
								new float[] { 0f,0f,0f,0f,1f } };
							System.Drawing.Imaging.ColorMatrix cmGray =
								new System.Drawing.Imaging.ColorMatrix( mGray );

							if( _ImageAttr == null )
								_ImageAttr = new System.Drawing.Imaging.ImageAttributes();

							_ImageAttr.SetColorMatrix( cmGray,
								System.Drawing.Imaging.ColorMatrixFlag.SkipGrays,
								System.Drawing.Imaging.ColorAdjustType.Bitmap );
							break;
						// RGB inputs are zeroed and the last row adds newColor as a constant, so
						// every pixel takes that colour and keeps only its own alpha shape. For
						// example, newColor.A 255 with constant alpha 128 scales alpha by about
						// 0.502.
						case SkinRenderStyle.SingleColor:
							float nFNewAlpha = ( newColor.A / 255f ) * ( sourceConstantAlpha / 255f );
							float nFNewRed = newColor.R / 255f;
							float nFNewGreen = newColor.G / 255f;
							float nFNewBlue = newColor.B / 255f;
							float[][] mSingleColor = new float[][] {
								new float[] { 0f,0f,0f,0f,0f },
								new float[] { 0f,0f,0f,0f,0f },
								new float[] { 0f,0f,0f,0f,0f },
								new float[] { 0f,0f,0f,nFNewAlpha,0f },
								new float[] { nFNewRed,nFNewGreen,nFNewBlue,0f,1f }
							};
							System.Drawing.Imaging.ColorMatrix cmSingleColor =
								new System.Drawing.Imaging.ColorMatrix( mSingleColor );

							if( _ImageAttr == null )
								_ImageAttr = new System.Drawing.Imaging.ImageAttributes();

							_ImageAttr.SetColorMatrix( cmSingleColor,
								System.Drawing.Imaging.ColorMatrixFlag.Default,
								System.Drawing.Imaging.ColorAdjustType.Bitmap );
							break;
						default:	// skin alpha
							// At full constant alpha no attributes are created, so plain images
							// are drawn without a colour matrix.
							if( sourceConstantAlpha < 255 )
							{
								float[][] mAlpha = new float[][] {
									new float[] { 1f,0f,0f,0f,0f },
									new float[] { 0f,1f,0f,0f,0f },
									new float[] { 0f,0f,1f,0f,0f },
									new float[] { 0f,0f,0f,(float)sourceConstantAlpha / 255f,0f },
									new float[] { 0f,0f,0f,0f,1f } };
								System.Drawing.Imaging.ColorMatrix cmAlpha =
									new System.Drawing.Imaging.ColorMatrix( mAlpha );

								if( _ImageAttr == null )
									_ImageAttr = new System.Drawing.Imaging.ImageAttributes();

								_ImageAttr.SetColorMatrix( cmAlpha,
									System.Drawing.Imaging.ColorMatrixFlag.Default,
									System.Drawing.Imaging.ColorAdjustType.Bitmap );
							}
							break;
					}	// end of switch
					#endregion

					#region transparency for anciently ddb bitmap
					switch( _transMode )
					{
						case SkinTransMode.None:
							// SourceCopy replaces destination pixels, alpha included, instead of
							// blending.
							_DestGP.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
							break;
						// Pixels that exactly match _transColor become transparent and are blended
						// over the destination, so it shows through them.
						case SkinTransMode.Mask:
							_DestGP.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
							if( _ImageAttr == null )
								_ImageAttr = new System.Drawing.Imaging.ImageAttributes();
							// Equal low and high keys make only that exact colour transparent.
							_ImageAttr.SetColorKey( _transColor, _transColor );

							break;
						case SkinTransMode.Alpha:
							// The image blends over what is already on the canvas by its alpha.
							_DestGP.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
							break;
					}
					#endregion

					// stretch or istar type contol
					if( SkinStretchMode == SkinStretchMode.Full &&
						Math.Abs( DestRect.Width - _srcRect.Width ) <= 1 &&
						Math.Abs( DestRect.Height - _srcRect.Height ) <= 1 )
					{
						// For Full mode, a destination within one pixel of the source size in both
						// axes gets one whole-image draw. For example, a 40x20 source into 41x20
						// skips margins and the nine pieces.
						bRet = StretchBlt( 0, 0,
							DestRect.Width, DestRect.Height,
							0, 0,
							_srcRect.Width, _srcRect.Height );
					}
					else
					{
						// StretchBltProc uses the source middle sizes passed here but recomputes
						// the destination middle sizes itself.
						bRet = StretchBltProc( TargetSourceWidth, TargetSourceHeight,
							TargetDestWidth, TargetDestHeight );
					}
				}
				finally
				{
					// Runs even when drawing throws, so the canvas settings and the attributes
					// object never outlive the call.
					_DestGP.Restore( gState );
					if( _ImageAttr != null )
						_ImageAttr.Dispose();
					_ImageAttr = null;
				}
			}
			catch( Exception ex )
			{
				// Exceptions are traced and swallowed, so callers see only the returned flag.
				System.Diagnostics.Trace.TraceError( "SkinUtils:" + ex.StackTrace );
			}
			return bRet;
		}

		/// <summary>
		/// Offsets are relative to the destination rectangle's and source rectangle's top-left
		/// corners. A zero-sized piece is skipped and still counts as success.
		/// </summary>
		private bool StretchBlt( int XDest, int YDest, int DestWidth, int DestHeight,
			int XSrc, int YSrc, int SrcWidth, int SrcHeight )
		{
			if( SrcWidth == 0 || SrcHeight == 0 ||
				DestWidth == 0 || DestHeight == 0 )
				return true;

			Rectangle iRectDest = new Rectangle( _DestRect.Left + XDest,
				_DestRect.Top + YDest, DestWidth, DestHeight );

			// use RectangleF.Round()... if there is a serious rendering problem.
			if( _ImageAttr != null )
			{
				_DestGP.DrawImage( _srcImage, iRectDest,
					_srcRect.Left + XSrc, _srcRect.Top + YSrc, SrcWidth, SrcHeight,
					System.Drawing.GraphicsUnit.Pixel, _ImageAttr );
			}
			else
			{
				_DestGP.DrawImage( _srcImage, iRectDest,
					_srcRect.Left + XSrc, _srcRect.Top + YSrc, SrcWidth, SrcHeight,
					System.Drawing.GraphicsUnit.Pixel );
			}
			return true;
		}

		/// <summary>
		/// Pieces are drawn in order: top-left, top-right, top edge, bottom-left, left edge, right
		/// edge, bottom edge, bottom-right, then center. In the source, the left margin starts at
		/// 0, the middle at _srcMargins.Left, and the right margin at ESourceWidth +
		/// _srcMargins.Left.
		/// </summary>
		private bool StretchBltProc(int ESourceWidth, int ESourceHeight,
			int EDestWidth, int EDestHeight )
		{
			Rectangle iFixedDest;
			int iFixedDLeft = 0, iFixedDRight = 0, iFixedDTop = 0, iFixedDBottom = 0;
			// Left, Right, Top and Bottom confine drawing to a strip as wide or tall as that
			// margin; every other mode uses the whole destination.
			switch( _SkinStretchMode )
			{
				case SkinStretchMode.Left:
					iFixedDest = new Rectangle( 0, 0, _destMargins.Left, _DestRect.Height );
					break;
				case SkinStretchMode.Right:
					iFixedDest = new Rectangle( _DestRect.Width - _destMargins.Right,
						0, _destMargins.Right, _DestRect.Height );
					break;
				case SkinStretchMode.Top:
					iFixedDest = new Rectangle( 0, 0, _DestRect.Width, _destMargins.Top );
					break;
				case SkinStretchMode.Bottom:
					iFixedDest = new Rectangle( 0, _DestRect.Height - _destMargins.Bottom,
						_DestRect.Width, _destMargins.Bottom );
					break;
				default:
					iFixedDest = new Rectangle( 0, 0, _DestRect.Width, _DestRect.Height );
					break;
			}

			// HCenter draws only the top edge, bottom edge and center, so only vertical margins
			// are reserved and the center spans the full width. VCenter is the mirror case.
			if( _SkinStretchMode == SkinStretchMode.HCenter )
			{
				iFixedDTop = _destMargins.Top;
				iFixedDBottom = _destMargins.Bottom;
			}
			if( _SkinStretchMode == SkinStretchMode.VCenter )
			{
				iFixedDLeft = _destMargins.Left;
				iFixedDRight = _destMargins.Right;
			}

			switch( _SkinStretchMode )
			{
				case SkinStretchMode.Full:
				case SkinStretchMode.Left:
				case SkinStretchMode.Top:
				case SkinStretchMode.Border:
					StretchBlt( iFixedDest.Left, iFixedDest.Top,
						_destMargins.Left, _destMargins.Top,
						0, 0,
						_srcMargins.Left, _srcMargins.Top );
					// Recording the corner size makes later edge and center pieces start after the
					// corner instead of overlapping it.
					iFixedDLeft = _destMargins.Left;
					iFixedDTop = _destMargins.Top;
					break;
			}

			switch( _SkinStretchMode )
			{
				case SkinStretchMode.Full:
				case SkinStretchMode.Right:
				case SkinStretchMode.Top:
				case SkinStretchMode.Border:
					StretchBlt(iFixedDest.Right - _destMargins.Right, 0,
						_destMargins.Right, _destMargins.Top,
						ESourceWidth + _srcMargins.Left, 0,
						_srcMargins.Right, _srcMargins.Top);
					iFixedDRight = _destMargins.Right;
					iFixedDTop = _destMargins.Top;
					break;
			}

			// The horizontal middle is whatever remains after the reserved columns, e.g. 100 - 10
			// - 10 = 80.
			EDestWidth = _DestRect.Width - iFixedDLeft - iFixedDRight;

			#region border(left/right) check!
			if( EDestWidth < 0 )
				EDestWidth = 0;
			#endregion

			switch( _SkinStretchMode )
			{
				case SkinStretchMode.Full:
				case SkinStretchMode.Top:
				case SkinStretchMode.Border:
				case SkinStretchMode.HCenter:
					// The top edge stretches the source middle band, ESourceWidth wide, across
					// EDestWidth.
					StretchBlt( iFixedDest.Left + iFixedDLeft, iFixedDest.Top,
						EDestWidth, _destMargins.Top,
						_srcMargins.Left, 0,
						ESourceWidth, _srcMargins.Top );
					break;
			}

			switch( _SkinStretchMode )
			{
				case SkinStretchMode.Full:
				case SkinStretchMode.Left:
				case SkinStretchMode.Bottom:
				case SkinStretchMode.Border:
					// The bottom-left corner sets iFixedDBottom before EDestHeight is computed
					// below, so the side edges stop above the bottom row.
					StretchBlt(iFixedDest.Left, iFixedDest.Bottom - _destMargins.Bottom,
						_destMargins.Left, _destMargins.Bottom,
						0, ESourceHeight + _srcMargins.Top,
						_srcMargins.Left, _srcMargins.Bottom);
					iFixedDBottom = _destMargins.Bottom;
					break;
			}

			// Modes that reserve no top or bottom rows get the full destination height here.
			EDestHeight = _DestRect.Height - iFixedDTop - iFixedDBottom;

			#region border(top/bottom) check!
			if( EDestHeight < 0 )
				EDestHeight = 0;
			#endregion

			switch( _SkinStretchMode )
			{
				case SkinStretchMode.Full:
				case SkinStretchMode.Left:
				case SkinStretchMode.Border:
				case SkinStretchMode.VCenter:
					// The left edge stretches the source's middle rows vertically at the fixed
					// left-margin width.
					StretchBlt( iFixedDest.Left, iFixedDest.Top + iFixedDTop,
						_destMargins.Left, EDestHeight,
						0, _srcMargins.Top,
						_srcMargins.Left, ESourceHeight );
					break;
			}

			switch( _SkinStretchMode )
			{
				case SkinStretchMode.Full:
				case SkinStretchMode.Right:
				case SkinStretchMode.Border:
				case SkinStretchMode.VCenter:
					StretchBlt( iFixedDest.Right - _destMargins.Right,
						iFixedDest.Top + iFixedDTop,
						_destMargins.Right, EDestHeight,
						ESourceWidth + _srcMargins.Left, _srcMargins.Top,
						_srcMargins.Right, ESourceHeight);
					break;
			}

			switch( _SkinStretchMode )
			{
				case SkinStretchMode.Full:
				case SkinStretchMode.Bottom:
				case SkinStretchMode.Border:
				case SkinStretchMode.HCenter:
					// The bottom edge is placed against the bottom of the fixed area and reads the
					// source rows below the middle band.
					StretchBlt( iFixedDest.Left + iFixedDLeft, iFixedDest.Bottom - _destMargins.Bottom,
						EDestWidth, _destMargins.Bottom,
						_srcMargins.Left, ESourceHeight + _srcMargins.Top,
						ESourceWidth, _srcMargins.Bottom );
					break;
			}

			switch( _SkinStretchMode )
			{
				case SkinStretchMode.Full:
				case SkinStretchMode.Right:
				case SkinStretchMode.Bottom:
				case SkinStretchMode.Border:
					StretchBlt( iFixedDest.Right - _destMargins.Right, iFixedDest.Bottom - _destMargins.Bottom,
						_destMargins.Right, _destMargins.Bottom,
						ESourceWidth + _srcMargins.Left,ESourceHeight + _srcMargins.Top,
						_srcMargins.Right, _srcMargins.Bottom );
					iFixedDRight = _destMargins.Right;
					iFixedDBottom = _destMargins.Bottom;
					break;
			}

			// Border leaves the center empty. In Center mode no margins are reserved, so the
			// source middle is stretched over the whole destination.
			switch( _SkinStretchMode )
			{
				case SkinStretchMode.Full:
				case SkinStretchMode.Center:
				case SkinStretchMode.HCenter:
				case SkinStretchMode.VCenter:
					StretchBlt( iFixedDest.Left + iFixedDLeft, iFixedDest.Top + iFixedDTop,
						EDestWidth, EDestHeight,
						_srcMargins.Left, _srcMargins.Top,
						ESourceWidth, ESourceHeight );
					break;
			}

			// Success is reported regardless of the individual piece results.
			return true;
		}
	}
}
