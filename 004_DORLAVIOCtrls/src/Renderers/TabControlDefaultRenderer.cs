/*
 * Static helpers for drawing tab control parts without visual styles. DrawPane draws a raised 3D
 * border through GControlPaint.DrawBorder3D. The tab item methods take the same device context and
 * bounds arguments.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls.Renderers
{
    public class TabControlDefaultRenderer
    {
        public static void DrawPane(IDeviceContext g, Rectangle bounds)
        {
            // bounds is passed through unchanged, so the border sits on the rectangle the caller
            // gives.
            GControlPaint.DrawBorder3D(g, bounds, Border3DStyle.Raised);
        }

        public static void DrawTabItem(IDeviceContext g, Rectangle bounds)
        {
        }

        public static void DrawTabItemBothEdges(IDeviceContext g, Rectangle bounds)
        {
        }

        public static void DrawTabItemLeftEdge(IDeviceContext g, Rectangle bounds)
        {
        }

        public static void DrawTabItemRightEdge(IDeviceContext g, Rectangle bounds)
        {
        }

        public static void DrawTopTabItem(IDeviceContext g, Rectangle bounds)
        {
        }

        public static void DrawTopTabItemBothEdges(IDeviceContext g, Rectangle bounds)
        {
        }

        public static void DrawTopTabItemLeftEdge(IDeviceContext g, Rectangle bounds)
        {
        }

        public static void DrawTopTabItemRightEdge(IDeviceContext g, Rectangle bounds)
        {
        }
    }
}
