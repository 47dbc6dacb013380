namespace DORLAVIO.GDI {
using System;
using System.Runtime.InteropServices;

using System.Drawing;

using DORLAVIO.Forms;


/**
 * A moiré brush - whoo!
 *
 * I just found this algorithm by accident, played a bit with it, to gain some insight, and finally it worked.
 *
 * Currently the chess has fixed size of 2x2, by intention.
 *
 * Feel free to generalize it.
 *
**/
public class WindowsChessboardBrush : WindowsBrush 
{

	private Color backColor;
	
	public WindowsChessboardBrush(DeviceContext dc, Color foreColor, Color backColor) : base(dc, foreColor)
	{
	    this.backColor = backColor;
	}

	protected override void CreateBrush() {
		unsafe {
			Color fColor = Color;
			// ToArgb gives 0xAARRGGBB values for 32-bit pixels, unlike the ToWin32 value used for
			// lbColor.
			int fore = fColor.ToArgb();
			int back = backColor.ToArgb();
			
			// Row-major 2x2: fore/back over back/fore. Matching colors sit on the diagonals, so
			// tiling gives a checkerboard.
			int[] pattern = new int[] {fore, back, back, fore };

			// One plane at 32 bits per pixel: the four ints are the four pixels.
			IntPtr hBitmap = IntSafeNativeMethods.IntCreateBitmapShort(2, 2, 1, 32, pattern);
			
			IntNativeMethods.LOGBRUSH logBrush = new IntNativeMethods.LOGBRUSH();
			
			// Ignored by GDI for BS_PATTERN; the colors come from the bitmap.
			logBrush.lbColor = ColorTranslator.ToWin32(Color.Black);
			logBrush.lbStyle = GDIBrushStyle.BS_PATTERN;
			logBrush.lbHatch = (int) hBitmap;
			
			NativeHandle = IntSafeNativeMethods.CreateBrushIndirect(logBrush);
			
			Win32NativeMethods.DeleteObject(new HandleRef(null, hBitmap));
		}
	}

    public override object Clone()
    {
        return new WindowsChessboardBrush(DC, Color, backColor);
    }
    
    public Color BackColor {
        get {
            return backColor;
        }
    }
}


} // DORLAVIO.GDI
