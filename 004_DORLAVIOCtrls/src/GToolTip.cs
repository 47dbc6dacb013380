using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The tooltip window of a control host: a Windows Forms ToolTip shown at a screen point, with
    /// a width limit, that remembers whether it is showing.
    /// </summary>
    public class GToolTip : ToolTip
    {
        private Control topLevelControl;
        private bool visible;

        /// <summary>
        /// The host window the tip belongs to.
        /// </summary>
        public Control TopLevelControl
        {
            get { return topLevelControl; }
            set { topLevelControl = value; }
        }

        /// <summary>
        /// True from Show until Hide.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
        }

        /// <summary>
        /// Shows the text at a point given in screen coordinates. A non-zero maxSize.Width is the
        /// widest a line may be: longer lines are broken between words.
        /// </summary>
        public void Show(string text, IWin32Window window, Point screenPoint, Size maxSize)
        {
            Control control = window as Control;
            Point point = control != null ? control.PointToClient(screenPoint) : screenPoint;
            if (maxSize.Width > 0)
            {
                text = WrapText(text, maxSize.Width);
            }
            Show(text, window, point);
            visible = true;
        }

        public new void Hide(IWin32Window window)
        {
            base.Hide(window);
            visible = false;
        }

        private static string WrapText(string text, int maxWidth)
        {
            Font font = SystemFonts.StatusFont ?? Control.DefaultFont;
            StringBuilder result = new StringBuilder();
            foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
            {
                StringBuilder current = new StringBuilder();
                foreach (string word in line.Split(' '))
                {
                    string candidate = current.Length == 0 ? word : current + " " + word;
                    if (current.Length != 0 && TextRenderer.MeasureText(candidate, font).Width > maxWidth)
                    {
                        result.Append(current).Append('\n');
                        current.Length = 0;
                        current.Append(word);
                    }
                    else
                    {
                        current.Length = 0;
                        current.Append(candidate);
                    }
                }
                result.Append(current).Append('\n');
            }
            return result.ToString(0, result.Length - 1);
        }
    }
}
