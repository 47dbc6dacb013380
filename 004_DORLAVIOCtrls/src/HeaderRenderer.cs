/*
 * Draws header-control parts with the active visual style: items, leftmost and rightmost items,
 * and sort arrows. It reuses one VisualStyleRenderer per thread, and each draw call points it at
 * the right element and state before drawing that element's background into the bounds.
 */
namespace DORLAVIO.Ctrls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    public sealed class HeaderRenderer
    {
        /// <summary>
        /// ThreadStatic gives each thread its own renderer, so draws on different threads never
        /// reconfigure each other's instance. A thread's first draw creates it.
        /// </summary>
        [ThreadStatic]
        private static System.Windows.Forms.VisualStyles.VisualStyleRenderer visualStyleRenderer;

        /// <summary>
        /// Only the element's class name and part are used and the state comes from the caller, so
        /// the element's own Normal or SortedUp state is ignored.
        /// </summary>
        private static void InitializeRenderer(VisualStyleElement element, int state)
        {
            if (HeaderRenderer.visualStyleRenderer == null)
            {
                HeaderRenderer.visualStyleRenderer = new VisualStyleRenderer(element.ClassName, element.Part, state);
            }
            else
            {
                visualStyleRenderer.SetParameters(element.ClassName, element.Part, state);
            }
        }

        /// <summary>
        /// 如果指定的设备上下文具有活动视觉样式，则使用该视觉样式绘制标题项目。
        /// </summary>
        /// <remarks>
        /// 标题项目在标题控件中显示标题文本和图像。
        /// </remarks>
        public static void DrawItem(IDeviceContext dc, Rectangle bounds, HeaderState state)
        {
            InitializeRenderer(VisualStyleElement.Header.Item.Normal, (int)state);
            HeaderRenderer.visualStyleRenderer.DrawBackground(dc, bounds);
        }

        /// <summary>
        /// 如果指定的设备上下文具有活动视觉样式，则使用该视觉样式绘制最左端标题项目
        /// </summary>
        public static void DrawItemLeft(IDeviceContext dc, Rectangle bounds, HeaderState state)
        {
            HeaderRenderer.InitializeRenderer(VisualStyleElement.Header.ItemLeft.Normal, (int)state);
            HeaderRenderer.visualStyleRenderer.DrawBackground(dc, bounds);
        }

        /// <summary>
        /// 如果指定的设备上下文具有活动视觉样式，则使用该视觉样式绘制最右端标题项目。
        /// </summary>
        public static void DrawItemRight(IDeviceContext dc, Rectangle bounds, HeaderState state)
        {
            HeaderRenderer.InitializeRenderer(VisualStyleElement.Header.ItemRight.Normal, (int)state);
            HeaderRenderer.visualStyleRenderer.DrawBackground(dc, bounds);
        }

        /// <summary>
        /// 如果指定的设备上下文具有活动视觉样式，则使用该视觉样式绘制标题排序箭头。
        /// </summary>
        public static void DrawSortArrow(IDeviceContext dc, Rectangle bounds, HeaderSortArrowState state)
        {
            // SortedUp only selects the sort-arrow part; the state passed in decides which arrow
            // is drawn.
            HeaderRenderer.InitializeRenderer(VisualStyleElement.Header.SortArrow.SortedUp, (int)state);
            HeaderRenderer.visualStyleRenderer.DrawBackground(dc, bounds);
        }

        /// <summary>
        /// 获取一个值，该值指示标题是否支持视觉样式。
        /// </summary>
        public static bool IsSupported
        {
            get
            {
                // Worth checking before any draw call: the renderer can only be created when
                // visual styles are available.
                return VisualStyleRenderer.IsSupported;
            }
        }
    }
}
