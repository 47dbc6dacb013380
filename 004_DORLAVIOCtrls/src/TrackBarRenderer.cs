/*
 * Each part method points the single per-thread theme renderer at a track bar element through
 * InitializeRenderer and paints that element. The track always gets state 1, while the thumbs take
 * the caller's TrackBarThumbState as an int. Ticks are laid out by
 * TrackBarDefaultRenderer.GetTickRects with a two-pixel line width. Each tick rectangle is then
 * drawn as one theme edge rather than as a part background.
 */
using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Draws the parts of a themed track bar on any device context (the Windows Forms renderer
    /// takes only a Graphics and a tick count). Callers use it when visual styles are on.
    /// </summary>
    public static class TrackBarRenderer
    {
        /// <summary>
        /// Passed to GetTickRects as the tick width. Positions then spread over the length minus 2,
        /// and each tick rectangle is 2 pixels across.
        /// </summary>
        private const int lineWidth = 2;

        /// <summary>
        /// One renderer per thread, reset to the part and state of each call.
        /// </summary>
        [System.ThreadStatic]
        private static VisualStyleRenderer visualStyleRenderer;

        /// <summary>
        /// Builds the renderer on a thread's first use and retargets it afterwards. It must run
        /// before visualStyleRenderer is read, as DrawPart and both tick methods do.
        /// </summary>
        private static void InitializeRenderer(VisualStyleElement element, int state)
        {
            if (visualStyleRenderer == null)
            {
                visualStyleRenderer = new VisualStyleRenderer(element.ClassName, element.Part, state);
            }
            else
            {
                visualStyleRenderer.SetParameters(element.ClassName, element.Part, state);
            }
        }

        private static void DrawPart(IDeviceContext dc, Rectangle bounds, VisualStyleElement element, int state)
        {
            InitializeRenderer(element, state);
            visualStyleRenderer.DrawBackground(dc, bounds);
        }

        public static void DrawHorizontalTrack(IDeviceContext dc, Rectangle bounds)
        {
            // Only the element's class and part are read; the state used is the argument, here 1.
            DrawPart(dc, bounds, VisualStyleElement.TrackBar.Track.Normal, 1);
        }

        public static void DrawVerticalTrack(IDeviceContext dc, Rectangle bounds)
        {
            DrawPart(dc, bounds, VisualStyleElement.TrackBar.TrackVertical.Normal, 1);
        }

        /// <summary>
        /// The ticks are placed as in the classic look (TrackBarDefaultRenderer.GetTickRects), each
        /// drawn as a theme edge.
        /// </summary>
        public static void DrawHorizontalTicks(IDeviceContext dc, Rectangle bounds, int range, int tickFrequency, bool top, EdgeStyle edgeStyle)
        {
            // The renderer is set once for all ticks. Each tick rectangle gets only its left edge
            // drawn, so a 2-pixel-wide rectangle shows as a vertical line in the given edge style.
            InitializeRenderer(VisualStyleElement.TrackBar.Ticks.Normal, 1);
            foreach (Rectangle tick in TrackBarDefaultRenderer.GetTickRects(bounds, range, tickFrequency, true, top, lineWidth))
                visualStyleRenderer.DrawEdge(dc, tick, Edges.Left, edgeStyle, EdgeEffects.None);
        }

        public static void DrawVerticalTicks(IDeviceContext dc, Rectangle bounds, int range, int tickFrequency, bool top, EdgeStyle edgeStyle)
        {
            InitializeRenderer(VisualStyleElement.TrackBar.TicksVertical.Normal, 1);
            // The vertical form draws each tick's top edge, giving one horizontal line per tick.
            foreach (Rectangle tick in TrackBarDefaultRenderer.GetTickRects(bounds, range, tickFrequency, false, top, lineWidth))
                visualStyleRenderer.DrawEdge(dc, tick, Edges.Top, edgeStyle, EdgeEffects.None);
        }

        public static void DrawHorizontalThumb(IDeviceContext dc, Rectangle bounds, TrackBarThumbState state)
        {
            // The TrackBarThumbState value is passed straight on as the theme state.
            DrawPart(dc, bounds, VisualStyleElement.TrackBar.Thumb.Normal, (int)state);
        }

        public static void DrawVerticalThumb(IDeviceContext dc, Rectangle bounds, TrackBarThumbState state)
        {
            DrawPart(dc, bounds, VisualStyleElement.TrackBar.ThumbVertical.Normal, (int)state);
        }

        public static void DrawTopPointingThumb(IDeviceContext dc, Rectangle bounds, TrackBarThumbState state)
        {
            DrawPart(dc, bounds, VisualStyleElement.TrackBar.ThumbTop.Normal, (int)state);
        }

        public static void DrawBottomPointingThumb(IDeviceContext dc, Rectangle bounds, TrackBarThumbState state)
        {
            DrawPart(dc, bounds, VisualStyleElement.TrackBar.ThumbBottom.Normal, (int)state);
        }

        public static void DrawLeftPointingThumb(IDeviceContext dc, Rectangle bounds, TrackBarThumbState state)
        {
            DrawPart(dc, bounds, VisualStyleElement.TrackBar.ThumbLeft.Normal, (int)state);
        }

        public static void DrawRightPointingThumb(IDeviceContext dc, Rectangle bounds, TrackBarThumbState state)
        {
            DrawPart(dc, bounds, VisualStyleElement.TrackBar.ThumbRight.Normal, (int)state);
        }
    }
}
