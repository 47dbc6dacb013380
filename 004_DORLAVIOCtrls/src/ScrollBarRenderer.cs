/*
 * Each public method names a scroll bar theme part and passes it, with the caller's state cast to
 * an int, to DrawPart. DrawPart points the one renderer kept for the current thread at that class,
 * part and state, then paints the part's background into the bounds. Only the element's class name
 * and part number are read. The state given to each call replaces the element's own state, so the
 * Normal or UpNormal elements only name the part. Nothing is kept between calls except the reused
 * renderer.
 */
using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Draws the parts of a themed scroll bar on any device context (the Windows Forms renderer
    /// takes only a Graphics). Callers use it when visual styles are on.
    /// </summary>
    public static class ScrollBarRenderer
    {
        /// <summary>
        /// One renderer per thread, reset to the part and state of each call.
        /// </summary>
        [System.ThreadStatic]
        private static VisualStyleRenderer visualStyleRenderer;

        /// <summary>
        /// Creates the renderer on the thread's first call and afterwards retargets it with
        /// SetParameters. One renderer object is therefore reused for every part and state drawn on
        /// that thread.
        /// </summary>
        private static void DrawPart(IDeviceContext dc, Rectangle bounds, VisualStyleElement element, int state)
        {
            if (visualStyleRenderer == null)
            {
                visualStyleRenderer = new VisualStyleRenderer(element.ClassName, element.Part, state);
            }
            else
            {
                visualStyleRenderer.SetParameters(element.ClassName, element.Part, state);
            }
            // Draws with whatever class, part and state were just set, so the set step above must
            // come first.
            visualStyleRenderer.DrawBackground(dc, bounds);
        }

        public static void DrawArrowButton(IDeviceContext dc, Rectangle bounds, ScrollBarArrowButtonState state)
        {
            // ArrowButton states number the four directions together, so the
            // ScrollBarArrowButtonState value picks both the arrow's direction and its look.
            DrawPart(dc, bounds, VisualStyleElement.ScrollBar.ArrowButton.UpNormal, (int)state);
        }

        public static void DrawHorizontalThumb(IDeviceContext dc, Rectangle bounds, ScrollBarState state)
        {
            DrawPart(dc, bounds, VisualStyleElement.ScrollBar.ThumbButtonHorizontal.Normal, (int)state);
        }

        public static void DrawVerticalThumb(IDeviceContext dc, Rectangle bounds, ScrollBarState state)
        {
            DrawPart(dc, bounds, VisualStyleElement.ScrollBar.ThumbButtonVertical.Normal, (int)state);
        }

        public static void DrawHorizontalThumbGrip(IDeviceContext dc, Rectangle bounds, ScrollBarState state)
        {
            DrawPart(dc, bounds, VisualStyleElement.ScrollBar.GripperHorizontal.Normal, 0);
        }

        public static void DrawVerticalThumbGrip(IDeviceContext dc, Rectangle bounds, ScrollBarState state)
        {
            DrawPart(dc, bounds, VisualStyleElement.ScrollBar.GripperVertical.Normal, 0);
        }

        public static void DrawLeftHorizontalTrack(IDeviceContext dc, Rectangle bounds, ScrollBarState state)
        {
            DrawPart(dc, bounds, VisualStyleElement.ScrollBar.LeftTrackHorizontal.Normal, (int)state);
        }

        public static void DrawRightHorizontalTrack(IDeviceContext dc, Rectangle bounds, ScrollBarState state)
        {
            DrawPart(dc, bounds, VisualStyleElement.ScrollBar.RightTrackHorizontal.Normal, (int)state);
        }

        public static void DrawUpperVerticalTrack(IDeviceContext dc, Rectangle bounds, ScrollBarState state)
        {
            DrawPart(dc, bounds, VisualStyleElement.ScrollBar.UpperTrackVertical.Normal, (int)state);
        }

        public static void DrawLowerVerticalTrack(IDeviceContext dc, Rectangle bounds, ScrollBarState state)
        {
            DrawPart(dc, bounds, VisualStyleElement.ScrollBar.LowerTrackVertical.Normal, (int)state);
        }
    }
}
