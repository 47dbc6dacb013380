using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Size and rectangle arithmetic for layout. The project keeps its own copy because the
    /// Windows Forms one is internal.
    /// </summary>
    internal static partial class LayoutUtils
    {
        /// <summary>
        /// A zero width or height means "no limit" in a maximum size; it becomes int.MaxValue.
        /// </summary>
        public static Size ConvertZeroToUnbounded(Size size)
        {
            if (size.Width == 0)
            {
                size.Width = int.MaxValue;
            }
            if (size.Height == 0)
            {
                size.Height = int.MaxValue;
            }
            return size;
        }

        /// <summary>
        /// The smaller width and the smaller height of the two.
        /// </summary>
        public static Size IntersectSizes(Size a, Size b)
        {
            return new Size(Math.Min(a.Width, b.Width), Math.Min(a.Height, b.Height));
        }

        /// <summary>
        /// The larger width and the larger height of the two.
        /// </summary>
        public static Size UnionSizes(Size a, Size b)
        {
            return new Size(Math.Max(a.Width, b.Width), Math.Max(a.Height, b.Height));
        }

        /// <summary>
        /// Grows the rectangle outward by the padding on each side.
        /// </summary>
        public static Rectangle InflateRect(Rectangle rect, Padding padding)
        {
            rect.X -= padding.Left;
            rect.Y -= padding.Top;
            rect.Width += padding.Horizontal;
            rect.Height += padding.Vertical;
            return rect;
        }

        /// <summary>
        /// Shrinks the rectangle inward by the padding on each side.
        /// </summary>
        public static Rectangle DeflateRect(Rectangle rect, Padding padding)
        {
            rect.X += padding.Left;
            rect.Y += padding.Top;
            rect.Width -= padding.Horizontal;
            rect.Height -= padding.Vertical;
            return rect;
        }

        /// <summary>
        /// The widest and the tallest of the strings as drawn in the font (GDI measuring).
        /// </summary>
        public static Size OldGetLargestStringSizeInCollection(Font font, ICollection objects)
        {
            Size largest = Size.Empty;
            if (objects != null)
            {
                foreach (object obj in objects)
                {
                    Size textSize = TextRenderer.MeasureText(obj == null ? string.Empty : obj.ToString(), font, new Size(short.MaxValue, short.MaxValue), TextFormatFlags.SingleLine);
                    largest = UnionSizes(largest, textSize);
                }
            }
            return largest;
        }
    }
}
