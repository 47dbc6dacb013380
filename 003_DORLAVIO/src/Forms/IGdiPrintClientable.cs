using System;
using System.Drawing;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// A control that paints its client area into a given device context on request, so that a
    /// transparent child can draw its parent beneath itself (SkinControlPaint.PaintParentControl).
    /// </summary>
    public interface IGdiPrintClientable
    {
        void PrintClient(IntPtr DC, Rectangle clipRectangle);
    }

    /// <summary>
    /// Marks a container whose children answer the reflected WM_CTLCOLOR* messages
    /// (SkinUtils.WmCtlColorControl).
    /// </summary>
    public interface ICtlColorContainer
    {
    }
}
