/*
 * Wraps a GDI hatch brush built from a hatch style and the foreground Color; the background colour
 * is only stored, cloned and exposed.
 */
namespace DORLAVIO.GDI {
using System;
using System.Globalization;

using System.Drawing;

using DORLAVIO.Forms;

public sealed class WindowsHatchBrush : WindowsBrush
{
    private WindowsHatchBrushStyle hatchStyle;
    private Color backColor;

    protected override void CreateBrush()
    {
        // backColor is not passed to GDI; the gaps of a hatch brush are painted from the device
        // context's own background settings.
        IntPtr nativeHandle = IntSafeNativeMethods.CreateHatchBrush(hatchStyle, ColorTranslator.ToWin32(Color));
        NativeHandle = nativeHandle;
    }
    
    /// <summary>
    /// This constructor sets neither hatchStyle nor backColor, so both keep their default values.
    /// </summary>
    public WindowsHatchBrush(DeviceContext dc) : base(dc)
    {
    }

    public WindowsHatchBrush(DeviceContext dc, WindowsHatchBrushStyle hatchStyle, Color foreColor) : base(dc, foreColor)
    {
        this.hatchStyle = hatchStyle;
        // Without an explicit background colour, the stored value is opaque black.
        this.backColor = Color.FromArgb(unchecked((int) 0xFF000000));
    }
    
    public WindowsHatchBrush(DeviceContext dc, WindowsHatchBrushStyle hatchStyle, Color foreColor, Color backColor) : base(dc, foreColor)
    {
        this.hatchStyle = hatchStyle;
        this.backColor = backColor;
    }

    public override object Clone()
    {
        return new WindowsHatchBrush(DC, hatchStyle, Color, backColor);
    }

    public override String ToString()
    {
        // Only the foreground colour appears in the text.
        return String.Format(CultureInfo.InvariantCulture, "{0}: Color={1}", GetType().Name, Color);
    }
    
    public Color ForegroundColor {
        get {
            return Color;
        }
    }
    
    public Color BackgroundColor {
        get {
            return this.backColor;
        }
    }
}


} // DORLAVIO.GDI
