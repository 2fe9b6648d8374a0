/*
 * Implements IGraphics by passing each drawing call straight to a wrapped System.Drawing.Graphics.
 * Transforms set here stay on that Graphics object until ResetTransform is called. The protected
 * parameterless constructor leaves the Graphics null, for a subclass to assign through the
 * protected setter before any drawing call.
 */
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	//------------------------------------------------------------------------------------
	// This is an implementation fo the IGraphics interface, encapsulating Graphics-Functionalities
	// using the GDI.
	//
	//------------------------------------------------------------------------------------
	internal class GDIGraphics:IGraphics
	{
		private Graphics grfx_;

		protected GDIGraphics(){}

		public GDIGraphics(Graphics grfx)
		{
			grfx_ = grfx;
		}



		/// <summary>
		/// Always false for this wrapper.
		/// </summary>
		public bool UseRelativeCoordinates{ get{ return false; } }

		public Graphics Graphics
		{ 
			get{ return grfx_; } 
			protected set{ grfx_ = value; }
		}

		public void ResetTransform()
		{
			grfx_.ResetTransform();
		}
		
		public void TranslateTransform(float dx, float dy)
		{
			grfx_.TranslateTransform(dx, dy);
		}

		public void ScaleTransform(float scaleX, float scaleY)
		{
			grfx_.ScaleTransform(scaleX, scaleY);
		}

		public void DrawRectangle(RectangleF rect, Pen pen, Brush brush)
		{
			// Fills before drawing the outline so the border stays on top; either brush or pen may
			// be null to skip that part.
			if( brush != null )
			{
				grfx_.FillRectangle(brush, rect);
			}
			if( pen != null )
			{
				// Uses the float overload, taking position and size from rect.
				grfx_.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
			}
		}

		public void DrawString(string text, Font font, Brush brush, PointF pt, StringFormat format)
		{
			grfx_.DrawString(text, font, brush, pt, format);
		}

		public void DrawString(string text, Font font, Brush brush, RectangleF rect, StringFormat format)
		{
			grfx_.DrawString(text, font, brush, rect, format);
		}

		public void DrawLine(PointF pt1, PointF pt2, Pen pen)
		{
			grfx_.DrawLine(pen, pt1, pt2);
		}

		public void DrawPolygon(PointF[] points, Pen pen, Brush brush)
		{
			// The outline comes before the fill here, the reverse of DrawRectangle, so the fill
			// paints over the inner half of the outline.
			if(pen != null)
			{
				grfx_.DrawPolygon(pen, points);
			}

			if( brush != null )
			{
				grfx_.FillPolygon(brush, points);
			}
		}

		public void DrawCurve(PointF[] points, Pen pen)
		{
			grfx_.DrawCurve(pen, points);
		}

		public SizeF MeasureString(string text, Font font)
		{
			return grfx_.MeasureString(text, font);
		}

		public bool Antialising
		{
			// Reads true only for HighQuality, so a Graphics set to AntiAlias elsewhere reads
			// false; setting false selects None.
			get{ return grfx_.SmoothingMode == System.Drawing.Drawing2D.SmoothingMode.HighQuality; }	
			set{ grfx_.SmoothingMode = value? System.Drawing.Drawing2D.SmoothingMode.HighQuality: System.Drawing.Drawing2D.SmoothingMode.None; }
		}
	}
}
