/*
 * Draws tab control pieces with the Windows visual styles renderer. Every public method follows
 * the same two steps: InitializeRenderer points one cached VisualStyleRenderer at a tab element
 * class, part and state, then that renderer draws the background into the given bounds. The
 * renderer is cached per thread, so calls never reconfigure it between threads. Each call resets
 * the element before drawing, so calls need no particular order.
 */
using System;
using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Provides methods to draw tab control elements by using visual styles.
    /// </summary>
    public sealed class TabControlRenderer
    {
        /// <summary>
        /// ThreadStatic gives each thread its own instance, created lazily on that thread's first
        /// draw call; the field has no initializer, which would run on only one thread.
        /// </summary>
        [ThreadStatic]
        private static VisualStyleRenderer visualStyleRenderer;

        public static void DrawPane(IDeviceContext g, Rectangle bounds)
        {
            // The pane is always drawn with state 1, whatever the caller's tab state.
            InitializeRenderer(VisualStyleElement.Tab.Pane.Normal, 1);
            visualStyleRenderer.DrawBackground(g, bounds);
        }

        public static void DrawTabItem(IDeviceContext g, Rectangle bounds, int state)
        {
            InitializeRenderer(VisualStyleElement.Tab.TabItem.Normal, state);
            visualStyleRenderer.DrawBackground(g, bounds);
        }

        public static void DrawTabItemBothEdges(IDeviceContext g, Rectangle bounds, int state)
        {
            InitializeRenderer(VisualStyleElement.Tab.TabItemBothEdges.Normal, state);
            visualStyleRenderer.DrawBackground(g, bounds);
        }

        public static void DrawTabItemLeftEdge(IDeviceContext g, Rectangle bounds, int state)
        {
            InitializeRenderer(VisualStyleElement.Tab.TabItemLeftEdge.Normal, state);
            visualStyleRenderer.DrawBackground(g, bounds);
        }

        public static void DrawTabItemRightEdge(IDeviceContext g, Rectangle bounds, int state)
        {
            InitializeRenderer(VisualStyleElement.Tab.TabItemRightEdge.Normal, state);
            visualStyleRenderer.DrawBackground(g, bounds);
        }

        /// <summary>
        /// Draws an unedged tab.
        /// </summary>
        public static void DrawTopTabItem(IDeviceContext g, VisualStyleElement element, Rectangle bounds, int state)
        {
            // This overload takes any element from the caller and uses only its class name and
            // part; the caller's state replaces the element's own state.
            InitializeRenderer(element, state);
            visualStyleRenderer.DrawBackground(g, bounds);
        }

        /// <summary>
        /// Draws an unedged tab.
        /// </summary>
        public static void DrawTopTabItem(IDeviceContext g, Rectangle bounds, int state)
        {
            InitializeRenderer(VisualStyleElement.Tab.TopTabItem.Normal, state);
            visualStyleRenderer.DrawBackground(g, bounds);
        }

        public static void DrawTopTabItemBothEdges(IDeviceContext g, Rectangle bounds, int state)
        {
            InitializeRenderer(VisualStyleElement.Tab.TopTabItemBothEdges.Normal, state);
            visualStyleRenderer.DrawBackground(g, bounds);
        }

        public static void DrawTopTabItemLeftEdge(IDeviceContext g, Rectangle bounds, int state)
        {
            InitializeRenderer(VisualStyleElement.Tab.TopTabItemLeftEdge.Normal, state);
            visualStyleRenderer.DrawBackground(g, bounds);
        }

        public static void DrawTopTabItemRightEdge(IDeviceContext g, Rectangle bounds, int state)
        {
            InitializeRenderer(VisualStyleElement.Tab.TopTabItemRightEdge.Normal, state);
            visualStyleRenderer.DrawBackground(g, bounds);
        }

        private static void InitializeRenderer(VisualStyleElement element, int state)
        {
            // The first call on a thread constructs the renderer, and later calls reuse it via
            // SetParameters instead of allocating per draw. Both paths throw in the library if
            // visual styles are off or the theme lacks the class, part and state given.
            if (visualStyleRenderer == null)
            {
                visualStyleRenderer = new VisualStyleRenderer(element.ClassName, element.Part, state);
            }
            else
            {
                visualStyleRenderer.SetParameters(element.ClassName, element.Part, state);
            }
        }
    }
}
