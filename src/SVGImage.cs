using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Simple class to produce individual SVG images.
	/// </summary>
	class SVGImage : IGraphics
	{
		private const int COORDINATE_DIGITS_AFTER_DOT = 4;
		private XmlWriter writer_;
		private int filter_;
		private int transformations_;
		private int width_;
		private int height_;
		private System.Drawing.Bitmap bitmap_;
		/// <summary>
		/// A fresh NumberFormatInfo writes numbers with a dot as decimal separator regardless of
		/// culture, as SVG attribute values need.
		/// </summary>
		private NumberFormatInfo numberFormat_ = new NumberFormatInfo();
		public static readonly string SVGNS = "http://www.w3.org/2000/svg";
		private bool useRelativeCoordinates_ = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="SVGImage"/> class.
		/// </summary>
		/// <param name="fileName">Name of the output file.</param>
		/// <param name="useRelativeCoordinates"><c>true</c> to use relative coordinates, otherwise <c>false</c>.</param>
		public SVGImage(string fileName, bool useRelativeCoordinates)
		{
			useRelativeCoordinates_ = useRelativeCoordinates;
			// -1 marks an unknown size. ScaleX and ScaleY then write raw values even in relative
			// mode, no bitmap exists, and MeasureString returns an empty size. This constructor
			// also writes no XML declaration and no width or height attributes.
			width_ = -1;
			height_ = -1;
			numberFormat_.NumberDecimalDigits = COORDINATE_DIGITS_AFTER_DOT;
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "  ";
			settings.NewLineHandling = NewLineHandling.Entitize;
			writer_ = XmlWriter.Create(fileName, settings);
			writer_.WriteStartElement("svg", SVGNS);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SVGImage"/> class.
		/// </summary>
		/// <param name="fileName">Name of the output file.</param>
		/// <param name="width">Width of the image.</param>
		/// <param name="height">Height of the image.</param>
		/// <param name="useRelativeCoordinates"><c>true</c> to use relative coordinates, otherwise <c>false</c>.</param>
		public SVGImage(string fileName, int width, int height, bool useRelativeCoordinates)
		{
			useRelativeCoordinates_ = useRelativeCoordinates;
			width_ = width;
			height_ = height;
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "  ";
			settings.NewLineHandling = NewLineHandling.Entitize;
			writer_ = XmlWriter.Create(fileName, settings);
			// Unlike the other constructor, this writes the XML declaration and the size
			// attributes. The bitmap exists only for measuring text; width and height must be
			// positive or its constructor throws.
			writer_.WriteStartDocument();
			writer_.WriteStartElement("svg", SVGNS);
			writer_.WriteAttributeString("width", width_.ToString(numberFormat_));
			writer_.WriteAttributeString("height", height_.ToString(numberFormat_));
			bitmap_ = new System.Drawing.Bitmap(width_, height_);
		}

		/// <summary>
		/// Gets a value indicating whether <b>UseRelativeCoordinates</b> of the image.
		/// </summary>
		/// <value><c>true</c> if [use relative coordinates]; otherwise, <c>false</c>.</value>
		public bool UseRelativeCoordinates
		{
			get { return useRelativeCoordinates_; }
		}

		/// <summary>
		/// Resets the transform.
		/// </summary>
		public void ResetTransform()
		{
			// Each transform call leaves a g element open so that later shapes nest inside it;
			// this ends them all. Call it only while no shape element is open.
			while (transformations_ != 0)
			{
				--transformations_;
				writer_.WriteEndElement();
			}
		}

		/// <summary>
		/// Does transform translation.
		/// </summary>
		/// <param name="dx">The x coordinate.</param>
		/// <param name="dy">The y coordinate.</param>
		public void TranslateTransform(float dx, float dy)
		{
			// The group stays open until ResetTransform or Close. Nested groups compose in call
			// order, so a translate followed by a scale scales inside the translated frame.
			writer_.WriteStartElement("g");
			writer_.WriteAttributeString("transform", "translate(" + dx.ToString(numberFormat_) + "," + dy.ToString(numberFormat_) + ")");
			++transformations_;
		}

		/// <summary>
		/// Scales the transform.
		/// </summary>
		/// <param name="scaleX">Scale X.</param>
		/// <param name="scaleY">Scale Y.</param>
		public void ScaleTransform(float scaleX, float scaleY)
		{
			writer_.WriteStartElement("g");
			writer_.WriteAttributeString("transform", "scale(" + scaleX.ToString(numberFormat_) + "," + scaleY.ToString(numberFormat_) + ")");
			++transformations_;
		}

		/// <summary>
		/// Draws the rectangle.
		/// </summary>
		/// <param name="rect">The rectangle to draw.</param>
		/// <param name="pen">The pen can be <c>null</c>.</param>
		/// <param name="brush">The brush can be <c>null</c>.</param>
		public void DrawRectangle(RectangleF rect, Pen pen, Brush brush)
		{
			// Gradient definitions must be written before the shape's start tag so they become
			// preceding siblings, not children. Each call emits a new definition, even for a brush
			// already used.
			string penId = WriteUserDefinedPen(pen);
			string brushId = WriteUserDefinedBrush(brush);
			writer_.WriteStartElement("rect");
			writer_.WriteAttributeString("x", ScaleX(rect.X));
			writer_.WriteAttributeString("y", ScaleY(rect.Y));
			writer_.WriteAttributeString("width", ScaleX(rect.Width));
			writer_.WriteAttributeString("height", ScaleY(rect.Height));
			if (pen != null)
			{
				WritePenUsage(pen, penId);
			}
			else
			{
				// Without a pen or brush, the matching opacity is set to 0. This matters most for
				// fill, which SVG otherwise paints black.
				writer_.WriteAttributeString("stroke-opacity", "0");
			}
			if (brush != null)
			{
				WriteBrushUsage(brush, brushId, false);
			}
			else
			{
				writer_.WriteAttributeString("fill-opacity", "0");
			}
			writer_.WriteEndElement();
		}

		/// <summary>
		/// Draws the string.
		/// </summary>
		/// <param name="text">The text to draw.</param>
		/// <param name="font">The font to use.</param>
		/// <param name="brush">The brush.</param>
		/// <param name="rect">The rectangle to use as RectangleF (use strign alignment, if any).</param>
		/// <param name="format">The format (alignment) to use for the rectangle.</param>
		public void DrawString(string text, Font font, Brush brush, RectangleF rect, StringFormat format)
		{
			string brushId = WriteUserDefinedBrush(brush);
			writer_.WriteStartElement("text");

			// Maps the vertical alignment to a baseline: for Y 10 and Height 20, Center writes y
			// 20 and Far writes y 30. A null format throws here.
			switch (format.LineAlignment)
			{
				case StringAlignment.Center:
					writer_.WriteAttributeString("y", ScaleY(rect.Y + 0.5F * rect.Height));
					writer_.WriteAttributeString("dominant-baseline", "mathematical");
					break;
				case StringAlignment.Far:
					writer_.WriteAttributeString("y", ScaleY(rect.Bottom));
					writer_.WriteAttributeString("dominant-baseline", "ideographic");
					break;
				default:
					writer_.WriteAttributeString("y", ScaleY(rect.Y));
					writer_.WriteAttributeString("dominant-baseline", "hanging"); // will cause the text to hang below the y position, like in GDI+
					break;
			}

			// Horizontal alignment becomes text-anchor at the left edge, the middle or the right
			// edge.
			switch (format.Alignment)
			{
				case StringAlignment.Center:
					writer_.WriteAttributeString("x", ScaleX(rect.X + 0.5F * rect.Width));
					writer_.WriteAttributeString("text-anchor", "middle");
					break;
				case StringAlignment.Far:
					writer_.WriteAttributeString("x", ScaleX(rect.Right));
					writer_.WriteAttributeString("text-anchor", "end");
					break;
				default:
					writer_.WriteAttributeString("x", ScaleX(rect.X));
					writer_.WriteAttributeString("text-anchor", "start");
					break;
			}
			// In relative mode no font-size is written, because ScaleY would give a percentage
			// there; the viewer's default size then applies.
			WriteFontSettings(font);
			WriteBrushUsage(brush, brushId, false);
			writer_.WriteValue(text);
			writer_.WriteEndElement();
		}

		/// <summary>
		/// Draws the string.
		/// </summary>
		/// <param name="text">The text to draw.</param>
		/// <param name="font">The font to use.</param>
		/// <param name="brush">The brush.</param>
		/// <param name="pt">The point.</param>
		/// <param name="format">The format (alignment) to use.</param>
		public void DrawString(string text, Font font, Brush brush, PointF pt, StringFormat format)
		{
			string brushId = WriteUserDefinedBrush(brush);
			// The format argument is not read in this overload.
			writer_.WriteStartElement("text");
			writer_.WriteAttributeString("x", ScaleX(pt.X));
			writer_.WriteAttributeString("y", ScaleY(pt.Y + 10));
			writer_.WriteAttributeString("dominant-baseline", "mathematical");
			WriteFontSettings(font);
			WriteBrushUsage(brush, brushId, false);
			writer_.WriteValue(text);
			writer_.WriteEndElement();
		}
		private void WriteFontSettings(Font font)
		{
			// GetName(0) gives the language-neutral family name.
			writer_.WriteAttributeString("font-family", font.FontFamily.GetName(0));
			if (!useRelativeCoordinates_)
			{
				writer_.WriteAttributeString("font-size", ScaleY(font.Size));
			}
			writer_.WriteAttributeString("font-weight", (((font.Style & FontStyle.Bold) != 0) ? "bold" : "normal"));
			writer_.WriteAttributeString("font-style", (((font.Style & FontStyle.Italic) != 0) ? "italic" : "normal"));
		}

		/// <summary>
		/// Draws the polygon.
		/// </summary>
		/// <param name="points">The points (will be closed automatically).</param>
		/// <param name="pen">The pen (can be <c>null</c>).</param>
		/// <param name="brush">The brush (can be <c>null</c>).</param>
		public void DrawPolygon(PointF[] points, Pen pen, Brush brush)
		{
			string penId = WriteUserDefinedPen(pen);
			string brushId = WriteUserDefinedBrush(brush);
			writer_.WriteStartElement("polygon");
			StringBuilder sb = new StringBuilder();
			foreach (PointF pt in points)
			{
				sb.Append(ScaleX(pt.X));
				sb.Append(",");
				sb.Append(ScaleY(pt.Y));
				sb.Append(" ");
			}
			// Drops the trailing space, so (0,0) and (10,5) in absolute mode give "0,0 10,5". An
			// empty array makes this throw, so at least one point is required.
			sb.Remove(sb.Length - 1, 1);
			writer_.WriteAttributeString("points", sb.ToString());
			if (pen != null)
			{
				WritePenUsage(pen, penId);
			}
			else
			{
				writer_.WriteAttributeString("stroke-opacity", "0");
			}
			if (brush != null)
			{
				WriteBrushUsage(brush, brushId, false);
			}
			else
			{
				writer_.WriteAttributeString("fill-opacity", "0");
			}
			writer_.WriteEndElement();
		}

		/// <summary>
		/// Draws the line.
		/// </summary>
		/// <param name="pt1">The first point.</param>
		/// <param name="pt2">The second point.</param>
		/// <param name="pen">The pen.</param>
		public void DrawLine(PointF pt1, PointF pt2, Pen pen)
		{
			// pen must not be null here: WritePenUsage reads pen.Color.
			string penId = WriteUserDefinedPen(pen);
			writer_.WriteStartElement("line");
			writer_.WriteAttributeString("x1", ScaleX(pt1.X));
			writer_.WriteAttributeString("y1", ScaleY(pt1.Y));
			writer_.WriteAttributeString("x2", ScaleX(pt2.X));
			writer_.WriteAttributeString("y2", ScaleY(pt2.Y));
			WritePenUsage(pen, penId);
			writer_.WriteEndElement();
		}

		/// <summary>
		/// Draws the curve.
		/// </summary>
		/// <param name="points">The points.</param>
		/// <param name="pen">The pen.</param>
		public void DrawCurve(PointF[] points, Pen pen)
		{
			string penId = WriteUserDefinedPen(pen);
			writer_.WriteStartElement("path");
			StringBuilder sb = new StringBuilder();
			// Path data takes no percentages, so points are written in raw units without ScaleX or
			// ScaleY. A leading lowercase m counts as absolute. Each segment is a relative lineto
			// of the difference, so (0,0), (3,4), (5,4) give "m0,0 l3,4 l2,0". An empty array
			// throws.
			sb.Append("m");
			sb.Append(points[0].X.ToString(numberFormat_));
			sb.Append(",");
			sb.Append(points[0].Y.ToString(numberFormat_));
			for (int i = 1; i < points.Length; i += 1)
			{
				sb.Append(" l");
				sb.Append((points[i].X - points[i - 1].X).ToString(numberFormat_));
				sb.Append(",");
				sb.Append((points[i].Y - points[i - 1].Y).ToString(numberFormat_));
			}
			writer_.WriteAttributeString("d", sb.ToString());
			// Keeps the open polyline from being filled black by default.
			writer_.WriteAttributeString("fill", "none");
			WritePenUsage(pen, penId);
			writer_.WriteEndElement();
		}

		/// <summary>
		/// Closes the SVG image.
		/// </summary>
		/// <returns><c>true</c> on success, otherwise <c>false</c>.</returns>
		public bool Close()
		{
			try
			{
				// Open groups are closed first so that the next end element closes the root svg.
				// After success writer_ is null, and any further drawing throws.
				ResetTransform();
				if (bitmap_ != null)
				{
					bitmap_.Dispose();
				}
				writer_.WriteEndElement(); // svg
				writer_.Close();
				writer_ = null;
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Measures the string.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="font">The font.</param>
		/// <returns>The <see cref="SizeF"/> of the text.</returns>
		public SizeF MeasureString(string text, Font font)
		{
			if (bitmap_ == null)
			{
				// Only the size-less constructor leaves the bitmap unset, so no measuring is
				// possible there.
				return Size.Empty;
			}
			else
			{
				SizeF realSize = Graphics.FromImage(bitmap_).MeasureString(text, font);
				return new SizeF(realSize.Width / 3.0f, realSize.Height);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether antialiased text rendering is used.
		/// </summary>
		/// <value><c>true</c> if antialised text rendering is used; otherwise, <c>false</c>.</value>
		public bool Antialising
		{
			// The setter is ignored, and the getter always reports false.
			get { return false; }
			set { }
		}

		private void WritePenUsage(Pen pen, string penId)
		{
			if (penId != null)
			{
				writer_.WriteAttributeString("stroke", "url(#" + penId + ")");
			}
			else
			{
				Color c;
				try
				{
					c = pen.Color; // can throw exception if "brush type not solid"
				}
				catch (ArgumentException)
				{
					// A non-solid pen whose brush is not a linear gradient gets no stroke
					// attribute at all.
					return;
				}
				WriteColor(c, true);
			}
		}

		private void WriteBrushUsage(Brush brush, string brushId, bool isStroke)
		{
			if (brushId != null)
			{
				string type = isStroke ? "stroke" : "fill";
				writer_.WriteAttributeString(type, "url(#" + brushId + ")");
			}
			else if (brush != null && brush is SolidBrush)
			{
				Color c = ((SolidBrush)brush).Color;
				WriteColor(c, isStroke);
			}
		}

		private string WriteUserDefinedPen(Pen pen)
		{
			// Only linear-gradient pens get a definition, built from their brush. Other pens use
			// their solid color.
			if (pen != null && pen.PenType == PenType.LinearGradient)
			{
				return WriteUserDefinedBrush(pen.Brush);
			}
			return null;
		}

		private string WriteUserDefinedBrush(Brush brush)
		{
			if (brush != null && brush is LinearGradientBrush)
			{
				LinearGradientBrush linearBrush = (LinearGradientBrush)brush;
				// Ids run brush0, brush1 and so on, so each definition in the file is unique.
				string brushName = "brush" + filter_;
				++filter_;
				writer_.WriteStartElement("linearGradient");
				writer_.WriteAttributeString("id", brushName);
				if (linearBrush.Transform != null)
				{
					writer_.WriteAttributeString("gradientTransform", ToTransformationMatrixString(linearBrush.Transform));
				}

				// With more than one blend factor, each factor yields one stop that blends the
				// first and last LinearColors; factor 0.5 between black and white gives
				// (127,127,127). Otherwise only the two end colors are written, at 0% and 100%.
				if (linearBrush.Blend != null && linearBrush.Blend.Factors.Length > 1)
				{
					Color c1 = linearBrush.LinearColors[0];
					Color c2 = linearBrush.LinearColors[(linearBrush.LinearColors.Length - 1)];
					for (int index = 0; index < linearBrush.Blend.Factors.Length; ++index)
					{
						Color c = ColorUtils.ToBlendedColor(c1, c2, linearBrush.Blend.Factors[index]);
						// Positions 0..1 become percents rounded to six decimals and capped at
						// 100, so 0.25 gives "25%".
						float pos = (float)Math.Min(100.0, Math.Round((double)(linearBrush.Blend.Positions[index] * 100f), 6));
						writer_.WriteStartElement("stop");
						writer_.WriteAttributeString("offset", pos.ToString(numberFormat_) + "%");
                        // The color string carries RGB only; alpha goes into stop-opacity.
                        writer_.WriteAttributeString("stop-color", ColorUtils.ToColorString(c));
                        writer_.WriteAttributeString("stop-opacity", ColorUtils.ToOpacityString(c));
						writer_.WriteEndElement();
					}
				}
				else
				{
					Color c = linearBrush.LinearColors[0];
					writer_.WriteStartElement("stop");
					writer_.WriteAttributeString("offset", "0%");
					writer_.WriteAttributeString("stop-color", ColorUtils.ToColorString(c));
					writer_.WriteAttributeString("stop-opacity", ColorUtils.ToOpacityString(c));
					writer_.WriteEndElement();

					c = linearBrush.LinearColors[linearBrush.LinearColors.Length - 1];
					writer_.WriteStartElement("stop");
					writer_.WriteAttributeString("offset", "100%");
					writer_.WriteAttributeString("stop-color", ColorUtils.ToColorString(c));
					writer_.WriteAttributeString("stop-opacity", ColorUtils.ToOpacityString(c));
					writer_.WriteEndElement();
				}
				writer_.WriteEndElement();
				return brushName;
				}
				return null;
		}

		private void WriteColor(Color color, bool isStroke)
		{
			string col = ColorUtils.ToColorString(color);
			string paramName = null;
			if (isStroke)
			{
				paramName = "stroke";
				writer_.WriteAttributeString(paramName, col);
				writer_.WriteAttributeString("stroke-opacity", ColorUtils.ToOpacityString(color));
			}
			else
			{
				paramName = "fill";
				writer_.WriteAttributeString(paramName, col);
				writer_.WriteAttributeString("fill-opacity", ColorUtils.ToOpacityString(color));
			}
		}

		private string ToTransformationMatrixString(Matrix matrix)
		{
			// SVG matrix(a,b,c,d,e,f) takes the first four values in Matrix.Elements order.
			return "matrix(" + matrix.Elements[0].ToString(numberFormat_) + "," + matrix.Elements[1].ToString(numberFormat_) + "," + matrix.Elements[2].ToString(numberFormat_) + "," + matrix.Elements[3].ToString(numberFormat_) + "," + (matrix.Elements[4] - matrix.OffsetX).ToString(numberFormat_) + "," + (matrix.Elements[5] - matrix.OffsetY).ToString(numberFormat_) + ")";
		}	

		/// <summary>
		/// Relative mode gives a percent of the image width, so x 50 with width 200 gives "25%".
		/// Widths scale the same way, so shape sizes become percents too.
		/// </summary>
		private string ScaleX(float x)
		{
			if (useRelativeCoordinates_)
			{
				if (width_ == -1)
				{
					return x.ToString(numberFormat_);
				}
				return (x / width_ * 100f).ToString(numberFormat_) + "%";
			}
			else
			{
				 return x.ToString(numberFormat_);
			}

		}

		/// <summary>
		/// Same rule as ScaleX, measured against the height.
		/// </summary>
		private string ScaleY(float y)
		{
			if (useRelativeCoordinates_)
			{
				if (height_ == -1)
				{
					return y.ToString(numberFormat_);
				}
				else
				{
					return (y / height_ * 100f).ToString(numberFormat_) + "%";
				}
			}
			else
			{
				return y.ToString(numberFormat_);
			}
		}

	}
}
