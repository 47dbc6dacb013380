namespace DORLAVIO.Forms {
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using DORLAVIO.GDI;

/**
 *
 * This class provides a back buffer to work off with LayeredWindows.
 *
 * layeredWindowPaintHandler.HDC should be passed
 *
 */

public class LayeredWindowPaintHandler : IDisposable
{
    Form form;
	BufferedDeviceContext buffer;
	Rectangle bounds;
    
	public LayeredWindowPaintHandler(Form form)
	{
	    this.form = form;
	    // The size is taken once from the form. Later resizes do not change the buffer or Bounds.
	    this.bounds = new Rectangle(0, 0, form.Width, form.Height);
	    // A 32bpp ARGB buffer carries the per-pixel alpha that layered windows blend with.
	    this.buffer = new BufferedDeviceContext(IntPtr.Zero, bounds, GDIPixelFormat.Format32bppArgb, true);
	}
	
	public void Dispose()
	{
	    // Releases only the buffer; the form is not owned here.
	    buffer.Dispose();
	}
	
	/**
	 * Force complete (for the control client area) alpha channel saving.
	 * Usually this method is not neccessary to call.
	 * However - problems may occur when using Drawing.Region in .NET or User32.SetClipRgn().
	 * The MSDN says this about: 
	 *
	   On Windows 95/98/Me, the window region will not be initialized to NULL when the process creates a layered window,
	   so that the CreateRectRgnfunction is required to initialize the region properly. 
	   
	   Note  On Windows 95/98/Me, the operating system sets the initial      
       size for the window region after calling the CreateRectRgn function. 
	 *
	 * In this case you may want to save the complete alpha channel so 
	 * partial areas can be updated later using this 'style' of control drawing.
	 * But be warned - in this case there is code overhead neccessary to save and restore the alpha channel.
	 * Be also aware only new allocated areas are saved.
	 *
	 * Use ForceSaveAlphaChannel only if it is _really_ neccessary.
	 *
	 * Example:
	 * protected override void OnPaint(PaintEventArgs pe)
	 * {
         * layeredWindowBackBuffer.ForceSaveAlphaChannel();
	     * // ...  stuff ...
	     * Rectangle updRect = pe.ClipRectangle;
         * layeredWindowBackBuffer.Render(updRect, SourceAlpha);
         * layeredWindowBackBuffer.RestoreAlphaChannel();
	 * }
     * 
	 **/
	public void ForceSaveAlphaChannel()
	{
	    buffer.ForceSaveAlphaChannel();
	}

	/**
	 * Restores the previously saved alpha channel.
	 * 
	 * See ForceSaveAlphaChannel() for a more detailled description.
	 * 
	 **/
	public void RestoreAlphaChannel()
	{
	    buffer.RestoreAlphaChannel();
	}
	
	
	public void Render()
	{
        // 255 keeps the per-pixel alpha as drawn, with no extra overall fading.
        Render(255);
	}
	
	/**
	 *
	 * A very fast update of a windows layered window.
	 *
	 **/
	public void Render(Rectangle updateRect, int sourceAlpha)
	{
		// Form.Bounds gives screen position and size, so the window is updated at its current
		// place. This local shadows the bounds field.
		Rectangle bounds = form.Bounds;
		buffer.RenderLayeredWindow(form.Handle,	bounds, updateRect, sourceAlpha);
	}
	
	public void Render(int sourceAlpha)
	{
		Rectangle bounds =  form.Bounds;
		buffer.RenderLayeredWindow(form.Handle, bounds,	sourceAlpha);
	}
	
	public void Render(IntPtr targetDC, Rectangle destRect, int sourceAlpha)
	{
	    // Draws the buffer into another device context, not into the layered window.
	    buffer.Render(targetDC, destRect, sourceAlpha);
	}
	
	public IntPtr Hdc
	{
	    get {
	        // Draw into this DC, then call Render to push the result to the window.
	        return buffer.Handle;
	    }
	}
	
	public DeviceContext DC
	{
	    get {
	        return buffer.DC;
	    }
	}
	
	public Rectangle Bounds {
	    get {
	        return bounds;
	    }
	}
	
	public Rectangle ClipRect {
	    get {
	        // Same as Bounds: the whole buffer is the clip area.
	        return bounds;
	    }
	}

    public WindowsBitmap Bitmap 
    {
        get {
            return buffer.Bitmap;
        }
    }
    
    public IntPtr HBitmap
    {
        get {
            return buffer.HBitmap;
        }
    }
}

} // DORLAVIO.Forms
