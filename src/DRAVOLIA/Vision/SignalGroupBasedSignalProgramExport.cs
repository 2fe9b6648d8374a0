/*
 * Exports a signal-group based signal program as a graphic file. Export first asks the nested
 * implementation for a file name and stops if none is given. It then shows a RunExportDlg over the
 * parent form and passes it the implementation, whose Do performs the drawing. Do sets print
 * colours on the shared style and measures the y-axis width on a small scratch context. It then
 * deletes any existing file and draws a label and a bar for each row, a frame around the bars and
 * a time axis below them.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision
{
	namespace Vissig
	{
		sealed class SignalGroupBasedSignalProgramExport
		{
			public SignalGroupBasedSignalProgramExport(
				Form parent,
				SignalProgramStyle style,
				UserConfiguration userConfiguration,
				SignalGroupBasedSignalProgram program,
				SignalGroupProgramRenderer renderer,
				float secondWidth) {
				impl_ = new SignalProgramExportImpl(parent, style, userConfiguration, program, renderer, secondWidth);
			}

			public void Export() {
				// Cancelling the file choice ends the export before any dialog is shown.
				if (!impl_.AskForFileName() ) {
					return;
				}

				RunExportDlg dlg = new RunExportDlg(impl_);
				dlg.ShowDialog((IWin32Window)impl_.Parent);
			}

			// Implementation
			class SignalProgramExportImpl : GraphicExport
			{
				public SignalProgramExportImpl(Form parent, SignalProgramStyle style, UserConfiguration userConfiguration, SignalGroupBasedSignalProgram program, SignalGroupProgramRenderer renderer, float secondWidth)
					: base(parent) {
					style_ = style;
					program_ = program;
					renderer_ = renderer;
					userConfiguration_ = userConfiguration;
					secondWidth_ = secondWidth;
				}

				public override void Do() {
					// Guards against calls made without a chosen file name.
					if (FileName == null) {
						return;
					}

					// Changes colours on the style object itself, and SecondDistribution is set on
					// that same object below.
					AdjustStyleForPrinting();
					try { 
						Font mainFont = GetDefaultFont();
						Font font16 = new Font(mainFont.FontFamily, (float)16);

						// The 10 by 10 context only measures the widest y-axis label at 16 points.
						// It is closed before the canvas of the computed size is created.
						IGraphics graphics = CreateGraphicContext(10, 10, true);
						int maxBarWidth = renderer_.GetMinimalYAxisWidth(style_.SignalControl, style_, graphics, font16);
						CloseGraphicContext(graphics);
						
						// Any file already at the chosen path is removed before writing.
						System.IO.File.Delete(FileName);
					
						const int mainGap = 10;
						// CycleTime is divided by 1000, rounded up and scaled. For example, 90500
						// with secondWidth 8 gives ceil(90.5) = 91 and 91 * 8 = 728 pixels.
						int		cycleWidth = (int)(Math.Ceiling((double)(program_.CycleTime/1000f))*secondWidth_); 
						int		timeFooterHeight = 30;

						if (program_  is StageProgram) {
							// Each interstage adds 21 pixels to the 30-pixel footer, so 3
							// interstages give 93.
							timeFooterHeight += 21 * ((StageProgram)program_).Interstages.Count;
						}
						// The interstage keeps its width while padding is added on both sides. For
						// example, 600 scales to 1000, additionnal = floor(200) = 200, and the
						// final width is 600 + 400 = 1000. A zero width falls back to 60 seconds
						// of scale, giving only the padding.
						if (program_ is InterstageProgram) {
							int		interstageWidth = cycleWidth;
							if (cycleWidth == 0) {
								cycleWidth = (int) (secondWidth_ * 60);
							} else {
								cycleWidth = (int) (cycleWidth * 1.6666666666666667);
							}

							int additionnal = (int) Math.Floor((double) (cycleWidth * 0.20f));
							cycleWidth = interstageWidth + 2 * additionnal;

							// Shifting the time origin right by the padding centres the interstage
							// within the wider bar.
							style_.SecondDistribution = new UniformSecondDistribution(program_.CycleTime, maxBarWidth + mainGap + additionnal, interstageWidth, -1 );
						} else {
							style_.SecondDistribution = new UniformSecondDistribution(program_.CycleTime, maxBarWidth + mainGap, cycleWidth, -1);
						}

						int		barHeight = userConfiguration_.ExportSignalGroupHeight;
						int     cycleHeight = program_.SignalGroupPrograms.Count * barHeight;
						
						// The canvas adds 20 pixels to each dimension around labels, bars and
						// footer, and is filled white before anything is drawn.
						graphics = CreateGraphicContext(maxBarWidth + cycleWidth + 20, cycleHeight + timeFooterHeight + 20, true);
						graphics.DrawRectangle(
							new RectangleF(0, 0, maxBarWidth + cycleWidth + 20, cycleHeight + timeFooterHeight + 20),
							Pens.White,
							Brushes.White);

						int yLineIndex = mainGap;
						// Rows follow the signal control's groups. A group without a program still
						// gets its label row, but its bar is left empty.
						foreach (SignalGroup group in style_.SignalControl.SignalGroups) {
							Rectangle yBarRectangle = new Rectangle(mainGap, yLineIndex, maxBarWidth, barHeight);
							Rectangle barRectangle = new Rectangle(maxBarWidth + mainGap, yLineIndex, cycleWidth, barHeight);

							renderer_.PaintYAxis(group, style_, graphics, yBarRectangle, yBarRectangle, font16, Color.White);
							yLineIndex += barHeight;
							
							BaseSignalGroupProgram groupProgram = program_.GetSignalGroupProgram(group.Id);

							if (groupProgram != null) {
								renderer_.Paint(groupProgram, style_, graphics, barRectangle, barRectangle, mainFont, Color.White);
							}
						}

						Pen		pen = new Pen(Color.Black);
						pen.Width = 2;

						// The 2-pixel frame is drawn after the bars, so it lies over their edges.
						graphics.DrawRectangle(new RectangleF(maxBarWidth+mainGap, mainGap, cycleWidth, cycleHeight),
							pen, null);

						Rectangle timeRectangle = new Rectangle(maxBarWidth + mainGap, yLineIndex, cycleWidth, timeFooterHeight);
						renderer_.PaintXAxis(style_, graphics, timeRectangle, timeRectangle, mainFont, false, Color.White);
						
						// A false result from closing the context is logged as an error naming the
						// file. Exceptions thrown anywhere above are logged with their message
						// instead of propagating.
						if (!CloseGraphicContext(graphics)) {
							WriteLogMessage(MessagePriority.Error, Translator.Translate("An error occurred while exporting the signal program: ") + FileName);
						}
					} catch (System.Exception ex) {
						WriteLogMessage(MessagePriority.Error, Translator.Translate("An error occurred while exporting the signal program: ") + ex.Message);
					}
				}

				public SignalProgramStyle Style {
					get {
						return style_;
					}

					set {
						style_ = value;
					}
				}

				public SignalGroupBasedSignalProgram Program {
					get {
						return program_;
					}

					set {
						program_ = value;
					}
				}

				/// <summary>
				/// Light grey scale, fully transparent reserve and dim grey interstages are drawn
				/// on the white export background.
				/// </summary>
				void AdjustStyleForPrinting() {
					style_.ScaleColor = Color.LightGray;
					style_.ReserveColor = Color.FromArgb(0, Color.White);
					style_.InterstageColor = Color.DimGray;
				}

				// Implementation
				SignalProgramStyle		style_;
				SignalGroupBasedSignalProgram program_;
				SignalGroupProgramRenderer    renderer_;
				UserConfiguration       userConfiguration_;
				float							secondWidth_;
			}

			// Implementation
			SignalProgramExportImpl impl_;
		}
	}
}
