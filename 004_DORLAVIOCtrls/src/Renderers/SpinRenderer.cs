/*
 * Draws the four spin-button arrow parts with the current visual style. Each public method points
 * one shared renderer at its part's Normal element, substitutes the caller's state value, and
 * paints the background into bounds. The renderer is held per thread and reused, so every call
 * reconfigures it first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace DORLAVIO.Ctrls.Renderers
{
    public sealed class SpinRenderer
    {
        /// <summary>
        /// ThreadStatic gives each thread its own field, and a field initializer would only run on
        /// one thread, so the renderer is created lazily.
        /// </summary>
        [ThreadStatic()]
        private static VisualStyleRenderer visualStyleRenderer;

        public static void DrawUp(IDeviceContext g, Rectangle bounds, Int32 state)
        {
            // Only the class name and part come from the Normal element; its state is replaced by
            // the state argument.
            InitializeRenderer(VisualStyleElement.Spin.Up.Normal, state);
            visualStyleRenderer.DrawBackground(g, bounds);
        }

        public static void DrawDown(IDeviceContext g, Rectangle bounds, Int32 state)
        {
            InitializeRenderer(VisualStyleElement.Spin.Down.Normal, state);
            visualStyleRenderer.DrawBackground(g, bounds);
        }

        public static void DrawUpHorizontal(IDeviceContext g, Rectangle bounds, Int32 state)
        {
            InitializeRenderer(VisualStyleElement.Spin.UpHorizontal.Normal, state);
            visualStyleRenderer.DrawBackground(g, bounds);
        }

        public static void DrawDownHorizontal(IDeviceContext g, Rectangle bounds, Int32 state)
        {
            InitializeRenderer(VisualStyleElement.Spin.DownHorizontal.Normal, state);
            visualStyleRenderer.DrawBackground(g, bounds);
        }

        private static void InitializeRenderer(VisualStyleElement element, Int32 state)
        {
            // Created on a thread's first call; later calls reset class, part and state with
            // SetParameters instead of allocating.
            if (visualStyleRenderer == null)
            {
                visualStyleRenderer = new VisualStyleRenderer(element.ClassName,
                    element.Part, state);
            }
            else
            {
                visualStyleRenderer.SetParameters(element.ClassName,
                    element.Part, state);
            }
        }
    }
}
