using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Exports a sequence of stages as an image (BMP, GIF, PNG, JPEG, TIF or SVG): the stages are
	/// drawn side by side in their order, each as a square of the given width.
	/// </summary>
	class StageExport : GraphicExport
	{
		/// <summary>
		/// Pixels of margin around and between the stages.
		/// </summary>
		private const int mainGap_ = 10;

		private StageStyle style_;
		private UserConfiguration userConfiguration_;
		private List<Stage> stages_;
		private StageRenderer renderer_;
		private int stageWidth_;

		/// <summary>
		/// Initializes a new instance of the <see cref="StageExport"/> class.
		/// </summary>
		/// <param name="parent">The parent <see cref="Form"/>.</param>
		/// <param name="style">The style to draw the stages with.</param>
		/// <param name="userConfiguration">The user configuration.</param>
		/// <param name="stages">The stages to export, in their order.</param>
		/// <param name="renderer">The renderer drawing a stage.</param>
		/// <param name="stageWidth">The width (and height) of a stage in the image, in pixels.</param>
		public StageExport(Form parent, StageStyle style, UserConfiguration userConfiguration, List<Stage> stages, StageRenderer renderer, int stageWidth)
			: base(parent)
		{
			style_ = style;
			userConfiguration_ = userConfiguration;
			stages_ = stages;
			renderer_ = renderer;
			stageWidth_ = stageWidth;
		}

		/// <summary>
		/// Asks for the name of the image file and exports the stages, showing the progress
		/// and any error in a <see cref="RunExportDlg"/>.
		/// </summary>
		public void Export()
		{
			if (!AskForFileName())
			{
				return;
			}

			RunExportDlg dlg = new RunExportDlg(this);
			dlg.ShowDialog(Parent);
		}

		/// <summary>
		/// Draws the stages into the image file.
		/// </summary>
		public override void Do()
		{
			if (FileName == null)
			{
				return;
			}

			try
			{
				Font font = GetDefaultFont();
				// n stages of width w make an image of n*(w+10)+10 by w+20 pixels. Three stages of
				// 100 give 340 by 120; no stages leave an image 10 pixels wide.
				int width = stages_.Count * (stageWidth_ + mainGap_) + mainGap_;
				int height = stageWidth_ + 2 * mainGap_;

				IGraphics graphics = CreateGraphicContext(width, height, false);
				// Fills the background white before any stage is drawn.
				graphics.DrawRectangle(new RectangleF(0, 0, width, height), Pens.White, Brushes.White);

				int left = mainGap_;
				bool first = true;
				foreach (Stage stage in stages_)
				{
					Rectangle bounds = new Rectangle(left, mainGap_, stageWidth_, stageWidth_);
					// first is true only for the leftmost stage.
					renderer_.Render(graphics, stage, 0, style_, Color.Black, Color.White, Color.Black, Color.White, font, bounds, first);
					// The gray frame is drawn after the stage, so it lies on top.
					graphics.DrawRectangle(bounds, Pens.DarkGray, null);
					left += stageWidth_ + mainGap_;
					first = false;
				}

				// A failed close logs the file name and an exception logs its message; neither is
				// thrown on.
				if (!CloseGraphicContext(graphics))
				{
					WriteLogMessage(MessagePriority.Error, Translator.Translate("An error occurred while exporting the stages: ") + FileName);
				}
			}
			catch (Exception ex)
			{
				WriteLogMessage(MessagePriority.Error, Translator.Translate("An error occurred while exporting the stages: ") + ex.Message);
			}
		}
	}
}
