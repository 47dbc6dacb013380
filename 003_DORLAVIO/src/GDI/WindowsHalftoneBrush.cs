/*
 * Builds a GDI pattern brush from an 8x8 one-bit bitmap whose pixels alternate in both directions.
 */
namespace DORLAVIO.GDI {
using System;
using System.Runtime.InteropServices;

using System.Drawing;

using DORLAVIO.Forms;

/**
 * The classical MS Windows half-toned hatch brush
 * 
 * Just like used in win95 for the desktop
 * 
 **/
 public class WindowsHalftoneBrush : WindowsBrush
 {
    public WindowsHalftoneBrush(DeviceContext dc) : base(dc)
    {
    }
    
    protected override void CreateBrush() 
    {
        short[] pbPatternRhombix = new short[8];
        for (int k = 0; k < 8; k++)
        {
            // Even rows get 0x5555 and odd rows get 0xAAAA, so each row is the one above it
            // shifted by one pixel; unchecked is needed because 0xAAAA exceeds the range of short.
            pbPatternRhombix[k] = unchecked((short) (0x5555U << (k & 1)));
        }
	
        IntPtr hResBitmap = IntSafeNativeMethods.IntCreateBitmapShort(8, 8, 1, 1, pbPatternRhombix);
	
        IntNativeMethods.LOGBRUSH logBrush = new IntNativeMethods.LOGBRUSH();
		
        logBrush.lbColor = ColorTranslator.ToWin32(Color.Black);
        logBrush.lbStyle = GDIBrushStyle.BS_PATTERN;
        logBrush.lbHatch = (int) hResBitmap;
		
        NativeHandle = IntSafeNativeMethods.CreateBrushIndirect(logBrush);
		
        // Only the brush handle is kept in NativeHandle; the bitmap handle is not stored, so it is
        // deleted here.
        Win32NativeMethods.DeleteObject(new HandleRef(null, hResBitmap));
    }

    public override object Clone()
    {
        return new WindowsHalftoneBrush(DC);
    }

 } // WindowsHalftoneBrush









}
// DORLAVIO.GDI
