/*
 * Wraps a GDI+ Matrix so that each change to it raises Changing before and Changed after, letting
 * owners react when a transform moves. Every mutating method follows that pattern. The point,
 * vector and rectangle helpers only read the matrix and raise nothing, and the inverse helpers
 * work on a disposable inverted clone. BeginUpdate and EndUpdate bracket several changes so
 * subscribers see one Changing and one Changed instead of one pair per call.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace DORLAVIO.Ctrls
{
	public class GControlTransform : MarshalByRefObject, IDisposable, ICloneable
	{
		private Matrix matrix;
		private EventHandler changing;
		private EventHandler changed;
		private bool beginUpdate;

		public GControlTransform()
		{
			this.matrix = new Matrix();
		}

		/// <summary>
		/// The copy gets its own matrix clone but no subscribers, because the handler fields are
		/// not copied.
		/// </summary>
		public GControlTransform(GControlTransform source)
		{
			this.matrix = source.matrix.Clone();
		}

		~GControlTransform()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			matrix.Dispose();
		}

		public object Clone()
		{
			return new GControlTransform(this);
		}

		/// <summary>
		/// Transforms are equal when their matrices hold the same elements; any other object falls
		/// back to reference equality.
		/// </summary>
		public override bool Equals(object obj)
		{
			GControlTransform trans = (obj as GControlTransform);
			if (trans != null)
				return this.matrix.Equals(trans.matrix);
			else
				return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Changing fires before the flag is set, so subscribers still get it; after that both
		/// events are suppressed.
		/// </summary>
		public void BeginUpdate()
		{
			OnChanging(EventArgs.Empty);
			beginUpdate = true;
		}

		/// <summary>
		/// The flag is a single bool, not a counter, so with nested pairs the first EndUpdate
		/// already turns events back on.
		/// </summary>
		public void EndUpdate()
		{
			beginUpdate = false;
			OnChanged(EventArgs.Empty);
		}

		public void Invert()
		{
			OnChanging(EventArgs.Empty);
			matrix.Invert();
			OnChanged(EventArgs.Empty);
		}

		public void Multiply(Matrix matrix)
		{
			OnChanging(EventArgs.Empty);
			this.matrix.Multiply(matrix);
			OnChanged(EventArgs.Empty);
		}

		public void Multiply(Matrix matrix, MatrixOrder order)
		{
			OnChanging(EventArgs.Empty);
			this.matrix.Multiply(matrix, order);
			OnChanged(EventArgs.Empty);
		}

		public void Reset()
		{
			OnChanging(EventArgs.Empty);
			matrix.Reset();
			OnChanged(EventArgs.Empty);
		}

		public void Rotate(float angle)
		{
			OnChanging(EventArgs.Empty);
			matrix.Rotate(angle);
			OnChanged(EventArgs.Empty);
		}

		public void Rotate(float angle, MatrixOrder order)
		{
			OnChanging(EventArgs.Empty);
			matrix.Rotate(angle, order);
			OnChanged(EventArgs.Empty);
		}

		public void RotateAt(float angle, PointF point)
		{
			OnChanging(EventArgs.Empty);
			matrix.RotateAt(angle, point);
			OnChanged(EventArgs.Empty);
		}

		public void RotateAt(float angle, PointF point, MatrixOrder order)
		{
			OnChanging(EventArgs.Empty);
			matrix.RotateAt(angle, point, order);
			OnChanged(EventArgs.Empty);
		}

		public void Scale(float scaleX, float scaleY)
		{
			OnChanging(EventArgs.Empty);
			matrix.Scale(scaleX, scaleY);
			OnChanged(EventArgs.Empty);
		}

		public void Scale(float scaleX, float scaleY, MatrixOrder order)
		{
			OnChanging(EventArgs.Empty);
			matrix.Scale(scaleX, scaleY, order);
			OnChanged(EventArgs.Empty);
		}

		public void Shear(float shearX, float shearY)
		{
			OnChanging(EventArgs.Empty);
			matrix.Shear(shearX, shearY);
			OnChanged(EventArgs.Empty);
		}

		public void Shear(float shearX, float shearY, MatrixOrder order)
		{
			OnChanging(EventArgs.Empty);
			matrix.Shear(shearX, shearY, order);
			OnChanged(EventArgs.Empty);
		}

		public void TransformPoints(Point[] pts)
		{
			matrix.TransformPoints(pts);
		}

		public void TransformPoints(PointF[] pts)
		{
			matrix.TransformPoints(pts);
		}

		public void TransformVectors(Point[] pts)
		{
			matrix.TransformVectors(pts);
		}

		public void TransformVectors(PointF[] pts)
		{
			matrix.TransformVectors(pts);
		}

		public void InvertTransformVectors(Point[] pts)
		{
			// Works on an inverted clone that is disposed afterwards, leaving this matrix and its
			// events untouched.
			Matrix inverted = this.Matrix.Clone();
			inverted.Invert();
			inverted.TransformVectors(pts);
			inverted.Dispose();
		}

		public void InvertTransformVectors(PointF[] pts)
		{
			Matrix inverted = this.Matrix.Clone();
			inverted.Invert();
			inverted.TransformVectors(pts);
			inverted.Dispose();
		}

		public Point InvertTransformPoint(Point pt)
		{
			// Matrix.TransformPoints only takes arrays, so the point goes through a one-element
			// array.
			Point[] pts = { pt };
			Matrix inverted = this.Matrix.Clone();
			inverted.Invert();
			inverted.TransformPoints(pts);
			inverted.Dispose();
			return pts[0];
		}

		public Point TransformPoint(Point pt)
		{
			Point[] pts = { pt };
			matrix.TransformPoints(pts);
			return pts[0];
		}

		/// <summary>
		/// Corners in order (Left,Top), (Right,Top), (Right,Bottom), (Left,Bottom).
		/// </summary>
		public static PointF[] RectangleToVertexs(RectangleF rect)
		{
			return new PointF[]
			{
				rect.Location,
				new PointF(rect.Right, rect.Top),
				new PointF(rect.Right, rect.Bottom),
				new PointF(rect.Left, rect.Bottom)
			};
		}

		public static RectangleF GetVertexsMaxBounds(PointF[] pts)
		{
			// Starting from the extreme float values lets the first point set all four edges; an
			// empty array leaves them as they are, giving a negative width.
			float x = float.MaxValue;
			float y = float.MaxValue;
			float right = float.MinValue;
			float bottom = float.MinValue;

			foreach (PointF pt in pts)
			{
				if (pt.X < x)
					x = pt.X;

				if (pt.Y < y)
					y = pt.Y;

				if (pt.X > right)
					right = pt.X;

				if (pt.Y > bottom)
					bottom = pt.Y;
			}

			return RectangleF.FromLTRB(x, y, right, bottom);
		}

		public RectangleF TransformRectangle(RectangleF rect)
		{
			// Boxes all four transformed corners. For example, a 10×10 rectangle at the origin
			// rotated 90° maps to (0,0), (0,10), (-10,10), (-10,0), giving bounds X=-10, Y=0,
			// width and height 10.
			PointF[] vertexs = RectangleToVertexs(rect);
			this.TransformPoints(vertexs);
			return GetVertexsMaxBounds(vertexs);
		}

		public Rectangle TransformRectangle(Rectangle rect)
		{
			RectangleF result = TransformRectangle((RectangleF)rect);
			// Left and top are truncated toward zero, and right and bottom rounded after adding
			// 0.5, so X=1.7 and Right=5.2 give left 1 and right 6.
			return Rectangle.FromLTRB((int)Math.Truncate(result.X), (int)Math.Truncate(result.Y), (int)Math.Round(result.Right + 0.5), (int)Math.Round(result.Bottom + 0.5));
		}

		public RectangleF InvertTransformRectangle(RectangleF rect)
		{
			PointF[] vertexs = RectangleToVertexs(rect);
			Matrix inverted = this.Matrix.Clone();
			inverted.Invert();
			inverted.TransformPoints(vertexs);
			inverted.Dispose();
			return GetVertexsMaxBounds(vertexs);
		}

		public Rectangle InvertTransformRectangle(Rectangle rect)
		{
			RectangleF result = InvertTransformRectangle((RectangleF)rect);
			return Rectangle.FromLTRB((int)Math.Truncate(result.X), (int)Math.Truncate(result.Y), (int)Math.Round(result.Right + 0.5), (int)Math.Round(result.Bottom + 0.5));
		}

		public void Translate(float offsetX, float offsetY)
		{
			OnChanging(EventArgs.Empty);
			matrix.Translate(offsetX, offsetY);
			OnChanged(EventArgs.Empty);
		}

		public void Translate(float offsetX, float offsetY, MatrixOrder order)
		{
			OnChanging(EventArgs.Empty);
			matrix.Translate(offsetX, offsetY, order);
			OnChanged(EventArgs.Empty);
		}

		/// <summary>
		/// VectorTransformPoints applies the matrix without its translation part.
		/// </summary>
		public void VectorTransformPoints(Point[] pts)
		{
			matrix.VectorTransformPoints(pts);
		}

		protected virtual void OnChanging(EventArgs e)
		{
			if (this.beginUpdate)
				return;

			// Copying the delegate to a local means a handler removed between the null check and
			// the call cannot cause a null invoke.
			EventHandler handler = this.changing;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnChanged(EventArgs e)
		{
			if (this.beginUpdate)
				return;

			EventHandler handler = this.changed;
			if (handler != null)
				handler(this, e);
		}

		public float[] Elements
		{
			get { return matrix.Elements; }
		}

		public bool IsIdentity
		{
			get { return matrix.IsIdentity; }
		}

		public bool IsInvertible
		{
			get { return matrix.IsInvertible; }
		}

		public float OffsetX
		{
			get { return matrix.OffsetX; }
		}

		public float OffsetY
		{
			get { return matrix.OffsetY; }
		}

		/// <summary>
		/// Changing this matrix directly bypasses Changing and Changed, which only the wrapper
		/// methods raise.
		/// </summary>
		public Matrix Matrix
		{
			get { return matrix; }
		}

		public event EventHandler Changing
		{
			add { changing += value; }
			remove { changing -= value; }
		}

		public event EventHandler Changed
		{
			add { changed += value; }
			remove { changed -= value; }
		}
	}
}
