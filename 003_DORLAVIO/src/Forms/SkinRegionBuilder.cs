/*
 * Builds a window region from a bitmap by cutting out its transparent pixels, and can rescale that
 * region to other sizes with separate scaling for margins and centre. GetHRgn is the entry point.
 * On first use, it scans the bounds rectangle of a 32bpp ARGB bitmap row by row, subtracts runs of
 * transparent pixels from a full rectangular region, and caches the result as RGNDATA. Later calls
 * reuse the cache: they create the region unchanged when the requested size equals the bounds, or
 * otherwise map every rectangle edge through per-axis left, centre and right scale rates.
 * GetRegion wraps the native handle in a Region.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using DORLAVIO.Engine;
using DORLAVIO.GDI;


namespace DORLAVIO.Forms
{

  #region class SkinRegionBuilder

  internal class SkinRegionBuilder : IDisposable
  {
    /// <summary>
    /// RGN_DIFF makes CombineRgn keep the part of the first region that is not in the second.
    /// </summary>
    private const int RGN_DIFF = 4;

    private WindowsBitmap _bitmap;
    private SkinTransMode _transMode;
    private Color _transparentColor;
    private int _transArgb;
    private Rectangle _bounds;
    /// <summary>
    /// Cached region rectangles in source coordinates, built lazily by GetHRgn and reused for every
    /// requested size.
    /// </summary>
    private Win32NativeMethods.RGNDATA _rgnData;

    public SkinRegionBuilder(WindowsBitmap bitmap, Rectangle rect, SkinTransMode transMode, Color transparentColor)
    {
      _bitmap = bitmap;

      _bounds = rect;
      _transMode = transMode;
      _transparentColor = transparentColor;
      switch (_transMode)
      {
        case SkinTransMode.None:
        case SkinTransMode.Mask:
          // The alpha byte is masked off so only RGB is compared. For example, Color.Magenta's
          // 0xFFFF00FF becomes 0x00FF00FF.
          _transArgb = _transparentColor.ToArgb() & 0x00FFFFFF;
          break;

        // Emptying the colour switches IsTransparentPix to the alpha test instead of the colour
        // match.
        case SkinTransMode.Alpha: //Transparent color not supported
          _transparentColor = Color.Empty;
          _transArgb = _transparentColor.ToArgb();  
          break;
      }
      _rgnData = null;

    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    public void Dispose(bool disposing)
    {
      if (_rgnData != null)
      {
        _rgnData = null;
      }
    }

    /// <summary>
    /// A 32bpp ARGB pixel read as an int is 0xAARRGGBB, the same layout as ToArgb. With no key
    /// colour, a pixel is transparent only when its alpha byte is 0; otherwise it is transparent
    /// when its RGB equals the key, whatever its alpha.
    /// </summary>
    unsafe private bool IsTransparentPix(int* pixel)
    {
      if (_transparentColor.IsEmpty)
      {
        return ((*pixel) & 0xFF000000) == 0;
      }
      else
      {
        return ((*pixel) & 0x00FFFFFF) == _transArgb;
      }
    }

    /// <summary>
    /// The caller owns the returned region handle. IntPtr.Zero is returned for a missing, empty or
    /// non-32bpp-ARGB bitmap.
    /// </summary>
    unsafe private IntPtr GetBitmapComplexRegion()
    {
      IntPtr Result = IntPtr.Zero;

      if ((_bitmap == null) || (_bitmap.Width == 0) || (_bitmap.Height == 0) || (_bitmap.PixelFormat != GDIPixelFormat.Format32bppArgb))
      {
        return Result;
      }

      int AWidth = _bounds.Width;
      int AHeight = _bounds.Height;

      BitmapData bitmapData = _bitmap.LockBits();

      // The region starts as the whole bounds in local coordinates (origin 0,0), and transparent
      // runs are removed from it.
      Result = Win32NativeMethods.CreateRectRgn(0, 0, AWidth, AHeight);

      int stride = bitmapData.Stride;
      for (int Row = 0; Row < AHeight; Row++)
      {   //Find transparent sections and build a complex region from these.
        // Rows are taken from _bounds.Y onward. A negative stride means a bottom-up bitmap, so the
        // row index is flipped and the stride made positive.
        int Column = _bounds.Y + Row;
        if (bitmapData.Stride < 0)
        {
          Column = bitmapData.Height - Column - 1;
          stride = -bitmapData.Stride;
        }

        int* srcRow = (int*)((byte*)bitmapData.Scan0 + (stride * Column));
        // Each pixel is 4 bytes, so the row pointer is advanced _bounds.X pixels to the left edge
        // of the bounds.
        int* pixel = (int*)((byte*)srcRow + (_bounds.X * 4));

        int StartX = 0;
        // Starting as if a run began at 0 lets leading transparent pixels join the first run
        // without a special case. For a row T T O T T, [0,2) is removed at X=2, a run starts at
        // X=3, and [3,5) is removed at the last pixel.
        bool fTransp = true;
        for (int X = 0; X < AWidth; X++)
        {
          bool fFinished = X >= (AWidth - 1);
          bool isTransparentPix = IsTransparentPix(pixel);
          if (!fFinished && isTransparentPix)
          {
            if (!fTransp)
            {
              fTransp = true;
              StartX = X;
            }
          }
          else
          {
            if (fFinished)
            {
              if (isTransparentPix && !fTransp)
              {
                StartX = X;
                fTransp = true;
              }
            }
            if (fTransp)
            {
              fTransp = false;
              int xw = X;
              // At the last pixel the run end is made exclusive by adding one, so a trailing
              // transparent pixel is included.
              if (fFinished) xw++;

              IntPtr tempRegion = Win32NativeMethods.CreateRectRgn(StartX, Row, xw, Row + 1);
              Win32NativeMethods.CombineRgn(Result, Result, tempRegion, RGN_DIFF);
              Win32NativeMethods.DeleteObject(new HandleRef(null, tempRegion));
            }
          }

          pixel++;
        }
      }

      _bitmap.UnLockBits(bitmapData);
      return Result;
    }

    private Win32NativeMethods.RGNDATA GetBitmapComplexRegionData()
    {
      Win32NativeMethods.RGNDATA Result;
      HandleRef hRgn = new HandleRef(null, this.GetBitmapComplexRegion());
      // GetRegionData is called twice: first with a zero size to learn the byte count, then again
      // to fill the structure. The native region is deleted once its data has been copied.
      int RDSize = Win32NativeMethods.GetRegionData(hRgn, 0, IntPtr.Zero);
      if (RDSize > 0)
      {
        Result = new Win32NativeMethods.RGNDATA();
        Win32NativeMethods.GetRegionData(hRgn, RDSize, Result);
      }
      else
      {
        Result = null;
      }
      Win32NativeMethods.DeleteObject(hRgn);
      return Result;
    }

    /// <summary>
    /// Describes one axis. For the Y axis, the Left and Right fields hold the top and bottom
    /// values.
    /// </summary>
    private struct SingleMargins
    {
      public int SourceLeft;
      public int SourceWidth;
      public int SourceRight;
      public int DestLeft;
      public int DestWidth;
      public int DestRight;
      public double LeftRate;
      public double CenterRate;
      public double RightRate;
    }

    /// <summary>
    /// Maps a coordinate by band. With source bands 10/10/10 and destination bands 10/80/10, 5 maps
    /// to 5, 15 maps to 10 + 5*8 = 50, and 25 is measured back from the far edge (30 - 25 = 5),
    /// giving 100 - 5 = 95. Math.Round rounds halves to even.
    /// </summary>
    private static int MapPos(int Value, SingleMargins AMargins, bool bXY)
    {
      int Result = 0;
      if (Value < AMargins.SourceLeft)
      {
        Result = (int)Math.Round((Value * AMargins.LeftRate));
      }
      else if (Value < (AMargins.SourceLeft + AMargins.SourceWidth))
        Result = (AMargins.DestLeft + (int)Math.Round(((Value - AMargins.SourceLeft) * AMargins.CenterRate)));
      else
      {
        Value = AMargins.SourceLeft + AMargins.SourceWidth + AMargins.SourceRight - Value;
        Result = AMargins.DestLeft + AMargins.DestWidth + AMargins.DestRight - (int)Math.Round(Value * AMargins.RightRate);
      }
      return Result;
    }

    private static void MapPoint(ref Point pt, SingleMargins XMargins, SingleMargins YMargins)
    {
      pt.X = MapPos(pt.X, XMargins, true);
      pt.Y = MapPos(pt.Y, YMargins, false);
    }

    /// <summary>
    /// Each edge is mapped on its own. A right or bottom edge equal to the full source size falls
    /// in the far band and lands exactly on the destination's far edge.
    /// </summary>
    private static void MapRect(ref Win32NativeMethods.RECT ARect, SingleMargins XMargins, SingleMargins YMargins)
    {
      ARect.left = MapPos(ARect.left, XMargins, true);
      ARect.top = MapPos(ARect.top, YMargins, false);
      ARect.right = MapPos(ARect.right, XMargins, true);
      ARect.bottom = MapPos(ARect.bottom, YMargins, false);
    }

    /// <summary>
    /// Returns null when no cached data exists. Negative centre sizes are clamped to 0, and a
    /// zero-width source band gets rate 1 so no division by zero occurs.
    /// </summary>
    private Win32NativeMethods.RGNDATA StretchComplexRegionData(int AWidth, int AHeight, SkinMargins SrcMargins, SkinMargins DestMargins)
    {
      if (_rgnData == null)
      {
        return null;
      }

      SingleMargins XMargins = new SingleMargins();
      SingleMargins YMargins = new SingleMargins();

      int RegionWidth = _bounds.Width - SrcMargins.Left - SrcMargins.Right;
      int RegionHeight = _bounds.Height - SrcMargins.Top - SrcMargins.Bottom;
      if (RegionWidth < 0)
      {
        RegionWidth = 0;
      }
      if (RegionHeight < 0)
      {
        RegionHeight = 0;
      }

      int DestCenterWidth = AWidth - DestMargins.Left - DestMargins.Right;
      int DestCenterHeight = AHeight - DestMargins.Top - DestMargins.Bottom;
      if (DestCenterWidth < 0)
      {
        DestCenterWidth = 0;
      }
      if (DestCenterHeight < 0)
      {
        DestCenterHeight = 0;
      }

      XMargins.SourceLeft = SrcMargins.Left;
      XMargins.SourceRight = SrcMargins.Right;
      XMargins.SourceWidth = RegionWidth;

      XMargins.DestLeft = DestMargins.Left;
      XMargins.DestRight = DestMargins.Right;
      XMargins.DestWidth = DestCenterWidth;

      if (XMargins.SourceLeft != 0)
      {
        // The rate is the destination band size over the source band size. For example, a 4-pixel
        // destination margin over an 8-pixel source margin gives 0.5.
        XMargins.LeftRate = ((double)XMargins.DestLeft) / ((double)XMargins.SourceLeft);
      }
      else
      {
        XMargins.LeftRate = 1;
      }

      if (XMargins.SourceWidth != 0)
      {
        XMargins.CenterRate = ((double)XMargins.DestWidth) / ((double)XMargins.SourceWidth);
      }
      else
      {
        XMargins.CenterRate = 1;
      }


      if (XMargins.SourceRight != 0)
      {
        XMargins.RightRate = ((double)XMargins.DestRight) / ((double)XMargins.SourceRight);
      }
      else
      {
        XMargins.RightRate = 1;
      }

      YMargins.SourceLeft = SrcMargins.Top;
      YMargins.SourceRight = SrcMargins.Bottom;
      YMargins.SourceWidth = RegionHeight;

      YMargins.DestLeft = DestMargins.Top;
      YMargins.DestRight = DestMargins.Bottom;
      YMargins.DestWidth = DestCenterHeight;

      if (YMargins.SourceLeft != 0)
      {
        YMargins.LeftRate = ((double)YMargins.DestLeft) / ((double)YMargins.SourceLeft);
      }
      else
      {
        YMargins.LeftRate = 1;
      }

      if (YMargins.SourceWidth != 0)
      {
        YMargins.CenterRate = ((double)YMargins.DestWidth) / ((double)YMargins.SourceWidth);
      }
      else
      {
        YMargins.CenterRate = 1;
      }


      if (YMargins.SourceRight != 0)
      {
        YMargins.RightRate = ((double)YMargins.DestRight) / ((double)YMargins.SourceRight);
      }
      else
      {
        YMargins.RightRate = 1;
      }

      // The rectangles are mapped on the result of Clone() instead of on _rgnData.
      Win32NativeMethods.RGNDATA rgnData = (Win32NativeMethods.RGNDATA)_rgnData.Clone();

      for (int i = 0; i < rgnData.Buffer.Length; i++)
      {
        MapRect(ref rgnData.Buffer[i], XMargins, YMargins);
      }

      return rgnData;
    }

    internal Region GetRegion(int DestWidth, int DestHeight, SkinMargins SrcMargins, SkinMargins DestMargins)
    {
      IntPtr hrgn = GetHRgn(DestWidth, DestHeight, SrcMargins, DestMargins);
      if (hrgn != IntPtr.Zero)
      {
        // Region.FromHrgn leaves the native handle with the caller, so it is deleted here once the
        // Region exists.
        Region Result = Region.FromHrgn(hrgn);
        Win32NativeMethods.DeleteObject(new HandleRef(null, hrgn));
        return Result;
      }
      return null;
    }

    /// <summary>
    /// The caller owns the returned handle. The margins are only used when the requested size
    /// differs from the bounds.
    /// </summary>
    internal IntPtr GetHRgn(int DestWidth, int DestHeight, SkinMargins SrcMargins, SkinMargins DestMargins)
    {
      IntPtr Result = IntPtr.Zero;
      if (_bounds.IsEmpty)
      {
        return Result;
      }

      if (_rgnData == null)
      {
        _rgnData = GetBitmapComplexRegionData();
      }

      // A region with no rectangles, for example a fully transparent bitmap, gives IntPtr.Zero
      // rather than an empty region.
      if ((_rgnData != null) && (_rgnData.rdh.nCount > 0))
      {
        // At the original size the cached data is used without mapping.
        if ((DestWidth == _bounds.Width) && (DestHeight == _bounds.Height))
        {
          int RDSize = Win32NativeMethods.CalcRegionDataSize(_rgnData);
          Result = Win32NativeMethods.ExtCreateRegion(IntPtr.Zero, RDSize, _rgnData);
        }
        else
        {
          Win32NativeMethods.RGNDATA rgnData = StretchComplexRegionData(DestWidth, DestHeight, SrcMargins, DestMargins);

          int RDSize = Win32NativeMethods.CalcRegionDataSize(rgnData);
          Result = Win32NativeMethods.ExtCreateRegion(IntPtr.Zero, RDSize, rgnData);
        }
      }

      return Result;
    }
  }

  #endregion class SkinRegionBuilder

}
