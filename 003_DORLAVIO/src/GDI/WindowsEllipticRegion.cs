/*
 * Builds a GDI elliptic region inscribed in a rectangle and stores its handle in the inherited
 * WindowsRegion fields.
 */
using System.Drawing;
using DORLAVIO.Forms;

namespace DORLAVIO.GDI
{
    public class WindowsEllipticRegion : WindowsRegion {
		/// <summary>
		/// 构造函数。
		/// </summary>
		private WindowsEllipticRegion() {
		}

        public WindowsEllipticRegion(Rectangle rect)
        {
            CreateEllipticRegion(rect);
        }

        public WindowsEllipticRegion(int x, int y, int width, int height)
        {
            CreateEllipticRegion(new Rectangle(x, y, width, height));
		}

        private void CreateEllipticRegion(Rectangle rect)
        {
            // CreateEllipticRgn takes right and bottom edges, so (10, 20, 30, 40) becomes 10, 20,
            // 40, 60.
            this.nativeHandle = IntSafeNativeMethods.CreateEllipticRgn(
                 rect.X, rect.Y, 
                rect.X + rect.Width, rect.Y + rect.Height
                );
            this.ownHandle = true;
        }
    }
}
