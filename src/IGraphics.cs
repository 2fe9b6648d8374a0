/*
 * Drawing surface over System.Drawing types. Callers set a world transform with ResetTransform,
 * TranslateTransform and ScaleTransform. They then draw rectangles, strings, lines, polygons and
 * curves with the given pens and brushes. MeasureString sizes text before it is drawn.
 */
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	public interface IGraphics
	{
		bool UseRelativeCoordinates
		{
			get;
		}
		/// <summary>
		/// Resets the world transforming matrix to the identity matrix.
		/// </summary>
		void ResetTransform();

		void TranslateTransform(float dx, float dy);

		void ScaleTransform(float scaleX, float scaleY);

		void DrawRectangle(RectangleF rect, Pen pen, Brush brush);

		void DrawString(string text, Font font, Brush brush, RectangleF rect, StringFormat format);

		void DrawString(string text, Font font, Brush brush, PointF pt, StringFormat format);

		void DrawLine(PointF pt1, PointF pt2, Pen pen);

		void DrawPolygon(PointF[] points, Pen pen, Brush brush);

		void DrawCurve(PointF[] points, Pen pen);

		SizeF MeasureString(string text, Font font);

		bool Antialising
		{
			get;
			set;
		}
	}
}
