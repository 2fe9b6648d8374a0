using System;
using System.Collections.Generic;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Computes and paints the signal group programs of a stage program: like a signal program, with the
	/// interstages shaded behind the signal states and shown as one row each on the time axis.
	/// </summary>
	public class SignalGroupStageProgramRenderer : SignalGroupProgramRenderer
	{
		// The height of an interstage row on the time axis.
		private const float interstageRowHeight_ = 21f;

		// An interstage shorter than this is shown this long before and after its start (as the grid picks it).
		private const int shortInterstageMargin_ = 1000;

		/// <summary>
		/// Shades the times of the interstages.
		/// </summary>
		protected override void PaintBackground(BaseSignalGroupProgram program, SignalProgramStyle style, IGraphics graphics, Rectangle bounds, ISecondDistribution distribution)
		{
			StageProgram stageProgram = program.SignalProgram as StageProgram;
			if (stageProgram == null || style.SignalControl == null || style.InterstageColor.A == 0)
			{
				return;
			}

			Brush shade = new SolidBrush(Color.FromArgb(48, style.InterstageColor));
			foreach (SignalStatePair pair in stageProgram.Interstages)
			{
				InterstageProgram interstage = style.SignalControl.GetInterstageProgram(pair.State);
				if (interstage == null)
				{
					continue;
				}

				foreach (KeyValuePair<float, float> range in GetInterstageRanges(stageProgram, pair, interstage, distribution, bounds))
				{
					graphics.DrawRectangle(new RectangleF(range.Key, bounds.Top, range.Value - range.Key, bounds.Height), null, shade);
				}
			}
		}

		/// <summary>
		/// Paints one row per interstage (a bar over its time, labelled with its number or, if the style says so,
		/// its full name) next to the scale: below it, or above it if the axis is above the signal groups.
		/// </summary>
		protected override RectangleF PaintXAxisAdditions(SignalProgramStyle style, IGraphics graphics, Rectangle bounds, Font font, bool labelsAbove, ISecondDistribution distribution)
		{
			StageProgram stageProgram = style.SignalProgram as StageProgram;
			if (stageProgram == null || style.SignalControl == null || stageProgram.Interstages.Count == 0)
			{
				return bounds;
			}

			int count = stageProgram.Interstages.Count;
			float rowHeight = Math.Min(interstageRowHeight_, Math.Max(0f, bounds.Height - font.Height - 8) / count);
			float rowsHeight = rowHeight * count;
			float rowTop = labelsAbove ? bounds.Top : bounds.Bottom - rowsHeight;

			Brush brush = new SolidBrush(style.InterstageColor);
			StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
			format.LineAlignment = StringAlignment.Center;
			foreach (SignalStatePair pair in stageProgram.Interstages)
			{
				InterstageProgram interstage = style.SignalControl.GetInterstageProgram(pair.State);
				if (interstage != null && rowHeight > 4)
				{
					List<KeyValuePair<float, float>> ranges = GetInterstageRanges(stageProgram, pair, interstage, distribution, bounds);
					foreach (KeyValuePair<float, float> range in ranges)
					{
						graphics.DrawRectangle(new RectangleF(range.Key, rowTop + 2, range.Value - range.Key, rowHeight - 4), null, brush);
					}

					if (ranges.Count > 0)
					{
						// Label right of the interstage, or left of it where there is no room.
						string label = (style.ShowFullInterstageName && !string.IsNullOrEmpty(interstage.Name)) ? interstage.Name : interstage.Id.ToString();
						SizeF size = graphics.MeasureString(label, font);
						float left = ranges[ranges.Count - 1].Value + 2;
						if (left + size.Width > bounds.Right)
						{
							left = Math.Max(bounds.Left, ranges[0].Key - 2 - size.Width);
						}
						graphics.DrawString(label, font, Brushes.Black, new RectangleF(left, rowTop, size.Width + 1, rowHeight), format);
					}
				}
				rowTop += rowHeight;
			}

			return new RectangleF(bounds.Left, labelsAbove ? bounds.Top + rowsHeight : bounds.Top, bounds.Width, bounds.Height - rowsHeight);
		}

		/// <summary>
		/// Gets the x ranges of an interstage of the stage program.
		/// </summary>
		private List<KeyValuePair<float, float>> GetInterstageRanges(StageProgram stageProgram, SignalStatePair pair, InterstageProgram interstage, ISecondDistribution distribution, Rectangle bounds)
		{
			int begin = pair.Time;
			int end = pair.Time + interstage.CycleTime;
			if (interstage.CycleTime < shortInterstageMargin_)
			{
				begin = pair.Time - shortInterstageMargin_;
				end = pair.Time + shortInterstageMargin_;
			}
			return GetXRanges(begin, end, stageProgram.CycleTime, stageProgram.IsCycle, distribution, bounds);
		}
	}
}
