/*
 * xUnit tests that work on the interstages of a TestFrame through views, grid mouse handlers and
 * commands, then read the resulting InterstageProgram back through the helpers at the end. Most
 * tests start from CreateFrame, which gives four signal groups and interstage 1 from stage 1 to
 * stage 2, computed to a length of 6 s. Times are in milliseconds, while the numeric end control
 * shows seconds. Changes made through a view or frame.Do are taken back with frame.Undo, newest
 * first. SetIntergreen edits the matrix directly and adds no undo step.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// The interstages from MainForm's tree (EditInterstageView with InterstageProgramDataGridView),
	/// the interstage computation (InterstageCalculation) and the extraction from a signal program (InterstageExtractor).
	/// </summary>
	public class InterstagesTests
	{
		/// <summary>
		/// Raising 2 -&gt; 3 from 6 s to 8 s makes the recalculated interstage 8 s long, with 3's
		/// green at its end. Lengthening it to 10 s then keeps every switch in place and only lets
		/// the last states run on: group 1's red grows from 5 s to 7 s.
		/// </summary>
		[Fact]
		public void ViewRecalculatesAndChangesTheLengthUndoably()
		{
			using (TestFrame frame = CreateFrame())
			{
				InterstageProgram program = frame.SignalControl.GetInterstageProgram(1);
				EditInterstageView view = frame.Open<EditInterstageView>(1);
				Assert.Equal(4, TestFrame.Field<InterstageProgramDataGridView>(view, "dataInterstage_").Rows.Count);
				NumericUpDown numEnd = TestFrame.Field<NumericUpDown>(view, "numEnd_");
				Assert.Equal(6.0M, numEnd.Value);

				// 2 -> 3 now needs 8 s: recalculating moves the green start of 3
				SetIntergreen(frame, 2, 3, 8000);
				// Recalculation reads the matrix again, so the 8 s now needed by 2 -> 3 becomes
				// both 3's green start and the length.
				TestFrame.Field<Button>(view, "btnRecalculate_").PerformClick();
				Assert.Equal(8000, program.CycleTime);
				Assert.Equal(8000, GreenStart(frame, program, 3));
				Assert.Equal(8.0M, numEnd.Value);

				// 2 s longer: the switches stay, the states into the next stage run longer
				numEnd.Value = 10.0M;
				// The length is checked only after OnLeave. The test raises OnLeave by reflection
				// because the control never really loses focus here.
				TestFrame.Invoke(numEnd, "OnLeave", EventArgs.Empty);
				Assert.Equal(10000, program.CycleTime);
				Assert.Equal(8000, GreenStart(frame, program, 3));
				Assert.Equal(4000, GreenStart(frame, program, 4));
				Assert.Equal(new[] { 0, 3000, 7000 }, Timeline(frame, program, 1));

				// SetIntergreen bypassed the command processor, so only two steps exist: the
				// length change and the recalculation.
				frame.Undo();
				Assert.Equal(8000, program.CycleTime);
				// The restored value is read from the view the form shows now, not from the numEnd
				// reference taken before the undo.
				Assert.Equal(8.0M, TestFrame.Field<NumericUpDown>(frame.Form.CurrentView, "numEnd_").Value);
				// The second undo restores the program from before the recalculation, although the
				// matrix still holds 8 s for 2 -> 3.
				frame.Undo();
				Assert.Equal(6000, program.CycleTime);
				Assert.Equal(6000, GreenStart(frame, program, 3));
			}
		}

		/// <summary>
		/// The last switch of interstage 1 is 3's green start at 6 s, so typing 5 s changes the
		/// control's back colour and the commands below are refused. In these commands the fourth
		/// and fifth arguments act as a new begin and end relative to the current program.
		/// </summary>
		[Fact]
		public void ShorteningBeforeTheLastSwitchIsRefused()
		{
			using (TestFrame frame = CreateFrame())
			{
				InterstageProgram program = frame.SignalControl.GetInterstageProgram(1);
				EditInterstageView view = frame.Open<EditInterstageView>(1);
				NumericUpDown numEnd = TestFrame.Field<NumericUpDown>(view, "numEnd_");
				numEnd.Value = 5.0M;
				Assert.NotEqual(System.Drawing.SystemColors.Window, numEnd.BackColor);

				Configuration configuration = frame.Form.Configuration;
				// An end of 5000 cuts before the switch at 6 s.
				Assert.False(frame.Do(new ChangeCycleTimeInInterstageProgramCommand(configuration, frame.SignalControl, 1, 0, 5000)));
				// A begin of 1000 cuts after the switch at 0 s, where groups 1 and 2 leave green.
				Assert.False(frame.Do(new ChangeCycleTimeInInterstageProgramCommand(configuration, frame.SignalControl, 1, 1000, 6000)));
				Assert.Equal(6000, program.CycleTime);
				// A begin of -2000 with an end of 6000 gives 6000 - (-2000) = 8000 ms and moves
				// every switch 2 s later. Group 1 now shows 2 s of green before its amber, and 3's
				// green moves from 6 s to 8 s.
				Assert.True(frame.Do(new ChangeCycleTimeInInterstageProgramCommand(configuration, frame.SignalControl, 1, -2000, 6000)));
				Assert.Equal(8000, program.CycleTime);
				Assert.Equal(new[] { 2000, 3000, 3000 }, Timeline(frame, program, 1));
				Assert.Equal(8000, GreenStart(frame, program, 3));
			}
		}

		/// <summary>
		/// Row 3 is signal group 4, whose green starts at 4 s because of 1 -&gt; 4 at 4 s. Pulling
		/// its switch 1 s earlier still changes the program; the row reports the violation instead
		/// of refusing the drag.
		/// </summary>
		[Fact]
		public void DraggingASwitchInTheGridChangesTheProgramAndShowsTheIntergreenViolation()
		{
			using (TestFrame frame = CreateFrame())
			{
				InterstageProgram program = frame.SignalControl.GetInterstageProgram(1);
				EditInterstageView view = frame.Open<EditInterstageView>(1);
				InterstageProgramDataGridView grid = TestFrame.Field<InterstageProgramDataGridView>(view, "dataInterstage_");

				// the switch of 4 from red to red/amber at 3 s, dragged to 2 s: green at 3 s, 1 s too early after 1
				DataGridViewRow row = grid.Rows[3];
				// Red now ends at 2 s and the 1 s of red/amber follows, so green starts at 3 s and
				// fills the remaining 3 s of the 6 s interstage.
				Drag(grid, row.Index, 3000, 2000, program.CycleTime);
				Assert.Equal(3000, GreenStart(frame, program, 4));
				Assert.Equal(new[] { 2000, 1000, 3000 }, Timeline(frame, program, 4));
				Assert.Contains(Translator.Translate("Intergreen violated."), row.ErrorText);

				// The undo also clears the row's error, which is checked on the grid of the view
				// shown afterwards.
				frame.Undo();
				Assert.Equal(4000, GreenStart(frame, program, 4));
				Assert.Equal(string.Empty, TestFrame.Field<InterstageProgramDataGridView>(frame.Form.CurrentView, "dataInterstage_").Rows[3].ErrorText);
			}
		}

		[Fact]
		public void InterstageShowsNoViolationFromIntergreensWrappingAroundItsEnd()
		{
			// the reverse intergreens 3 -> 1 and 3 -> 2 widen the entering green of 3 beyond the interstage's end
			using (TestFrame frame = TestFrame.CreateWithTwoStages(PackageType.Full, false, new[] { 1, 3, 6 }, new[] { 2, 3, 3 }, new[] { 3, 1, 4 }, new[] { 3, 2, 4 }))
			{
				InterstageProgramDataGridView grid = TestFrame.Field<InterstageProgramDataGridView>(frame.Open<EditInterstageView>(1), "dataInterstage_");
				Assert.Equal(6000, GreenStart(frame, frame.SignalControl.GetInterstageProgram(1), 3));
				// Every row is checked, including those of the clearing groups 1 and 2 that the
				// intergreens from 3 point to.
				foreach (DataGridViewRow row in grid.Rows)
				{
					Assert.DoesNotContain(Translator.Translate("Intergreen violated."), row.ErrorText);
				}
				// The interstage's tree node must not take the red used for a node with a
				// violation.
				Assert.NotEqual(System.Drawing.Color.Red, frame.FindNode<EditInterstageView>(1).ForeColor);
			}
		}

		[Fact]
		public void SignalProgramShowsAConflictAcrossTheCycleEnd()
		{
			// 1 -> 3 and 3 -> 1 are 5 s each. The violation to find is 3 -> 1, which shows only
			// when the cycle is read as wrapping from 60 s back to 0.
			using (TestFrame frame = TestFrame.CreateWithTwoStages(PackageType.Full, false, new[] { 1, 3, 5 }, new[] { 3, 1, 5 }))
			{
				SignalControl signalControl = frame.SignalControl;
				SignalProgram signalProgram = signalControl.AddSignalProgram(1);
				signalProgram.CycleTime = 60000;
				signalProgram.Intergreens = 1;
				// 3 green from 35 s up to 58 s (red from 1 s), 1 green from 2 s: 4 s after 3 across the cycle end, not 5 s
				for (int id = 1; id <= 4; id++)
				{
					// The first entry is the green command and the second the red command. With
					// the fixed 3 s amber, 3's red at 1 s means its green ends at 58 s, and 1's
					// green at 2 s comes 62 - 58 = 4 s later.
					int[] greens = id <= 2 ? new[] { 2000, 30000 } : new[] { 35000, 1000 };
					BaseSignalGroupProgram signalGroupProgram = signalProgram.AddSignalGroupProgram(id, signalControl, frame.Form.Configuration);
					signalGroupProgram.SignalSequence = SignalStateSequence.GERMANY_CAR;
					signalGroupProgram.AddFixedState(new SignalStatePair((int)SignalStateType.RedAmber, 1000));
					signalGroupProgram.AddFixedState(new SignalStatePair(SignalState.AMBER, 3000));
					signalGroupProgram.AddCommand(new SignalStatePair(SignalState.GREEN, greens[0]));
					signalGroupProgram.AddCommand(new SignalStatePair(SignalState.RED, greens[1]));
				}
				frame.RefreshTree();

				SignalProgramDataGridView grid = TestFrame.Field<SignalProgramDataGridView>(frame.Open<EditSignalProgramView>(1), "dataSignalProgram_");
				// Row 0 is signal group 1, the entering group whose green comes too early.
				Assert.Contains(Translator.Translate("Intergreen violated."), grid.Rows[0].ErrorText);
				Assert.Equal(System.Drawing.Color.Red, frame.FindNode<EditSignalProgramView>(1).ForeColor);
			}
		}

		[Fact]
		public void ActivationsAreSetWhereTheInterstageLeadsToNoStage()
		{
			using (TestFrame frame = CreateFrame())
			{
				InterstageProgram program = frame.SignalControl.GetInterstageProgram(1);
				EditInterstageView view = frame.Open<EditInterstageView>(1);
				InterstageProgramDataGridView grid = TestFrame.Field<InterstageProgramDataGridView>(view, "dataInterstage_");
				SignalStateSequence sequence = frame.Form.Configuration.GetSignalStateSequence(SignalStateSequence.GERMANY_CAR);

				// with a 'to' stage, the activations at the end are the stage's
				TestFrame.Invoke(grid, "OnToStageActivationClicked", new ObjectIndexEventArgs(4));
				Assert.Equal(StageActivation.On, ((SignalGroupInterstageProgram)program.GetSignalGroupProgram(4)).GetToStageActivation(sequence));

				// Without a 'to' stage, the end activation is the group's own, so the next click
				// can switch it; the length stays at 6 s.
				TestFrame.Field<ComboBox>(view, "cmbToStage_").SelectedIndex = 0;
				Assert.Equal(0, program.ToStage);
				TestFrame.Invoke(grid, "OnToStageActivationClicked", new ObjectIndexEventArgs(4));
				Assert.Equal(StageActivation.Off, ((SignalGroupInterstageProgram)program.GetSignalGroupProgram(4)).GetToStageActivation(sequence));
				Assert.Equal(6000, program.CycleTime);

				// off -> on again: with a known 'from' activation the end can not be unknown
				TestFrame.Invoke(grid, "OnToStageActivationClicked", new ObjectIndexEventArgs(4));
				Assert.Equal(StageActivation.On, ((SignalGroupInterstageProgram)program.GetSignalGroupProgram(4)).GetToStageActivation(sequence));

				// The three undos take back, newest first, the click to On, the click to Off and
				// the stage change.
				frame.Undo();
				Assert.Equal(StageActivation.Off, ((SignalGroupInterstageProgram)program.GetSignalGroupProgram(4)).GetToStageActivation(sequence));
				frame.Undo();
				frame.Undo();
				Assert.Equal(2, program.ToStage);
				Assert.Equal(StageActivation.On, ((SignalGroupInterstageProgram)program.GetSignalGroupProgram(4)).GetToStageActivation(sequence));

				// K2 permanently red by default: the interstage still leads to no stage
				Assert.True(frame.Do(new ChangeDefaultSignalStateSequenceInSignalGroupCommand(frame.SignalControl, frame.Form.Configuration, frame.Form.UserConfiguration, 2, 3, new List<int> { 1 })));
				TestFrame.Field<ComboBox>(view, "cmbToStage_").SelectedIndex = 0;
				Assert.Equal(0, program.ToStage);
			}
		}

		[Fact]
		public void ComputedInterstageRespectsIntergreensAndMinimumDurations()
		{
			using (TestFrame frame = CreateFrame())
			{
				SignalControl signalControl = frame.SignalControl;
				InterstageProgram program = signalControl.GetInterstageProgram(1);

				// clearing 1 and 2 green up to 0, amber 3 s; entering 3 and 4 red/amber 1 s, green from the intergreen on
				Assert.Equal(new[] { 0, 3000, 3000 }, Timeline(frame, program, 2));
				// Group 3 waits for the larger of 1 -> 3 (5 s) and 2 -> 3 (6 s): red 5 s,
				// red/amber 1 s, then green at 6 s, which is the end, hence 0 s of green.
				Assert.Equal(new[] { 5000, 1000, 0 }, Timeline(frame, program, 3));
				// Group 4 waits max(4 s, 3 s) = 4 s: red 3 s, red/amber 1 s, then 2 s of green up
				// to the 6 s end.
				Assert.Equal(new[] { 3000, 1000, 2000 }, Timeline(frame, program, 4));
				// Every item of matrix 1 is checked against the green start of its entering group.
				foreach (IntergreenItem item in signalControl.GetIntergreenMatrix(1).Items)
				{
					Assert.True(GreenStart(frame, program, item.EnteringSg) >= item.Time);
				}
				// The length equals the latest green start, 6 s.
				Assert.Equal(6000, program.CycleTime);

				// with minimum durations the entering greens last their minimum (5 s) within the interstage
				Assert.True(frame.Do(new ChangeUsingMinDurationsCommand(signalControl, true)));
				Assert.True(frame.Do(new RecalculateOrChangeStagesInInterstageProgramCommand(signalControl, frame.Form.Configuration, frame.Form.UserConfiguration, 1)));
				// The latest green start (6 s for group 3) plus its 5 s minimum gives 11 s, so
				// group 1's red grows to 8 s.
				Assert.Equal(11000, program.CycleTime);
				Assert.Equal(6000, GreenStart(frame, program, 3));
				Assert.Equal(new[] { 0, 3000, 8000 }, Timeline(frame, program, 1));

				// the slowest clearing decides: 1 -> 4 at 9 s
				SetIntergreen(frame, 1, 4, 9000);
				// SetIntergreen issues no command, so the interstage is rebuilt here through the
				// recalculation command.
				Assert.True(frame.Do(new RecalculateOrChangeStagesInInterstageProgramCommand(signalControl, frame.Form.Configuration, frame.Form.UserConfiguration, 1)));
				// 4's green moves from 4 s to 9 s, and 9 s plus its 5 s minimum gives 14 s, beyond
				// group 3's 6 + 5 = 11 s.
				Assert.Equal(9000, GreenStart(frame, program, 4));
				Assert.Equal(14000, program.CycleTime);
			}
		}

		[Fact]
		public void ExtractionCopiesTheSignalProgramBetweenBeginAndEndAsOneStep()
		{
			using (TestFrame frame = CreateFrame())
			{
				SignalControl signalControl = frame.SignalControl;
				Configuration configuration = frame.Form.Configuration;
				SignalProgram signalProgram = signalControl.AddSignalProgram(1);
				signalProgram.CycleTime = 60000;
				for (int id = 1; id <= 4; id++)
				{
					BaseSignalGroupProgram signalGroupProgram = signalProgram.AddSignalGroupProgram(id, signalControl, configuration);
					signalGroupProgram.SignalSequence = SignalStateSequence.GERMANY_CAR;
					signalGroupProgram.AddFixedState(new SignalStatePair((int)SignalStateType.RedAmber, 1000));
					signalGroupProgram.AddFixedState(new SignalStatePair(SignalState.AMBER, 3000));
					// Groups 1 and 2 turn red/amber at 55 s and green at 56 s, stay green across
					// the cycle end, and show amber from 20 s to 23 s. Groups 3 and 4 turn green
					// at 26 s and red at 53 s.
					signalGroupProgram.AddCommand(new SignalStatePair(SignalState.GREEN, id <= 2 ? 56000 : 26000));
					signalGroupProgram.AddCommand(new SignalStatePair(SignalState.RED, id <= 2 ? 23000 : 53000));
				}

				frame.RefreshTree();

				// "Extract interstage" in the signal program's grid, dragged from 20 s to 26 s
				SignalProgramDataGridView grid = TestFrame.Field<SignalProgramDataGridView>(frame.Open<EditSignalProgramView>(1), "dataSignalProgram_");
				SignalGroupExtractInterstageSignalProgramLogic extract = grid.SignalGroupExtractInterstageSignalProgramLogic;
				BaseSignalGroupProgram row = signalProgram.GetSignalGroupProgram(1);
				// The drag from 20 s to 26 s covers the span from group 1's green end to group 4's
				// green start.
				Assert.Equal(EditMode.Cut, extract.BeginEdit(20000, row, grid.Style));
				extract.DoEditing(EditMode.Cut, 26000, row, grid.Style);
				Assert.True(extract.CommitEditing(EditMode.Cut, row, grid.Style, 0));
				// Pending window messages are processed so that the form has switched to the new
				// interstage's view before it is checked.
				Application.DoEvents();

				// Interstage 1 from CreateFrame still exists; the extracted program is found under
				// id 2.
				InterstageProgram program = signalControl.GetInterstageProgram(2);
				Assert.NotNull(program);
				Assert.IsType<EditInterstageView>(frame.Form.CurrentView);
				Assert.Equal(1, program.FromStage);
				Assert.Equal(2, program.ToStage);
				Assert.Equal(6000, program.CycleTime);
				Assert.Equal(6000, program.VirtualCycleTime);
				// Within 20–26 s, group 1 shows no green, amber from 20 s to 23 s and red from 23
				// s to 26 s. Group 4 shows red from 20 s to 25 s, red/amber from 25 s to 26 s and
				// no green.
				Assert.Equal(new[] { 0, 3000, 3000 }, Timeline(frame, program, 1));
				Assert.Equal(new[] { 5000, 1000, 0 }, Timeline(frame, program, 4));
				// The extraction reuses the two existing stages instead of adding new ones.
				Assert.Equal(2, signalControl.Stages.Count);

				frame.Undo();
				Assert.Null(signalControl.GetInterstageProgram(2));
				Assert.NotNull(signalControl.GetInterstageProgram(1));
			}
		}

		/// <summary>
		/// The durations of the signal states of a signal group over the interstage, equal neighbours joined.
		/// </summary>
		private static int[] Timeline(TestFrame frame, InterstageProgram program, int signalGroupId)
		{
			SignalGroupInterstageProgram signalGroupProgram = (SignalGroupInterstageProgram)program.GetSignalGroupProgram(signalGroupId);
			List<int> durations = new List<int>();
			// Only the durations are kept, not the states, so a state present for no time shows as
			// a 0 entry.
			foreach (SignalStatePair pair in signalGroupProgram.GetTimeline(frame.Form.Configuration.GetSignalStateSequence(signalGroupProgram.SignalSequence)))
			{
				durations.Add(pair.Time);
			}
			return durations.ToArray();
		}

		/// <summary>
		/// The time the green of a signal group begins in the interstage.
		/// </summary>
		private static int GreenStart(TestFrame frame, InterstageProgram program, int signalGroupId)
		{
			SignalGroupInterstageProgram signalGroupProgram = (SignalGroupInterstageProgram)program.GetSignalGroupProgram(signalGroupId);
			int time = 0;
			// Sums the durations before the first green pair: for red 3000, red/amber 1000 and
			// green 2000 the result is 4000.
			foreach (SignalStatePair pair in signalGroupProgram.GetTimeline(frame.Form.Configuration.GetSignalStateSequence(signalGroupProgram.SignalSequence)))
			{
				if (pair.State == SignalState.GREEN)
				{
					return time;
				}
				time += pair.Time;
			}
			// The result is -1 when the timeline holds no green at all.
			return -1;
		}

		/// <summary>
		/// Drags with the left button in the program cell of a row from one time of the interstage to another.
		/// </summary>
		private static void Drag(InterstageProgramDataGridView grid, int rowIndex, int fromTime, int toTime, int cycleTime)
		{
			int column = grid.Columns["colProgram_"].Index;
			System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(column, rowIndex, false);
			// The bounds are asked for a rectangle at top 0; only their left and width feed the x
			// mapping, and y is set separately to the cell's middle.
			System.Drawing.RectangleF bounds = grid.Renderer.GetSignalGroupBounds(new System.Drawing.Rectangle(cell.Left, 0, cell.Width, cell.Height));
			int y = cell.Top + cell.Height / 2;
			// Maps a time linearly into the bounds: with a cycle of 6000, 0 lands on the left edge
			// and 3000 in the horizontal middle.
			Func<int, int> x = t => (int)Math.Round(bounds.Left + bounds.Width * t / cycleTime);
			// Down, one move and up are raised by reflection in the order a real left-button drag
			// produces them.
			TestFrame.Invoke(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x(fromTime), y, 0));
			TestFrame.Invoke(grid, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, x(toTime), y, 0));
			TestFrame.Invoke(grid, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x(toTime), y, 0));
		}

		private static void SetIntergreen(TestFrame frame, int clearing, int entering, int time)
		{
			// Replaces the item in matrix 1 directly, with no command, so the change cannot be
			// undone.
			IntergreenMatrix matrix = frame.SignalControl.GetIntergreenMatrix(1);
			matrix.RemoveItem(matrix.GetItem(clearing, entering));
			matrix.AddItem(new IntergreenItem(clearing, entering, time));
		}

		/// <summary>
		/// Four signal groups: 1 and 2 green in stage 1, 3 and 4 green in stage 2; interstage 1 leads from stage 1 to stage 2.
		/// </summary>
		private static TestFrame CreateFrame()
		{
			// Each triple reads as clearing group, entering group and intergreen in seconds: 1 ->
			// 3 5 s, 1 -> 4 4 s, 2 -> 3 6 s, 2 -> 4 3 s. These give the 6 s interstage, with green
			// starts at 6 s for 3 and 4 s for 4.
			return TestFrame.CreateWithTwoStages(PackageType.Full, false, new[] { 1, 3, 5 }, new[] { 1, 4, 4 }, new[] { 2, 3, 6 }, new[] { 2, 4, 3 });
		}
	}
}
