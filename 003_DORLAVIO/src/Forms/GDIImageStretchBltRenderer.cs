/*
 * Draws one rectangle of a bitmap onto a device context, either as a single stretched copy or as a
 * nine-grid in which the corners keep their margin sizes while the edges and the centre stretch.
 * The constructor captures the source image, source rectangle, both margin sets and the
 * transparency mode. Blt takes the destination HDC, selects the bitmap into a temporary memory DC
 * and stores the destination state in fields, then draws through StretchBlt directly or through
 * StretchBltProc, which makes one StretchBlt call per grid cell. StretchBlt picks a plain copy,
 * AlphaBlend or TransparentBlt from the transparency mode, so every cell is blended the same way.
 * The DC handle fields are only live inside one Blt call, whose finally block restores and
 * releases them.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

using DORLAVIO.Engine;
using DORLAVIO.GDI;


namespace DORLAVIO.Forms
{

  /// <summary>
  /// Being a struct, each Blt call writes its DC, rectangle and blend fields into the copy it is
  /// called on, and the private helpers read them from there.
  /// </summary>
  internal struct GDIImageStretchBltRenderer
  {
    private WindowsBitmap _srcImage;
    private Rectangle _srcRect;
    private SkinMargins _srcMargins;
    private SkinMargins _destMargins;
    private SkinTransMode _transMode;
    /// <summary>
    /// Holds the key colour in Win32 COLORREF form, which TransparentBlt compares source pixels
    /// against.
    /// </summary>
    private int _transColor;
    /// <summary>
    /// Fixed at construction; when true, Blt always draws the whole source rectangle as one
    /// stretched copy and never splits it into a grid.
    /// </summary>
    private bool _noSrcMargins;
    /// <summary>
    /// _SrcDC, _DestDC, _DestRect and _SkinStretchMode are set at the start of each Blt and read by
    /// StretchBlt and StretchBltProc during that call.
    /// </summary>
    private HandleRef _SrcDC;
    private HandleRef _DestDC;
    private Rectangle _DestRect;
    private SkinStretchMode _SkinStretchMode;
    private Win32NativeMethods.BLENDFUNCTION _blendfunc;

    /// <summary>
    /// Runs once for all instances, because the stretch mode depends only on the screen DPI.
    /// </summary>
    static GDIImageStretchBltRenderer()
    {
      // 3 is COLORONCOLOR for SetStretchBltMode, which drops eliminated pixels without averaging.
      GDIStretchMode = 3;
      if (SkinUtils.PixelsPerInch != 96)
      {
        // 4 is HALFTONE, which averages pixels and is used when the display is scaled away from 96
        // DPI.
        GDIStretchMode = 4;
      }
    }

    internal GDIImageStretchBltRenderer(WindowsBitmap srcImage,
      Rectangle srcRect,
      SkinMargins srcMargins,
      SkinMargins destMargins,
      SkinTransMode transMode,
      Color transColor)
    {
      _srcImage = srcImage;
      _srcRect = srcRect;
      _srcMargins = new SkinMargins(srcMargins);
      _destMargins = new SkinMargins(destMargins);
      _transMode = transMode;
      // ColorTranslator.ToWin32 drops alpha and reorders the bytes to 0x00BBGGRR, the layout
      // TransparentBlt expects.
      _transColor = ColorTranslator.ToWin32(transColor);
      _DestDC = Win32NativeMethods.NullHandleRef;
      _DestRect = Rectangle.Empty;
      _SkinStretchMode = SkinStretchMode.Full;
      _SrcDC = Win32NativeMethods.NullHandleRef;
      _blendfunc = new Win32NativeMethods.BLENDFUNCTION();

      this._noSrcMargins = _srcMargins.IsEmpty;
    }

    internal bool Blt(IDeviceContext DC,
      Rectangle DestRect,
      SkinStretchMode SkinStretchMode,
      SkinRenderStyle RenderStyle,
      Color newColor,
      byte sourceConstantAlpha)
    {
      // The E* sizes are the stretchable centre spans. For example, a 30-pixel source with 5-pixel
      // margins gives 20, and a 100-pixel destination with 5-pixel margins gives 90.
      int ESourceWidth = _srcRect.Width - _srcMargins.Left - _srcMargins.Right;
      int ESourceHeight = _srcRect.Height - _srcMargins.Top - _srcMargins.Bottom;
      int EDestWidth = DestRect.Width - _destMargins.Left - _destMargins.Right;
      int EDestHeight = DestRect.Height - _destMargins.Top - _destMargins.Bottom;
      bool result = false;

      IntPtr HDC = DC.GetHdc();
      _DestDC = new HandleRef(DC, HDC);
      _DestRect = DestRect;
      _SkinStretchMode = SkinStretchMode;
      // SaveDC is called before SetStretchBltMode so that RestoreDC in the finally block also
      // undoes the stretch mode on the caller's DC.
      int savedDC = Win32NativeMethods.SaveDC(_DestDC);
      // A memory DC compatible with the destination holds the selected bitmap, so source
      // coordinates are bitmap pixel coordinates. The previously selected bitmap is kept so it can
      // be selected back before DeleteDC.
      _SrcDC = new HandleRef(_srcImage, Win32NativeMethods.CreateCompatibleDC(_DestDC));
      IntPtr oldBitmap = Win32NativeMethods.SelectObject(_SrcDC, new HandleRef(_srcImage, _srcImage.Handle));
      try
      {
        Win32NativeMethods.SetStretchBltMode(_DestDC.Handle, GDIStretchMode);

        switch (_transMode)
        {
          // Only alpha mode needs a BLENDFUNCTION. AlphaFormat 1 (AC_SRC_ALPHA) makes AlphaBlend
          // use per-pixel alpha, further scaled by sourceConstantAlpha, and BlendOp 0 is
          // AC_SRC_OVER.
          case SkinTransMode.Alpha:
            _blendfunc.BlendOp = 0;
            _blendfunc.BlendFlags = 0;
            _blendfunc.SourceConstantAlpha = sourceConstantAlpha;
            _blendfunc.AlphaFormat = 1;
            break;

          case SkinTransMode.None:
          case SkinTransMode.Mask:
            break;
        }

        if (_noSrcMargins)
        {
          result = StretchBlt(0, 0, DestRect.Width, DestRect.Height, 0, 0, _srcRect.Width, _srcRect.Height);
        }
        else if (SkinStretchMode == SkinStretchMode.Full && Math.Abs(DestRect.Width - _srcRect.Width) <= 1 && Math.Abs(DestRect.Height - _srcRect.Height) <= 1)
        {
          result = StretchBlt(0, 0, DestRect.Width, DestRect.Height, 0, 0, _srcRect.Width, _srcRect.Height);
        }
        else
        {
          // Every other case goes through the nine-grid, which computes its own centre sizes from
          // the stretch mode.
          result = StretchBltProc(ESourceWidth, ESourceHeight, EDestWidth, EDestHeight);
        }
      }
      finally
      {
        // The order matters: the DC state is restored, the old bitmap is selected back so the
        // memory DC no longer owns the image, the memory DC is deleted, and the HDC is released
        // last.
        Win32NativeMethods.RestoreDC(_DestDC, savedDC);
        Win32NativeMethods.SelectObject(_SrcDC, new HandleRef(null, oldBitmap));
        Win32NativeMethods.DeleteDC(_SrcDC);

        DC.ReleaseHdc();
      }

      return result;
    }

    private bool StretchBlt(int XDest, int YDest, int DestWidth, int DestHeight, int XSrc, int YSrc, int SrcWidth, int SrcHeight)
    {
      // A zero-sized piece, such as a cell for a zero margin, is skipped and still counts as
      // success.
      if ((SrcWidth == 0) || (SrcHeight == 0) || (DestWidth == 0) || (DestHeight == 0))
      {
        return true;
      }

      bool result = false;

      // Coordinates passed in are relative. Destination positions are offset by _DestRect's origin
      // and source positions by _srcRect's origin, so the grid code works in local 0-based
      // coordinates.
      switch (_transMode)
      {
        default: //SkinTransMode.None
          result = Win32NativeMethods.StretchBlt(
            _DestDC.Handle,
            _DestRect.Left + XDest,
            _DestRect.Top + YDest,
            DestWidth,
            DestHeight,
            _SrcDC.Handle,
            _srcRect.Left + XSrc,
            _srcRect.Top + YSrc,
            SrcWidth, SrcHeight,
            Win32NativeMethods.SRCCOPY);
          break;

        case SkinTransMode.Alpha:
          result = Win32NativeMethods.AlphaBlend(_DestDC, 
            _DestRect.Left + XDest, 
            _DestRect.Top + YDest, 
            DestWidth, 
            DestHeight, 
            _SrcDC, _srcRect.Left + XSrc, 
            _srcRect.Top + YSrc, 
            SrcWidth, 
            SrcHeight, 
            _blendfunc);
            break;

        // TransparentBlt leaves destination pixels unchanged wherever the source matches
        // _transColor.
        case SkinTransMode.Mask:
	        result = Win32NativeMethods.TransparentBlt(_DestDC,
		        _DestRect.Left + XDest,
		        _DestRect.Top + YDest,
            DestWidth,
		        DestHeight,
		        _SrcDC,
		        _srcRect.Left + XSrc,
            _srcRect.Top + YSrc,
		        SrcWidth,
		        SrcHeight, 
            _transColor);
          break;
      }

      return result;
    }

    /// <summary>
    /// The stretch mode selects which cells are drawn. Full draws all nine and Border draws all but
    /// 5. Left draws 1, 4 and 7; Right draws 3, 6 and 9; Top draws 1, 2 and 3; Bottom draws 7, 8
    /// and 9. HCenter draws 2, 5 and 8, VCenter draws 4, 5 and 6, and Center draws only 5. Every
    /// return is true, whatever the individual StretchBlt calls return.
    /// </summary>
    private bool StretchBltProc(int ESourceWidth, int ESourceHeight, int EDestWidth, int EDestHeight)
    {
      //Transform Matrix  9-Grid

      //  1  2  3
      //  4  5  6
      //  7  8  9

      //  1 Left-Top 
      //  2 Top
      //  3 Right-Top
      //  4 Left
      //  5 Center
      //  6 Right
      //  7 Left-Bottom 
      //  8 Bottom
      //  9 Right-Bottom

      Rectangle RectOut;
      // The indents are the widths and heights of the side cells already drawn; the middle cells
      // subtract them from the destination size.
      int XIndent = 0;
      int XRightIndent = 0;
      int YIndent = 0;
      int YBottomIndent = 0;

      switch (_SkinStretchMode)
      {
        case SkinStretchMode.Left:
          RectOut = new Rectangle(0, 0, _destMargins.Left, _DestRect.Height);
          break;

        // RectOut is the band of the destination that the corner and side cells are placed in.
        case SkinStretchMode.Right:
          // RectOut covers only the right margin strip, so its Right and Bottom match the
          // destination edges.
          RectOut = new Rectangle((_DestRect.Width - _destMargins.Right), 0, _destMargins.Right, _DestRect.Height);
          break;

        case SkinStretchMode.Top:
          RectOut = new Rectangle(0, 0, _DestRect.Width, _destMargins.Top);
          break;

        case SkinStretchMode.Bottom:
          RectOut = new Rectangle(0, _DestRect.Height - _destMargins.Bottom, _DestRect.Width, _destMargins.Bottom);
          break;

        default:
          RectOut = new Rectangle(0, 0, _DestRect.Width, _DestRect.Height);
          break;
      }


      // HCenter draws the middle column at the full destination width, reserving the top and
      // bottom margins for cells 2 and 8.
      if (_SkinStretchMode == SkinStretchMode.HCenter)
      {
        YIndent = _destMargins.Top;
        YBottomIndent = _destMargins.Bottom;
      }

      // VCenter draws the middle row at the full destination height, reserving the left and right
      // margins for cells 4 and 6.
      if (_SkinStretchMode == SkinStretchMode.VCenter)
      {
        XIndent = _destMargins.Left;
        XRightIndent = _destMargins.Right;
      }

      switch (_SkinStretchMode)
      {
        case SkinStretchMode.Full:
        case SkinStretchMode.Left:
        case SkinStretchMode.Top:
        case SkinStretchMode.Border:
          StretchBlt(RectOut.Left, RectOut.Top, _destMargins.Left, _destMargins.Top,
                     0, 0, _srcMargins.Left, _srcMargins.Top);
          XIndent = _destMargins.Left;
          YIndent = _destMargins.Top;
          break;
      }

      switch (_SkinStretchMode)
      {
        case SkinStretchMode.Full:
        case SkinStretchMode.Right:
        case SkinStretchMode.Top:
        case SkinStretchMode.Border:
          // The right-hand source column starts after the left margin plus the centre. For
          // example, with a 30-pixel source and 10-pixel margins it starts at x = 20.
          StretchBlt(RectOut.Right - _destMargins.Right, 0, _destMargins.Right, _destMargins.Top,
                     ESourceWidth + _srcMargins.Left, 0, _srcMargins.Right, _srcMargins.Top);
          XRightIndent = _destMargins.Right;
          YIndent = _destMargins.Top;
          break;
      }

      // Recomputed from the indents rather than the parameter, and clamped at 0 when the margins
      // exceed the destination, so StretchBlt then skips the middle cells. For example, width 100
      // with 10-pixel indents gives 80.
      EDestWidth = (_DestRect.Width - XIndent - XRightIndent);
      if (EDestWidth < 0)
      {
        EDestWidth = 0;
      }

      switch (_SkinStretchMode)
      {
        case SkinStretchMode.Full:
        case SkinStretchMode.Top:
        case SkinStretchMode.Border:
        case SkinStretchMode.HCenter:
          StretchBlt(RectOut.Left + XIndent, RectOut.Top, EDestWidth, _destMargins.Top,
                     _srcMargins.Left, 0, ESourceWidth, _srcMargins.Top);
          break;

        case SkinStretchMode.Bottom:
          //  No Operation
          break;

        case SkinStretchMode.Center:
          //  No Operation
          break;
      }

      switch (_SkinStretchMode)
      {
        case SkinStretchMode.Full:
        case SkinStretchMode.Left:
        case SkinStretchMode.Bottom:
        case SkinStretchMode.Border:
          StretchBlt(RectOut.Left, RectOut.Bottom - _destMargins.Bottom, _destMargins.Left, _destMargins.Bottom,
                     0, ESourceHeight + _srcMargins.Top, _srcMargins.Left, _srcMargins.Bottom);
          YBottomIndent = _destMargins.Bottom;
          break;
      }
      // Only the indents set by the cells drawn so far are subtracted here, so the result depends
      // on which corner cells ran above.
      EDestHeight = (_DestRect.Height - YIndent - YBottomIndent);
      if (EDestHeight < 0)
      {
        EDestHeight = 0;
      }

      switch (_SkinStretchMode)
      {
        case SkinStretchMode.Full:
        case SkinStretchMode.Left:
        case SkinStretchMode.Border:
        case SkinStretchMode.VCenter:
          StretchBlt(RectOut.Left, RectOut.Top + YIndent, _destMargins.Left, EDestHeight,
                     0, _srcMargins.Top, _srcMargins.Left, ESourceHeight);
          break;

        case SkinStretchMode.HCenter:
          //    No Operation
          break;
      }

      switch (_SkinStretchMode)
      {
        case SkinStretchMode.Full:
        case SkinStretchMode.Right:
        case SkinStretchMode.Border:
        case SkinStretchMode.VCenter:
          StretchBlt(RectOut.Right - _destMargins.Right, RectOut.Top + YIndent, _destMargins.Right, EDestHeight,
                     ESourceWidth + _srcMargins.Left, _srcMargins.Top, _srcMargins.Right, ESourceHeight);
          break;

        case SkinStretchMode.Left:
          //  No Operation
          break;

        case SkinStretchMode.HCenter:
          //    No Operation
          break;
      }

      switch (_SkinStretchMode)
      {
        case SkinStretchMode.Full:
        case SkinStretchMode.Bottom:
        case SkinStretchMode.Border:
        case SkinStretchMode.HCenter:
          StretchBlt(RectOut.Left + XIndent, RectOut.Bottom - _destMargins.Bottom, EDestWidth, _destMargins.Bottom,
                     _srcMargins.Left, ESourceHeight + _srcMargins.Top, ESourceWidth, _srcMargins.Bottom);
          break;

        case SkinStretchMode.Center:
          //  No Operation
          break;
      }

      switch (_SkinStretchMode)
      {
        case SkinStretchMode.Full:
        case SkinStretchMode.Right:
        case SkinStretchMode.Bottom:
        case SkinStretchMode.Border:
          StretchBlt(RectOut.Right - _destMargins.Right, RectOut.Bottom - _destMargins.Bottom, _destMargins.Right, _destMargins.Bottom,
                     ESourceWidth + _srcMargins.Left, ESourceHeight + _srcMargins.Top, _srcMargins.Right, _srcMargins.Bottom);
          XRightIndent = _destMargins.Right;
          YBottomIndent = _destMargins.Bottom;
          break;
      }

      switch (_SkinStretchMode)
      {
        case SkinStretchMode.Full:
        case SkinStretchMode.Center:
        case SkinStretchMode.HCenter:
        case SkinStretchMode.VCenter:
          // In Full mode with a 10-pixel centre source and an 80x20 centre destination, the centre
          // is stretched eight times horizontally.
          StretchBlt(RectOut.Left + XIndent, RectOut.Top + YIndent, EDestWidth, EDestHeight,
                     _srcMargins.Left, _srcMargins.Top, ESourceWidth, ESourceHeight);
          break;

        case SkinStretchMode.Border:
          //  No Operation
          break;
      }
      return true;
    }

    /// <summary>
    /// Shared by all instances and written only by the static constructor.
    /// </summary>
    private static int GDIStretchMode;

  }
}
