using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using DORLAVIO.Forms;

namespace DORLAVIO.Diagrams
{
	/// <summary>
	/// Summary of Diagram utilities for .Net Diagram component
	/// </summary>
	public static class DiagramUtils
	{
		/// <summary>
		/// Gets the Diagram Drag Type
		/// </summary>
		public static DiagramDragType GetDragType(DiagramDragHandlerType handler)
		{
			switch (handler)
			{
				case DiagramDragHandlerType.None : return DiagramDragType.None;
				case DiagramDragHandlerType.Body : return DiagramDragType.Move;
				case DiagramDragHandlerType.Rotation : return DiagramDragType.Rotate;

				case DiagramDragHandlerType.Top :
				case DiagramDragHandlerType.Left :
				case DiagramDragHandlerType.Right :
				case DiagramDragHandlerType.Bottom :
				case DiagramDragHandlerType.BottomLeft :
				case DiagramDragHandlerType.BottomRight :
				case DiagramDragHandlerType.TopLeft :
				case DiagramDragHandlerType.TopRight : return DiagramDragType.Resize;
			}

			// Reached for any handler value not listed above, which keeps Unknown separate from
			// None.
			return DiagramDragType.Unknown;
		}

		/// <summary>
		/// Gets the center point in the Rectangle
		/// </summary>
		public static PointF CenterPoint(RectangleF rect)
		{
			return new PointF(rect.X + (rect.Width / 2f), rect.Y + (rect.Height / 2f));
		}

		/// <summary>
		/// Gets the center point in the Rectangle
		/// </summary>
		public static PointF CenterPoint(Rectangle rect)
		{
			return new PointF(rect.X + (rect.Width / 2f), rect.Y + (rect.Height / 2f));
		}
#region For rotate points or coordinates

		/// <summary>
		/// Rotates the Coordinate Point with a angle at the center
		/// </summary>
		public static void RotateCoordPoint(float angle, PointF centerPt, ref Point pt)
		{
			// The Matrix is disposed only at the end, so an exception in between skips the
			// disposal.
			Matrix matrix = new Matrix();

			// The angle added rotated point
			matrix.RotateAt(angle, centerPt);

			// Takes the point from the coordinate
			Point[] pts = new Point[] {pt};

			// Transforms the point to the matrix
			matrix.TransformPoints(pts);

			// Gets the value of new point
			pt = pts[0];

			// Release the memory
			matrix.Dispose();
		}

		/// <summary>
		/// Rotates the Coordinate Point with a angle at the center
		/// </summary>
		public static void RotateCoordPoint(float angle, PointF centerPt, ref PointF pt)
		{
			Matrix matrix = new Matrix();

			// The angle added rotated point
			matrix.RotateAt(angle, centerPt);

			// Takes the point from the coordinate
			PointF[] pts = new PointF[] {pt};

			// Transforms the point to the matrix
			matrix.TransformPoints(pts);

			// Gets the value of new point
			pt = pts[0];

			// Release the memory
			matrix.Dispose();
		}

		/// <summary>
		/// Rotates the Coordinate Point with a angle at the center
		/// </summary>
		public static void RotateCoordPoint(float angle, PointF centerPt, ref float X, ref float Y)
		{
			Matrix matrix = new Matrix();

			// The angle added rotated point
			matrix.RotateAt(angle, centerPt);

			// Takes the point from the coordinate
			PointF[] pts = new PointF[] {new PointF(X, Y)};

			// Transforms the point to the matrix
			matrix.TransformPoints(pts);

			// Gets the value of new point
			X = pts[0].X; Y = pts[0].Y;

			// Release the memory
			matrix.Dispose();
		}

		/// <summary>
		/// Rotates the Coordinate Points with a angle at the center
		/// </summary>
		public static void RotateCoordPoints(float angle, PointF centerPt, PointF[] pts)
		{
			// The array is transformed in place, so the caller's points are overwritten.
			Matrix matrix = new Matrix();

			// The angle added rotated point
			matrix.RotateAt(angle, centerPt);

			// Transforms the point to the matrix
			matrix.TransformPoints(pts);

			// Release the memory
			matrix.Dispose();
		}
#endregion

#region For rotate rectangle
		/// <summary>
		/// Rectangle structure to Four points coordinate
		/// </summary>
		public static PointF[] RectToVertexs(RectangleF rect)
		{
			// Corners run clockwise from top-left, which lets the result serve directly as polygon
			// vertices.
			PointF[] pts = new PointF[4];

			pts[0] = rect.Location;
			pts[1].X = rect.Right;
			pts[1].Y = rect.Y;

			pts[2].X = rect.Right;
			pts[2].Y = rect.Bottom;

			pts[3].X = rect.X;
			pts[3].Y = rect.Bottom;

			return pts;
		}

		/// <summary>
		/// Rotates the Rectangle Points with a angle on center 
		/// </summary>
		public static void RotateRectangle(float angle, ref RectangleF rect)
		{
			// A zero angle leaves rect untouched, so an unrotated rectangle keeps its exact float
			// bounds.
			if (angle != 0)
			{
				// Converts the rectangle to a vertex points
				PointF[] pts = RectToVertexs(rect);

				Matrix matrix = new Matrix();

				// The center point in the rectangle
				PointF centerPt = new PointF(rect.X + (rect.Width / 2f), rect.Y + (rect.Height / 2f));

				// The angle added rotated point
				matrix.RotateAt(angle, centerPt);

				// Transforms the point to the matrix
				matrix.TransformPoints(pts);

				// Gets the rectangle of new areas
				rect = RectangleF.FromLTRB(MinXValue(pts), MinYValue(pts), MaxXValue(pts), MaxYValue(pts));

				// Release the memory
				matrix.Dispose();
			}
		}

		/// <summary>
		/// Rotates the Rectangle Points with a angle at the center
		/// </summary>
		public static void RotateRectangleAt(float angle, PointF centerPt, ref RectangleF rect)
		{
			// Unlike RotateRectangle, the pivot is the caller's point, so the box can move as well
			// as grow.
			if (angle != 0)
			{
				// Converts the rectangle to a vertex points
				PointF[] pts = RectToVertexs(rect);

				Matrix matrix = new Matrix();

				// The angle added rotated point
				matrix.RotateAt(angle, centerPt);

				// Transforms the point to the matrix
				matrix.TransformPoints(pts);

				// Gets the rectangle of new areas
				rect = RectangleF.FromLTRB(MinXValue(pts), MinYValue(pts), MaxXValue(pts), MaxYValue(pts));

				// Release the memory
				matrix.Dispose();
			}
		}
#endregion
		/// <summary>
		/// Converts the DiagramDragHandlerType to a angle
		/// </summary>
		public static float DiagramDragHandlerToAngle(DiagramDragHandlerType handler)
		{
			float angle = 0;

			switch (handler)
			{
				// Angles run clockwise from Top in screen coordinates, where y grows downward, so
				// Left is 270 rather than 90.
				case DiagramDragHandlerType.Left : angle = 270; break;

				case DiagramDragHandlerType.Top : angle = 0; break;

				case DiagramDragHandlerType.Right : angle = 90; break;

				case DiagramDragHandlerType.Bottom : angle = 180; break;

				case DiagramDragHandlerType.TopLeft : angle = 315; break;

				case DiagramDragHandlerType.TopRight : angle = 45; break;

				case DiagramDragHandlerType.BottomRight : angle = 135; break;

				case DiagramDragHandlerType.BottomLeft : angle = 225; break;
			}

			return angle;
		}

		/// <summary>
		/// Converts the angle to a DiagramDragHandlerType
		/// </summary>
		public static DiagramDragHandlerType DiagramDragHandlerFromAngle(float angle)
		{
			// Angle is 360 degrees, Divides 8 directions
			int dir = (int)Math.Round((angle % 360) / 45);

			// Handles the dir is less than zero
			if (dir < 0) dir = 8 + dir;

			// The border direction mapping table
			switch (dir)
			{
				// The order runs clockwise from Top in 45-degree steps and must stay the inverse
				// of DiagramDragHandlerToAngle.
				case 0 : return DiagramDragHandlerType.Top;
				case 1 : return DiagramDragHandlerType.TopRight;
				case 2 : return DiagramDragHandlerType.Right;
				case 3 : return DiagramDragHandlerType.BottomRight;
				case 4 : return DiagramDragHandlerType.Bottom;
				case 5 : return DiagramDragHandlerType.BottomLeft;
				case 6 : return DiagramDragHandlerType.Left;
				case 7 : return DiagramDragHandlerType.TopLeft;
			}

			// Only reached for a NaN or infinite angle, since every finite angle reduces to a
			// direction from 0 to 8 and 8 is not listed, so 337.5 and above also fall back to Top.
			return DiagramDragHandlerType.Top;
		}
		
		/// <summary>
		/// Rotates the DiagramDragHandlerType with a angle
		/// </summary>
		public static DiagramDragHandlerType RotationDiagramDragHandler(float angle, DiagramDragHandlerType handler)
		{
			// Handle rotation works by adding angles, so the result snaps to the nearest of eight
			// 45-degree directions, for example Top (0) plus 100 rounds 100/45 = 2.22 to 2, giving
			// Right.
			return DiagramDragHandlerFromAngle(DiagramDragHandlerToAngle(handler) + angle);
		}

		/// <summary>
		/// Calculates minimum X value
		/// </summary>
		public static float MinXValue(PointF[] pts)
		{
			// Starts at float.MaxValue, so an empty array returns float.MaxValue rather than
			// failing, and the other three bounds helpers return their own start values the same
			// way.
			float minValue = float.MaxValue;

			foreach(var pt in pts)
				if (pt.X < minValue) minValue = pt.X;

			return minValue;
		}

		/// <summary>
		/// Calculates maximum X value
		/// </summary>
		public static float MaxXValue(PointF[] pts)
		{
			float maxValue = float.MinValue;

			foreach(var pt in pts)
				if (pt.X > maxValue) maxValue = pt.X;

			return maxValue;
		}

		/// <summary>
		/// Calculates minimum Y value
		/// </summary>
		public static float MinYValue(PointF[] pts)
		{
			float minValue = float.MaxValue;

			foreach(var pt in pts)
				if (pt.Y < minValue) minValue = pt.Y;

			return minValue;
		}

		/// <summary>
		/// Calculates maximum Y value
		/// </summary>
		public static float MaxYValue(PointF[] pts)
		{
			float maxValue = float.MinValue;

			foreach(var pt in pts)
				if (pt.Y > maxValue) maxValue = pt.Y;

			return maxValue;
		}

		/// <summary>
		/// Converts the angle degrees to a radian
		/// </summary>
		public static double DegToRad(double Degrees)
		{
			// One degree is = PI / 180 radians
			return Degrees * 0.017453292519943295;
		}

		/// <summary>
		/// Converts the angle radian to a degrees
		/// </summary>
		public static double RadToDeg(double Radians)
		{
			// One radian is = 180 / PI degrees
			return Radians * 57.29577951308232;
		}
#region For GraphicsUnit

		/// <summary>
		/// Converts the Diagram GraphicsUnit to Pixel
		/// </summary>
		public static float DiagramUnitToPixel(GraphicsUnit unit, float value)
		{
			switch (unit)
			{
				case GraphicsUnit.Display :
				case GraphicsUnit.Pixel : return value;
				// A point is 1/72 inch, so 12 points at 96 pixels per inch gives 16 pixels.
				case GraphicsUnit.Point : return ((value / 72F) * SkinUtils.PixelsPerInch);
				case GraphicsUnit.Inch : return (value * SkinUtils.PixelsPerInch);
				// Document units are 1/300 inch, so 300 units equal one inch in pixels.
				case GraphicsUnit.Document : return ((value / 300F) * SkinUtils.PixelsPerInch);
				// 25.4 millimetres per inch, so 25.4 mm at 96 pixels per inch gives 96 pixels.
				case GraphicsUnit.Millimeter : return ((value / 25.4F) * SkinUtils.PixelsPerInch);
			}
			// World and any other unit pass through unscaled, treated like pixels.
			return value;
		}

		/// <summary>
		/// Converts the Diagram GraphicsUnit from Pixel
		/// </summary>
		public static float DiagramUnitFromPixel(GraphicsUnit unit, float value)
		{
			switch (unit)
			{
				case GraphicsUnit.Display :
				case GraphicsUnit.Pixel : return value;
				// Each case is the exact inverse of the matching case in DiagramUnitToPixel, so a
				// round trip through both returns the original value apart from float rounding.
				case GraphicsUnit.Point : return ((value * 72F) / SkinUtils.PixelsPerInch);
				case GraphicsUnit.Inch : return (value / SkinUtils.PixelsPerInch);
				case GraphicsUnit.Document : return ((value * 300F) / SkinUtils.PixelsPerInch);
				case GraphicsUnit.Millimeter : return ((value * 25.4F) / SkinUtils.PixelsPerInch);
			}
			return value;
		}

		/// <summary>
		/// Convert the Diagram between GraphicsUnit
		/// </summary>
		public static float DiagramUnitConvert(GraphicsUnit fromUnit, GraphicsUnit toUnit, float value)
		{
			// Going through pixels means a single conversion routine per unit, for example 72
			// points to inches gives 96 pixels, then 1 inch.
			return DiagramUnitFromPixel(toUnit, DiagramUnitToPixel(fromUnit, value));
		}

		/// <summary>
		/// Convert the Diagram between GraphicsUnit
		/// </summary>
		public static SizeF DiagramUnitConvert(GraphicsUnit fromUnit, GraphicsUnit toUnit, SizeF value)
		{
			return new SizeF(
					DiagramUnitFromPixel(toUnit, DiagramUnitToPixel(fromUnit, value.Width))
					, DiagramUnitFromPixel(toUnit, DiagramUnitToPixel(fromUnit, value.Height))
				);
		}
#endregion

		/// <summary>
		/// Rotate the Graphics at
		/// </summary>
		public static void RotateTransformAt(Graphics graphics, float angle, PointF centerPt, MatrixOrder order)
		{
			// With Prepend, calls take effect in reverse, so the order is written as translate
			// back, rotate, translate to origin, and drawing coordinates are rotated about
			// centerPt before the existing transform applies.
			if (order == MatrixOrder.Prepend)
			{
				graphics.TranslateTransform(centerPt.X, centerPt.Y, order);
				graphics.RotateTransform(angle, order);
				graphics.TranslateTransform(-centerPt.X, -centerPt.Y, order);
			}
			else
			{
				// With Append, each step applies after the existing transform, so the point is
				// moved to the origin first, rotated, then moved back.
				graphics.TranslateTransform(-centerPt.X, -centerPt.Y, order);
				graphics.RotateTransform(angle, order);
				graphics.TranslateTransform(centerPt.X, centerPt.Y, order);
			}
		}

		/// <summary>
		/// Rotate the Graphics at
		/// </summary>
		public static void RotateTransformAt(Graphics graphics, float angle, PointF centerPt)
		{
			// Prepend rotates in the current drawing coordinates, so centerPt is given in the same
			// space as the shapes drawn afterwards.
			RotateTransformAt(graphics, angle, centerPt, MatrixOrder.Prepend);
		}
	}
}
