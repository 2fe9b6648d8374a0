using System;
using System.Collections.Generic;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Computes the intergreen conflicts, reserves and minimum time violations of a signal group program
	/// and paints the program as a bar of signal states, together with its time axis (x) and signal group axis (y).
	/// All painting goes to the rectangle given (a grid cell, or a row of an export); the time of the program
	/// is mapped to x positions by the style's second distribution, which the painting lays out over
	/// <see cref="GetSignalGroupBounds"/> of that rectangle.
	/// </summary>
	public abstract class SignalGroupProgramRenderer
	{
		#region private variables

		// Steps of the labels on the time axis, in seconds.
		private static readonly int[] scaleSteps_ = { 1, 2, 5, 10, 15, 20, 30, 60, 120, 300, 600, 900, 1800, 3600 };

		// Space left and right of the signal group labels.
		private const int yAxisMargin_ = 4;

		#endregion

		#region computing

		/// <summary>
		/// Computes the intergreen conflicts and the reserves of a signal group program against the other
		/// signal group programs of its signal program.
		/// </summary>
		/// <param name="program">The signal group program.</param>
		/// <param name="sequence">Its signal state sequence.</param>
		/// <param name="states">Its signal states.</param>
		/// <param name="intergreens">The intergreen matrix of the signal program.</param>
		/// <param name="style">The style (its configuration gives the sequences of the other programs).</param>
		/// <param name="conflicts">The times in which the signal group is green against the intergreen times.</param>
		/// <param name="reserves">The times in which the signal group is not green, but could be without violating an intergreen time.</param>
		public void ComputeReservesAndConflicts(BaseSignalGroupProgram program, SignalStateSequence sequence, SignalStateList states, IntergreenMatrix intergreens, SignalProgramStyle style, out IntervalList conflicts, out IntervalList reserves)
		{
			conflicts = new IntervalList();
			reserves = new IntervalList();

			SignalGroupBasedSignalProgram signalProgram = program.SignalProgram as SignalGroupBasedSignalProgram;
			if (signalProgram == null || sequence == null || states == null || states.Count == 0 || intergreens == null)
			{
				return;
			}

			int cycleTime = signalProgram.CycleTime;
			bool isCycle = signalProgram.IsCycle;

			// Reserves: the cycle less the own green times less the green times of the others widened by the intergreen times.
			reserves.Add(new IntervalItem(0, cycleTime));
			intergreens.CheckReserves(program.Id, -1, sequence, states, cycleTime, isCycle, reserves);

			IntervalList greenTimes = program.GetGreenTimes(sequence, 0, 0);
			foreach (BaseSignalGroupProgram other in signalProgram.SignalGroupPrograms)
			{
				if (other == program || other.Id == program.Id)
				{
					continue;
				}

				SignalStateSequence otherSequence = style.Configuration.GetSignalStateSequence(other.SignalSequence);
				if (otherSequence == null)
				{
					continue;
				}

				SignalStateList otherStates = other.ComputeStatesFromCommands(otherSequence);
				if (otherStates == null)
				{
					continue;
				}

				intergreens.CheckReserves(other.Id, program.Id, otherSequence, otherStates, cycleTime, isCycle, reserves);

				// Conflicts: own green times within the other's green times widened by the intergreen times.
				IntervalList overlaps = isCycle ? intergreens.CheckIntergreens(program, sequence, other, otherSequence, cycleTime)
					: GetWidenedGreenTimesWithin(other, otherSequence, intergreens.GetItem(program.Id, other.Id), intergreens.GetItem(other.Id, program.Id), cycleTime);
				if (overlaps != null)
				{
					foreach (IntervalItem item in overlaps.Intersect(greenTimes))
					{
						conflicts.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Gets the green times of a signal group program that is no cycle (an interstage), widened by the intergreen
		/// times in front and in back, within the program's begin and end: IntergreenMatrix.CheckIntergreens would wrap
		/// them around its end, where an interstage has no next green.
		/// </summary>
		/// <param name="program">The signal group program.</param>
		/// <param name="sequence">Its signal state sequence.</param>
		/// <param name="inFront">The intergreen time before its greens (null if none).</param>
		/// <param name="inBack">The intergreen time after its greens (null if none).</param>
		/// <param name="cycleTime">The length of the program.</param>
		/// <returns>The widened green times; null if neither intergreen time is set.</returns>
		private static IntervalList GetWidenedGreenTimesWithin(BaseSignalGroupProgram program, SignalStateSequence sequence, IntergreenItem inFront, IntergreenItem inBack, int cycleTime)
		{
			if (inFront == null && inBack == null)
			{
				return null;
			}
			IntervalList greenTimes = new IntervalList();
			foreach (IntervalItem green in program.GetGreenTimes(sequence, 0, 0))
			{
				greenTimes.Add(new IntervalItem(Math.Max(0, green.Begin - (inFront == null ? 0 : inFront.Time)), Math.Min(cycleTime, green.End + (inBack == null ? 0 : inBack.Time))));
			}
			return greenTimes;
		}

		/// <summary>
		/// Computes the violations of the minimum duration of a variable signal state (green or red): the
		/// minimum duration is the signal group's default duration of the state (or its MinGreen / MinRed if longer).
		/// For a state that is too short the violation is the missing time, placed right before the state's begin.
		/// In a program that is not a cycle (an interstage) states running on beyond its begin or end are not judged.
		/// </summary>
		/// <param name="program">The signal group program.</param>
		/// <param name="variableTimes">The times of the state (see BaseSignalGroupProgram.GetVariableTimes).</param>
		/// <param name="state">The state.</param>
		/// <param name="style">The style (its signal control gives the signal group).</param>
		/// <param name="violations">The violations.</param>
		public void ComputeMinTimeViolations(BaseSignalGroupProgram program, IntervalList variableTimes, SignalState state, SignalProgramStyle style, out IntervalList violations)
		{
			violations = new IntervalList();

			SignalGroup signalGroup = style.SignalControl.GetSignalGroup(program.Id);
			if (variableTimes == null || state == null || signalGroup == null)
			{
				return;
			}

			int minTime = Math.Max(signalGroup.GetDefaultSignalStateLength(state.Display, state.DefaultDuration),
				state.IsClosed ? signalGroup.MinRed : signalGroup.MinGreen);
			int cycleTime = program.SignalProgram.CycleTime;
			bool isCycle = program.SignalProgram.IsCycle;

			foreach (IntervalItem item in variableTimes)
			{
				if (!isCycle && (item.Begin == int.MinValue || item.End >= cycleTime))
				{
					continue;
				}

				int missing = minTime - item.Length;
				if (missing > 0)
				{
					violations.Add(new IntervalItem(item.Begin - missing, item.Begin));
				}
			}
		}

		#endregion

		#region geometry

		/// <summary>
		/// Gets the part of a rectangle that shows the time of the program (the whole rectangle; an interstage leaves room at both sides).
		/// </summary>
		/// <param name="bounds">The rectangle of a signal group (a cell or a row).</param>
		/// <returns>The part showing the program's time.</returns>
		public virtual RectangleF GetSignalGroupBounds(Rectangle bounds)
		{
			return bounds;
		}

		/// <summary>
		/// Lays out the style's second distribution (a uniform one if it has none) so that the time of the
		/// program spans <see cref="GetSignalGroupBounds"/> of the rectangle.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="cycleTime">The cycle time of the program [ms].</param>
		/// <param name="bounds">The rectangle of a signal group (a cell or a row).</param>
		/// <returns>The laid out distribution.</returns>
		public ISecondDistribution LayoutSecondDistribution(SignalProgramStyle style, int cycleTime, Rectangle bounds)
		{
			if (style.SecondDistribution == null)
			{
				style.SecondDistribution = new UniformSecondDistribution();
			}

			RectangleF programBounds = GetSignalGroupBounds(bounds);
			style.SecondDistribution.Layout(Math.Max(cycleTime, 1), programBounds.Left, programBounds.Width, -1);
			return style.SecondDistribution;
		}

		#endregion

		#region painting

		/// <summary>
		/// Gets the width the y axis needs for the labels of all signal groups.
		/// </summary>
		/// <param name="signalControl">The signal control.</param>
		/// <param name="style">The style.</param>
		/// <param name="graphics">The graphics to measure with.</param>
		/// <param name="font">The font of the labels.</param>
		/// <returns>The width in pixels.</returns>
		public int GetMinimalYAxisWidth(SignalControl signalControl, SignalProgramStyle style, IGraphics graphics, Font font)
		{
			float width = 0;
			foreach (SignalGroup signalGroup in signalControl.SignalGroups)
			{
				width = Math.Max(width, graphics.MeasureString(GetYAxisLabel(signalGroup), font).Width);
			}
			return (int) Math.Ceiling(width) + 2 * yAxisMargin_;
		}

		/// <summary>
		/// Paints the y axis label of a signal group (its number and name).
		/// </summary>
		/// <param name="signalGroup">The signal group.</param>
		/// <param name="style">The style.</param>
		/// <param name="graphics">The graphics.</param>
		/// <param name="clipBounds">The rectangle to be repainted.</param>
		/// <param name="bounds">The rectangle of the label.</param>
		/// <param name="font">The font.</param>
		/// <param name="backColor">The back color.</param>
		public void PaintYAxis(SignalGroup signalGroup, SignalProgramStyle style, IGraphics graphics, Rectangle clipBounds, Rectangle bounds, Font font, Color backColor)
		{
			graphics.DrawRectangle(bounds, null, new SolidBrush(backColor));

			StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
			format.LineAlignment = StringAlignment.Center;
			format.Trimming = StringTrimming.EllipsisCharacter;

			RectangleF textBounds = new RectangleF(bounds.Left + yAxisMargin_, bounds.Top, Math.Max(0, bounds.Width - 2 * yAxisMargin_), bounds.Height);
			graphics.DrawString(GetYAxisLabel(signalGroup), font, Brushes.Black, textBounds, format);
		}

		/// <summary>
		/// Paints a signal group program: the background with scale lines, the bar of its signal states, the reserves
		/// (above the bar) and the intergreen conflicts and minimum time violations (below the bar).
		/// </summary>
		/// <param name="program">The signal group program.</param>
		/// <param name="style">The style.</param>
		/// <param name="graphics">The graphics.</param>
		/// <param name="clipBounds">The rectangle to be repainted.</param>
		/// <param name="bounds">The rectangle of the signal group (a cell or a row).</param>
		/// <param name="font">The font (of the time axis, for the distance of the scale lines).</param>
		/// <param name="backColor">The back color.</param>
		public void Paint(BaseSignalGroupProgram program, SignalProgramStyle style, IGraphics graphics, Rectangle clipBounds, Rectangle bounds, Font font, Color backColor)
		{
			graphics.DrawRectangle(bounds, null, new SolidBrush(backColor));

			BaseSignalProgram signalProgram = program.SignalProgram;
			if (signalProgram == null || style.Configuration == null)
			{
				return;
			}

			int cycleTime = signalProgram.CycleTime;
			bool isCycle = signalProgram.IsCycle;
			ISecondDistribution distribution = LayoutSecondDistribution(style, cycleTime, bounds);

			PaintBackground(program, style, graphics, bounds, distribution);
			PaintScaleLines(style, graphics, bounds, font, distribution, cycleTime);

			SignalStateSequence sequence = style.Configuration.GetSignalStateSequence(program.SignalSequence);
			SignalStateList states = (sequence == null) ? null : program.ComputeStatesFromCommands(sequence);
			if (states == null || states.Count == 0)
			{
				return;
			}

			// The bar of the signal states.
			float barTop = bounds.Top + bounds.Height * 0.25f;
			float barHeight = bounds.Height * 0.5f;
			float origin = distribution.GetPosition(0);
			int time = -states.Offset;
			SignalStateList.ListItem item = states.FirstItem;
			for (int i = 0; i < states.Count; i++)
			{
				// Out of a cycle the first and the last state run on beyond the program.
				int begin = (!isCycle && i == 0) ? int.MinValue : time;
				int end = (!isCycle && i == states.Count - 1) ? int.MaxValue : time + item.State.Time;
				SignalStateDefinition definition = style.Configuration.GetSignalStateDefinition(item.State.State);
				foreach (KeyValuePair<float, float> range in GetXRanges(begin, end, cycleTime, isCycle, distribution, bounds))
				{
					style.DrawPattern(graphics, range.Key, barTop, range.Value - range.Key, barHeight, barHeight * 0.30f, definition, range.Key - origin);
				}

				time += item.State.Time;
				item = item.Next;
			}

			// Reserves, conflicts and minimum time violations.
			float markHeight = bounds.Height * 0.2f;
			if (style.SignalControl != null)
			{
				IntergreenMatrix intergreens = style.SignalControl.GetIntergreenMatrix(signalProgram.Intergreens);
				if (intergreens != null)
				{
					IntervalList conflicts;
					IntervalList reserves;
					ComputeReservesAndConflicts(program, sequence, states, intergreens, style, out conflicts, out reserves);
					PaintIntervals(graphics, reserves, style.ReserveColor, barTop - markHeight, markHeight, cycleTime, isCycle, distribution, bounds);
					PaintIntervals(graphics, conflicts, style.ConflictColor, barTop + barHeight, markHeight, cycleTime, isCycle, distribution, bounds);
				}

				IntervalList greenViolations;
				IntervalList redViolations;
				ComputeMinTimeViolations(program, program.GetVariableGreenTimes(sequence), sequence.GetGreenState(), style, out greenViolations);
				ComputeMinTimeViolations(program, program.GetVariableRedTimes(sequence), sequence.GetRedState(), style, out redViolations);
				PaintIntervals(graphics, greenViolations, style.MinTimeViolationColor, barTop + barHeight, markHeight, cycleTime, isCycle, distribution, bounds);
				PaintIntervals(graphics, redViolations, style.MinTimeViolationColor, barTop + barHeight, markHeight, cycleTime, isCycle, distribution, bounds);
			}
		}

		/// <summary>
		/// Paints the time axis of the style's signal program: ticks each second (where there is room) and
		/// labels in seconds (with the program's offset if the style considers it).
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="graphics">The graphics.</param>
		/// <param name="clipBounds">The rectangle to be repainted.</param>
		/// <param name="bounds">The rectangle of the axis, as wide as the signal group rectangles.</param>
		/// <param name="font">The font of the labels.</param>
		/// <param name="labelsAbove">True if the axis is above the signal groups (a column header): the ticks point down
		/// at the lower edge and the labels are above them; false if it is below (as in the export).</param>
		/// <param name="backColor">The back color.</param>
		public void PaintXAxis(SignalProgramStyle style, IGraphics graphics, Rectangle clipBounds, Rectangle bounds, Font font, bool labelsAbove, Color backColor)
		{
			graphics.DrawRectangle(bounds, null, new SolidBrush(backColor));
			if (style.SignalProgram == null)
			{
				return;
			}

			int cycleTime = style.SignalProgram.CycleTime;
			ISecondDistribution distribution = LayoutSecondDistribution(style, cycleTime, bounds);
			RectangleF scaleBounds = PaintXAxisAdditions(style, graphics, bounds, font, labelsAbove, distribution);

			Pen pen = new Pen(Color.Black);
			float edge = labelsAbove ? scaleBounds.Bottom - 1 : scaleBounds.Top;
			float direction = labelsAbove ? -1 : 1;
			float majorTick = Math.Min(6f, scaleBounds.Height / 3);
			float minorTick = majorTick / 2;
			graphics.DrawLine(new PointF(distribution.GetPosition(0), edge), new PointF(distribution.GetPosition(cycleTime), edge), pen);

			int step = GetScaleStep(graphics, font, distribution, cycleTime);
			bool minorTicks = distribution.GetAverageDistanceOfSeconds() >= 4;
			float lastLabelRight = float.MinValue;
			for (int second = 0; second * Configuration.MillisecondsPerSecond <= cycleTime; second++)
			{
				bool major = second % step == 0;
				if (!major && !minorTicks)
				{
					continue;
				}

				float x = distribution.GetPosition(second * Configuration.MillisecondsPerSecond);
				float tick = major ? majorTick : minorTick;
				graphics.DrawLine(new PointF(x, edge), new PointF(x, edge + direction * tick), pen);
				if (major)
				{
					string label = GetTimeLabel(style, second * Configuration.MillisecondsPerSecond, cycleTime);
					SizeF size = graphics.MeasureString(label, font);
					float left = x - size.Width / 2;
					if (left > lastLabelRight)
					{
						float top = labelsAbove ? edge - majorTick - size.Height : edge + majorTick;
						graphics.DrawString(label, font, Brushes.Black, new RectangleF(left, top, size.Width + 1, size.Height), new StringFormat(StringFormatFlags.NoWrap));
						lastLabelRight = left + size.Width + 2;
					}
				}
			}
		}

		/// <summary>
		/// Paints what a kind of program shows behind its signal states (nothing here).
		/// </summary>
		/// <param name="program">The signal group program.</param>
		/// <param name="style">The style.</param>
		/// <param name="graphics">The graphics.</param>
		/// <param name="bounds">The rectangle of the signal group.</param>
		/// <param name="distribution">The laid out second distribution.</param>
		protected virtual void PaintBackground(BaseSignalGroupProgram program, SignalProgramStyle style, IGraphics graphics, Rectangle bounds, ISecondDistribution distribution)
		{
		}

		/// <summary>
		/// Paints what a kind of program shows on its time axis besides the scale (nothing here).
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="graphics">The graphics.</param>
		/// <param name="bounds">The rectangle of the axis.</param>
		/// <param name="font">The font.</param>
		/// <param name="labelsAbove">True if the axis is above the signal groups.</param>
		/// <param name="distribution">The laid out second distribution.</param>
		/// <returns>The part of the rectangle left for the scale.</returns>
		protected virtual RectangleF PaintXAxisAdditions(SignalProgramStyle style, IGraphics graphics, Rectangle bounds, Font font, bool labelsAbove, ISecondDistribution distribution)
		{
			return bounds;
		}

		/// <summary>
		/// Gets the x ranges showing a time range: in a cycle the parts within [0, cycle time] of the range
		/// and of the range shifted by one cycle; else the range itself, int.MinValue / int.MaxValue reaching
		/// to the left / right edge of the rectangle.
		/// </summary>
		/// <param name="begin">Begin of the time range [ms].</param>
		/// <param name="end">End of the time range [ms].</param>
		/// <param name="cycleTime">The cycle time [ms].</param>
		/// <param name="isCycle">Whether the program is a cycle.</param>
		/// <param name="distribution">The laid out second distribution.</param>
		/// <param name="bounds">The rectangle of the signal group.</param>
		/// <returns>The ranges: left (key) and right (value).</returns>
		protected List<KeyValuePair<float, float>> GetXRanges(int begin, int end, int cycleTime, bool isCycle, ISecondDistribution distribution, Rectangle bounds)
		{
			List<KeyValuePair<float, float>> ranges = new List<KeyValuePair<float, float>>();
			if (isCycle && cycleTime > 0)
			{
				for (int shift = -cycleTime; shift <= cycleTime; shift += cycleTime)
				{
					int rangeBegin = Math.Max(begin + shift, 0);
					int rangeEnd = Math.Min(end + shift, cycleTime);
					if (rangeEnd > rangeBegin)
					{
						ranges.Add(new KeyValuePair<float, float>(distribution.GetPosition(rangeBegin), distribution.GetPosition(rangeEnd)));
					}
				}
			}
			else
			{
				float left = (begin == int.MinValue) ? bounds.Left : distribution.GetPosition(begin);
				float right = (end == int.MaxValue) ? bounds.Right : distribution.GetPosition(end);
				if (right > left)
				{
					ranges.Add(new KeyValuePair<float, float>(left, right));
				}
			}
			return ranges;
		}

		/// <summary>
		/// Fills the x ranges of time intervals in a band of the rectangle.
		/// </summary>
		protected void PaintIntervals(IGraphics graphics, IntervalList intervals, Color color, float top, float height, int cycleTime, bool isCycle, ISecondDistribution distribution, Rectangle bounds)
		{
			if (intervals == null || color.A == 0 || height <= 0)
			{
				return;
			}

			Brush brush = new SolidBrush(color);
			foreach (IntervalItem interval in intervals)
			{
				foreach (KeyValuePair<float, float> range in GetXRanges(interval.Begin, interval.End, cycleTime, isCycle, distribution, bounds))
				{
					graphics.DrawRectangle(new RectangleF(range.Key, top, range.Value - range.Key, height), null, brush);
				}
			}
		}

		/// <summary>
		/// Paints vertical scale lines at the labelled seconds of the time axis.
		/// </summary>
		private void PaintScaleLines(SignalProgramStyle style, IGraphics graphics, Rectangle bounds, Font font, ISecondDistribution distribution, int cycleTime)
		{
			if (style.ScaleColor.A == 0)
			{
				return;
			}

			Pen pen = new Pen(style.ScaleColor);
			int step = GetScaleStep(graphics, font, distribution, cycleTime) * Configuration.MillisecondsPerSecond;
			for (int msec = 0; msec <= cycleTime; msec += step)
			{
				float x = distribution.GetPosition(msec);
				graphics.DrawLine(new PointF(x, bounds.Top), new PointF(x, bounds.Bottom - 1), pen);
			}
		}

		/// <summary>
		/// Gets the step of the labels of the time axis [s]: the smallest step whose labels do not overlap on average.
		/// </summary>
		private static int GetScaleStep(IGraphics graphics, Font font, ISecondDistribution distribution, int cycleTime)
		{
			float labelWidth = graphics.MeasureString((cycleTime / Configuration.MillisecondsPerSecond).ToString(), font).Width + 4;
			float secondWidth = distribution.GetAverageDistanceOfSeconds();
			foreach (int step in scaleSteps_)
			{
				if (step * secondWidth >= labelWidth)
				{
					return step;
				}
			}
			return scaleSteps_[scaleSteps_.Length - 1];
		}

		/// <summary>
		/// Gets the label of a time on the time axis in seconds, shifted by the program's offset if the style considers it.
		/// </summary>
		private static string GetTimeLabel(SignalProgramStyle style, int msec, int cycleTime)
		{
			SignalGroupBasedSignalProgram program = style.SignalProgram as SignalGroupBasedSignalProgram;
			if (style.ConsiderOffset && program != null && program.IsCycle && cycleTime > 0)
			{
				msec = (msec + program.Offset) % cycleTime;
			}
			return (msec / Configuration.MillisecondsPerSecond).ToString();
		}

		/// <summary>
		/// Gets the label of a signal group on the y axis.
		/// </summary>
		private static string GetYAxisLabel(SignalGroup signalGroup)
		{
			if (string.IsNullOrEmpty(signalGroup.Name))
			{
				return signalGroup.Id.ToString();
			}
			return signalGroup.Id.ToString() + " " + signalGroup.Name;
		}

		#endregion
	}
}
