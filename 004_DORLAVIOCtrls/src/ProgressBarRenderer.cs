using System;
using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Draws the themed parts of a progress bar on any device context (the Windows Forms renderer
    /// takes only a Graphics). GProgressBar calls it only when visual styles are on. Drawing the
    /// bar's frame gives back, in bounds, the area inside it where the chunks go.
    /// </summary>
    public static class ProgressBarRenderer
    {
        [ThreadStatic]
        private static VisualStyleRenderer visualStyleRenderer;

        private static VisualStyleRenderer GetRenderer(VisualStyleElement element)
        {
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

        public static void DrawHorizontalBar(IDeviceContext dc, ref Rectangle bounds)
        {
            DrawBar(dc, VisualStyleElement.ProgressBar.Bar.Normal, ref bounds);
        }

        public static void DrawVerticalBar(IDeviceContext dc, ref Rectangle bounds)
        {
            DrawBar(dc, VisualStyleElement.ProgressBar.BarVertical.Normal, ref bounds);
        }

        private static void DrawBar(IDeviceContext dc, VisualStyleElement element, ref Rectangle bounds)
        {
            VisualStyleRenderer renderer = GetRenderer(element);
            renderer.DrawBackground(dc, bounds);
            bounds = renderer.GetBackgroundContentRectangle(dc, bounds);
        }

        public static void DrawHorizontalChunks(IDeviceContext dc, Rectangle bounds)
        {
            GetRenderer(VisualStyleElement.ProgressBar.Chunk.Normal).DrawBackground(dc, bounds);
        }
    }
}
