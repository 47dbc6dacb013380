/*
 * Both public methods branch on Application.RenderWithVisualStyles. With styles on, they use the
 * per-thread renderer, set to the Opened or Closed glyph element, to measure the part or paint it.
 * With styles off, they fall back to a fixed box size. The classic box is filled with the window
 * colour and outlined, then gets a horizontal bar, plus a vertical bar only when closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Draws a tree node's expand glyph: themed when visual styles are on, otherwise the classic
    /// 9 pixel box with a plus (closed) or minus (opened), centred in the given bounds.
    /// </summary>
    public static class TreeViewRenderer
    {
        private const int ClassicGlyphSize = 9;

        [ThreadStatic]
        private static VisualStyleRenderer visualStyleRenderer;

        private static VisualStyleRenderer GetRenderer(TreeViewGlyphState state)
        {
            // Any state other than Opened maps to the Closed element.
            VisualStyleElement element = state == TreeViewGlyphState.Opened
                ? VisualStyleElement.TreeView.Glyph.Opened : VisualStyleElement.TreeView.Glyph.Closed;
            if (visualStyleRenderer == null)
            {
                visualStyleRenderer = new VisualStyleRenderer(element);
            }
            else
            {
                visualStyleRenderer.SetParameters(element);
            }
            return visualStyleRenderer;
        }

        public static Size GetGlyphSize(IDeviceContext dc, TreeViewGlyphState state)
        {
            if (Application.RenderWithVisualStyles)
            {
                // The size is the theme's draw size for the part, so it can differ from the
                // classic 9x9.
                return GetRenderer(state).GetPartSize(dc, ThemeSizeType.Draw);
            }
            return new Size(ClassicGlyphSize, ClassicGlyphSize);
        }

        public static void DrawGlyph(WindowsGraphics wg, Rectangle bounds, TreeViewGlyphState state)
        {
            if (Application.RenderWithVisualStyles)
            {
                GetRenderer(state).DrawBackground(wg, bounds);
                return;
            }
            // Centres the box with integer halving: bounds 16x16 at (0,0) put the 9x9 box at
            // (3,3).
            Rectangle box = new Rectangle(bounds.Left + (bounds.Width - ClassicGlyphSize) / 2,
                bounds.Top + (bounds.Height - ClassicGlyphSize) / 2, ClassicGlyphSize, ClassicGlyphSize);
            using (WindowsBrush brush = new WindowsSolidBrush(wg.DeviceContext, SystemColors.Window))
            {
                wg.FillRectangle(brush, box);
            }
            using (WindowsPen pen = new WindowsPen(wg.DeviceContext, SystemColors.ControlDark))
            {
                wg.DrawRectangle(pen, box);
            }
            // The bars start two pixels in from the box edges. A box at (3,3) gives the horizontal
            // bar at y=7 running from x=5 to x=10.
            int middleX = box.Left + ClassicGlyphSize / 2;
            int middleY = box.Top + ClassicGlyphSize / 2;
            using (WindowsPen pen = new WindowsPen(wg.DeviceContext, SystemColors.WindowText))
            {
                wg.DrawLine(pen, box.Left + 2, middleY, box.Right - 2, middleY);
                if (state == TreeViewGlyphState.Closed)
                {
                    wg.DrawLine(pen, middleX, box.Top + 2, middleX, box.Bottom - 2);
                }
            }
        }
    }
}
