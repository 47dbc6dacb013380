using System.Drawing;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Alignment masks and screen helpers the controls share (own copy of internal Windows Forms
    /// helpers).
    /// </summary>
    internal static class GWindowsFormsUtils
    {
        public const ContentAlignment AnyTopAlign = ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight;
        public const ContentAlignment AnyMiddleAlign = ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight;
        public const ContentAlignment AnyBottomAlign = ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight;
        public const ContentAlignment AnyRightAlign = ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight;
        public const ContentAlignment AnyCenterAlign = ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter;

        /// <summary>
        /// Moves the rectangle (keeping its size where it fits) so that it lies inside the working
        /// area of the screen that holds its top-left corner.
        /// </summary>
        public static Rectangle ConstrainToScreenWorkingAreaBounds(Rectangle bounds)
        {
            Rectangle workingArea = Screen.GetWorkingArea(bounds.Location);
            if (bounds.Right > workingArea.Right)
            {
                bounds.X = workingArea.Right - bounds.Width;
            }
            if (bounds.Bottom > workingArea.Bottom)
            {
                bounds.Y = workingArea.Bottom - bounds.Height;
            }
            if (bounds.X < workingArea.X)
            {
                bounds.X = workingArea.X;
            }
            if (bounds.Y < workingArea.Y)
            {
                bounds.Y = workingArea.Y;
            }
            if (bounds.Width > workingArea.Width)
            {
                bounds.Width = workingArea.Width;
            }
            if (bounds.Height > workingArea.Height)
            {
                bounds.Height = workingArea.Height;
            }
            return bounds;
        }
    }
}
