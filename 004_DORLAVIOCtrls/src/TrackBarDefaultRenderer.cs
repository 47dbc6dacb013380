/*
 * Classic-look track bar drawing. A plain thumb is drawn as a button whose state follows the
 * thumb's, and a pointing thumb is a five-point polygon filled and outlined in system colours.
 * GetTickRects lays out the ticks; TrackBarRenderer calls it too, with its own line width. Here
 * the ticks are filled as one-pixel-wide rectangles in the given colour, or in the window text
 * colour when none is given. All methods are static and keep no state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Draws a track bar in the classic look (no skin, no visual styles) through GDI: a sunken
    /// track, tick lines and a raised thumb that may point to one side.
    /// </summary>
    public static class TrackBarDefaultRenderer
    {
        public static void DrawHorizontalTrack(IDeviceContext g, Rectangle bounds)
        {
            GControlPaint.DrawBorder3D(g, bounds, Border3DStyle.Sunken);
        }

        public static void DrawVerticalTrack(IDeviceContext g, Rectangle bounds)
        {
            GControlPaint.DrawBorder3D(g, bounds, Border3DStyle.Sunken);
        }

        public static void DrawHorizontalTicks(DeviceContext dc, Rectangle bounds, int range, int tickFrequency, bool top)
        {
            DrawHorizontalTicks(dc, bounds, range, tickFrequency, top, SystemColors.WindowText);
        }

        public static void DrawHorizontalTicks(DeviceContext dc, Rectangle bounds, int range, int tickFrequency, bool top, Color color)
        {
            // A line width of 1 makes each tick one pixel across; the rectangles are filled, not
            // stroked.
            DrawTicks(dc, GetTickRects(bounds, range, tickFrequency, true, top, 1), color);
        }

        public static void DrawVerticalTicks(DeviceContext dc, Rectangle bounds, int range, int tickFrequency, bool top)
        {
            DrawVerticalTicks(dc, bounds, range, tickFrequency, top, SystemColors.WindowText);
        }

        public static void DrawVerticalTicks(DeviceContext dc, Rectangle bounds, int range, int tickFrequency, bool top, Color color)
        {
            DrawTicks(dc, GetTickRects(bounds, range, tickFrequency, false, top, 1), color);
        }

        public static void DrawHorizontalThumb(WindowsGraphics g, Rectangle bounds, TrackBarThumbState state)
        {
            GControlPaint.DrawButton(g, bounds, ToButtonState(state));
        }

        public static void DrawVerticalThumb(WindowsGraphics g, Rectangle bounds, TrackBarThumbState state)
        {
            GControlPaint.DrawButton(g, bounds, ToButtonState(state));
        }

        public static void DrawTopPointingThumb(WindowsGraphics g, Rectangle bounds, TrackBarThumbState state)
        {
            // tip is half the width. For a 10x20 thumb at (0,0), tip is 5, giving points (0,5),
            // (5,0), (9,5), (9,19) and (0,19): the point sits at top centre above a square body.
            int tip = bounds.Width / 2;
            DrawPointingThumb(g, state, new Point[] {
                new Point(bounds.Left, bounds.Top + tip), new Point(bounds.Left + tip, bounds.Top),
                new Point(bounds.Right - 1, bounds.Top + tip), new Point(bounds.Right - 1, bounds.Bottom - 1),
                new Point(bounds.Left, bounds.Bottom - 1) });
        }

        public static void DrawBottomPointingThumb(WindowsGraphics g, Rectangle bounds, TrackBarThumbState state)
        {
            // Mirror of the top thumb: the same 10x20 bounds give shoulders at y=14 and the point
            // at (5,19).
            int tip = bounds.Width / 2;
            DrawPointingThumb(g, state, new Point[] {
                new Point(bounds.Left, bounds.Top), new Point(bounds.Right - 1, bounds.Top),
                new Point(bounds.Right - 1, bounds.Bottom - 1 - tip), new Point(bounds.Left + tip, bounds.Bottom - 1),
                new Point(bounds.Left, bounds.Bottom - 1 - tip) });
        }

        public static void DrawLeftPointingThumb(WindowsGraphics g, Rectangle bounds, TrackBarThumbState state)
        {
            // Here tip is half the height. A 20x10 thumb at (0,0) gives the point at (0,5) and a
            // body from x=5 to x=19.
            int tip = bounds.Height / 2;
            DrawPointingThumb(g, state, new Point[] {
                new Point(bounds.Left + tip, bounds.Top), new Point(bounds.Right - 1, bounds.Top),
                new Point(bounds.Right - 1, bounds.Bottom - 1), new Point(bounds.Left + tip, bounds.Bottom - 1),
                new Point(bounds.Left, bounds.Top + tip) });
        }

        public static void DrawRightPointingThumb(WindowsGraphics g, Rectangle bounds, TrackBarThumbState state)
        {
            // The same 20x10 bounds give the point at (19,5) and shoulders at x=14.
            int tip = bounds.Height / 2;
            DrawPointingThumb(g, state, new Point[] {
                new Point(bounds.Left, bounds.Top), new Point(bounds.Right - 1 - tip, bounds.Top),
                new Point(bounds.Right - 1, bounds.Top + tip), new Point(bounds.Right - 1 - tip, bounds.Bottom - 1),
                new Point(bounds.Left, bounds.Bottom - 1) });
        }

        /// <summary>
        /// One tick for every tickFrequency steps of the range, and always one at each end. The end
        /// ticks take the whole depth of the bounds; the others two thirds of it, on the side of
        /// the track (the bottom or right of ticks above or left of it).
        /// </summary>
        internal static Rectangle[] GetTickRects(Rectangle bounds, int range, int tickFrequency, bool horizontal, bool top, int lineWidth)
        {
            List<Rectangle> ticks = new List<Rectangle>();
            int length = horizontal ? bounds.Width : bounds.Height;
            int depth = horizontal ? bounds.Height : bounds.Width;
            // Empty or negative bounds give no ticks at all.
            if (length <= 0 || depth <= 0)
                return ticks.ToArray();
            // A tickFrequency of zero or less makes the step span the whole range, so only the two
            // end ticks are drawn. A range of 0 or less gives a single tick at the start.
            int step = tickFrequency > 0 ? tickFrequency : Math.Max(range, 1);
            for (int v = 0; ; v += step)
            {
                // Clamps the last step so the final tick lands exactly on range: range 10 with
                // step 3 gives ticks at 0, 3, 6, 9 and 10.
                if (v > range)
                    v = range;
                // Positions spread over the length minus lineWidth so the last tick still fits
                // inside. Width 101, range 10 and lineWidth 1 put v=3 at 30 and v=10 at 100.
                int pos = range > 0 ? (int)Math.Round((double)(length - lineWidth) * v / range) : 0;
                bool end = v == 0 || v == range;
                int d = end ? depth : depth * 2 / 3;
                // With top set, the shorter ticks move to the far side of the depth: depth 9 gives
                // d=6 and offset 3.
                int offset = top ? depth - d : 0;
                if (horizontal)
                    ticks.Add(new Rectangle(bounds.X + pos, bounds.Y + offset, lineWidth, d));
                else
                    ticks.Add(new Rectangle(bounds.X + offset, bounds.Y + pos, d, lineWidth));
                // Stops after the tick at range; without this test the clamp above would add that
                // tick again forever.
                if (v >= range)
                    break;
            }
            return ticks.ToArray();
        }

        private static void DrawTicks(DeviceContext dc, Rectangle[] ticks, Color color)
        {
            using (WindowsGraphics wg = WindowsGraphics.FromDeviceContext(dc))
            using (WindowsSolidBrush brush = new WindowsSolidBrush(dc, color))
            {
                foreach (Rectangle tick in ticks)
                    wg.FillRectangle(brush, tick);
            }
        }

        private static void DrawPointingThumb(WindowsGraphics g, TrackBarThumbState state, Point[] points)
        {
            // Hot and pressed thumbs get the lighter face. A disabled thumb gets the lighter edge,
            // and every other state gets the darkest one.
            Color face = state == TrackBarThumbState.Pressed || state == TrackBarThumbState.Hot ? SystemColors.ControlLight : SystemColors.Control;
            Color edge = state == TrackBarThumbState.Disabled ? SystemColors.ControlDark : SystemColors.ControlDarkDark;
            using (WindowsPen pen = new WindowsPen(g.DeviceContext, edge))
            using (WindowsSolidBrush brush = new WindowsSolidBrush(g.DeviceContext, face))
            {
                g.DrawAndFillPolygon(pen, brush, points);
            }
        }

        /// <summary>
        /// Hot has no button counterpart and falls to Normal.
        /// </summary>
        private static ButtonState ToButtonState(TrackBarThumbState state)
        {
            switch (state)
            {
                case TrackBarThumbState.Pressed:
                    return ButtonState.Pushed;
                case TrackBarThumbState.Disabled:
                    return ButtonState.Inactive;
                default:
                    return ButtonState.Normal;
            }
        }
    }
}
