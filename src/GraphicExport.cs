using System;
using System.Windows.Forms;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Base class for the export of graphic images to bitmap or SVG.
	/// </summary>
	abstract class GraphicExport : AsyncTask
	{
		private string fileName_;
		private Form parent_;

		/// <summary>
		/// Initializes a new instance of the <see cref="GraphicExport"/> class.
		/// </summary>
		/// <param name="parent">The parent <see cref="Form"/>.</param>
		protected GraphicExport(Form parent)
		{
			parent_ = parent;
		}

		/// <summary>
		/// Asks for name of export file.
		/// </summary>
		/// <returns><c>true</c> if a file was selected, otherwise <c>false</c>.</returns>
		public bool AskForFileName()
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = "BMP|*.bmp|GIF|*.gif|PNG|*.png|JPEG|*.jpg|SVG|*.svg|TIF|*.tif";
			dialog.DefaultExt = ".png";
			// FilterIndex is 1-based, so 3 selects PNG to match DefaultExt. On cancel, FileName
			// keeps its previous value.
			dialog.FilterIndex = 3;
			if (dialog.ShowDialog(parent_) == DialogResult.OK)
			{
				fileName_ = dialog.FileName;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Creates the graphic context (bitmap or SVG).
		/// </summary>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="useRelativeCoordinates">if set to <c>true</c>, use relative coordinates.</param>
		/// <returns>The <see cref="IGraphics"/> object.</returns>
		protected IGraphics CreateGraphicContext(int width, int height, bool useRelativeCoordinates)
		{
			// The output kind follows the file extension alone. Every extension other than svg
			// takes the Bitmap path.
			if (GetExtension() == "svg")
			{
				return new SVGImage(fileName_, width, height, useRelativeCoordinates);
			}
			return new Bitmap(fileName_, width, height);
		}

		/// <summary>
		/// Closes the graphic context.
		/// </summary>
		/// <param name="graphics">The <see cref="IGraphics"/> object.</param>
		/// <returns><c>true</c> on success, otherwise <c>false</c>.</returns>
		protected bool CloseGraphicContext(IGraphics graphics)
		{
			// Must receive the object made by CreateGraphicContext under the same FileName. If the
			// extension changed in between, the cast throws InvalidCastException.
			if (GetExtension() == "svg")
			{
				return ((SVGImage)graphics).Close();
			}
			return ((Bitmap)graphics).Close();
		}

		/// <summary>
		/// Gets the default <see cref="Font"/>.
		/// </summary>
		/// <returns>The <see cref="Font"/> defined by the parent window. If no parent set, it uses a generic font.</returns>
		protected Font GetDefaultFont()
		{
			if (parent_ != null)
			{
				// This font is the form's own, so callers must not dispose it. The fallback below
				// creates a new font on every call.
				return parent_.Font;
			}
			else
			{
				return new Font(FontFamily.GenericSansSerif, 10);
			}
		}

		private string GetExtension()
		{
			// Takes the text after the last dot and lowercases it, so "a.SVG" gives "svg". With no
			// dot the whole name is used. FileName must be set first, or this throws.
			return fileName_.Substring(fileName_.LastIndexOf(".") + 1).ToLower();
		}

		/// <summary>
		/// Gets or sets the name of the image file.
		/// </summary>
		/// <value>The name of the image file.</value>
		public string FileName
		{
			get
			{
				return fileName_;
			}
			set
			{
				fileName_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the parent <see cref="Form"/>.
		/// </summary>
		/// <value>The parent.</value>
		public Form Parent
		{
			get
			{
				return parent_;
			}
			set
			{
				parent_ = value;
			}
		}
	}
}
