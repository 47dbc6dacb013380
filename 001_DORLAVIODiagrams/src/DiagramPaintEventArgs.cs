/*
 * Paint event data that keeps the exact float clip rectangle beside the rounded integer one given
 * to the base, plus paint flags.
 */
using System;
using System.Drawing;
using DORLAVIO.Forms;

namespace DORLAVIO.Diagrams {
	public class DiagramPaintEventArgs : SkinPaintEventArgs, ICloneable {
		private DiagramPaintFlags paintFlags;

		private RectangleF clipRect;


		public DiagramPaintEventArgs(Graphics graphics, RectangleF clipRect, DiagramPaintFlags paintFlags)
			: base(graphics, Rectangle.Round(clipRect)) {
			this.clipRect = clipRect;
			this.paintFlags = paintFlags;
		}


		/// <summary>
		/// The clone shares the same Graphics object; only the clip and flags are copied.
		/// </summary>
		public object Clone() {
			return new DiagramPaintEventArgs(base.Graphics, clipRect, paintFlags);
		}


		public DiagramPaintFlags PaintFlags {
			get { return paintFlags; }
		}


		public RectangleF ClipRectangle {
			get { return clipRect; }
		}
	}
}
