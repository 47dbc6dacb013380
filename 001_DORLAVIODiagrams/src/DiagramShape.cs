/*
 * Paints diagram items as filled shapes. DiagramRectangle and DiagramEllipse each fill their
 * client area with BackColor, outline it with a one-pixel ForeColor pen, and then pass the paint
 * event to the base class.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DORLAVIO.Diagrams
{
	/// <summary>
	/// Summary of DiagramShape
	/// </summary>
	public class DiagramShape : DiagramItem
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DiagramShape() : base()
		{
		}
	}

	/// <summary>
	/// Summary of DiagramRectangle
	/// </summary>
	public class DiagramRectangle : DiagramShape
	{
		/// <summary>
		/// OnPaint
		/// </summary>
		protected override void OnPaint(PaintEventArgs args)
		{
			RectangleF rect = ClientRectangle;

			using(Brush brush = new SolidBrush(BackColor))
			{
				args.Graphics.FillRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height);
			}

			using(Pen pen = new Pen(ForeColor, 1F))
			{
				// Width and Height shrink by one so the one-pixel outline stays inside the client
				// area; a 100-pixel-wide control is outlined from x 0 to 99.
				args.Graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
			}

			// Called after drawing, so anything the base class paints appears on top of the shape.
			base.OnPaint(args);
		}
	}

	/// <summary>
	/// Summary of DiagramEllipse
	/// </summary>
	public class DiagramEllipse : DiagramShape
	{
		/// <summary>
		/// OnPaint
		/// </summary>
		protected override void OnPaint(PaintEventArgs args)
		{
			RectangleF rect = ClientRectangle;

			using(Brush brush = new SolidBrush(BackColor))
			{
				args.Graphics.FillEllipse(brush, rect.X, rect.Y, rect.Width, rect.Height);
			}

			using(Pen pen = new Pen(ForeColor, 1F))
			{
				// The same one-pixel reduction keeps the ellipse's right and bottom edges visible.
				args.Graphics.DrawEllipse(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
			}

			base.OnPaint(args);
		}
	}
}
