/*
 * Drives the signal program editors through a TestFrame built by CreateFrame. Each test opens a
 * view and edits through its fields, toolbar, context menu or grid editing logic, or runs a
 * command through frame.Do, then checks the resulting programs. Most tests end with frame.Undo,
 * which shows that each change is one undoable step restoring the previous values. Times are in
 * milliseconds, while the NumericUpDown fields show seconds. The helpers States, InterstageTimes
 * and StageDurations flatten programs into arrays, so a whole program can be compared with one
 * Assert.Equal.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// Signal programs and stage programs from MainForm's tree (SignalProgramView, EditStageProgramView,
	/// EditSignalProgramView), their commands and the editing logics of their grids.
	/// </summary>
	public class SignalProgramsTests
	{
		/// <summary>
		/// Add creates program 1 with a 60 s cycle and four signal group programs, one per signal
		/// group of the frame, and puts its editor into the tree. Duplicate then adds program 2 as
		/// a separate object with the same name.
		/// </summary>
		[Fact]
		public void ListAddsCopiesRenamesAndRemovesSignalPrograms()
		{
			using (TestFrame frame = CreateFrame())
			{
				SignalProgramView view = frame.Open<SignalProgramView>();
				// The list grid is read from the view's private field. As the edits below show,
				// column 1 holds the id and column 2 the name.
				ObjectsDataGridView<SignalGroupBasedSignalProgram> grid = TestFrame.Field<ObjectsDataGridView<SignalGroupBasedSignalProgram>>(view, "dataSignalPrograms_");

				frame.ToolbarButton("Add").PerformClick();
				SignalProgram added = Assert.IsType<SignalProgram>(frame.SignalControl.GetSignalProgram(1));
				Assert.Equal(60000, added.CycleTime);
				Assert.Equal(1, added.Intergreens);
				Assert.Equal(4, added.SignalGroupPrograms.Count);
				Assert.NotNull(frame.FindNode<EditSignalProgramView>(1));

				frame.ToolbarButton("Duplicate").PerformClick();
				Assert.NotSame(added, frame.SignalControl.GetSignalProgram(2));
				Assert.Equal(added.Name, frame.SignalControl.GetSignalProgram(2).Name);

				// an id another signal program has is refused, a free one renames
				Assert.False(TestFrame.EditCell(grid, 0, 1, "2", 2));
				// The refused value is discarded and the edit ended before the next EditCell, and
				// program 1 is still the same object.
				grid.CancelEdit();
				grid.EndEdit();
				Assert.Same(added, frame.SignalControl.GetSignalProgram(1));
				// A free id moves the same object to id 7 rather than creating a new program.
				Assert.True(TestFrame.EditCell(grid, 0, 1, "7", 2));
				Assert.Same(added, frame.SignalControl.GetSignalProgram(7));
				Assert.True(TestFrame.EditCell(grid, 0, 2, "Morning", 1));
				Assert.Equal("Morning", added.Name);

				// After the rename, row 1 is program 2, so Delete removes it. Undo brings back
				// both the program and its grid row.
				grid.CurrentCell = grid.Rows[1].Cells[1];
				frame.ToolbarButton("Delete").PerformClick();
				Assert.Null(frame.SignalControl.GetSignalProgram(2));
				frame.Undo();
				Assert.NotNull(frame.SignalControl.GetSignalProgram(2));
				Assert.Equal(2, grid.Rows.Count);
			}
		}

		/// <summary>
		/// At 60 s the stage program has two 6 s interstages, starting at 24 s and 54 s, and two 24
		/// s stages: 24 + 6 + 24 + 6 = 60.
		/// </summary>
		[Fact]
		public void StageProgramStretchesWithItsCycleTimeAndTakesAnOffset()
		{
			using (TestFrame frame = CreateFrame())
			{
				StageProgram program = frame.CreateStageProgram();
				EditStageProgramView view = frame.Open<EditStageProgramView>(1);
				Assert.Equal(new[] { 24000, 24000 }, StageDurations(frame, program));

				// Setting 90 s stores 90000 ms, and the 30 s added go 15 s to each stage (39 s).
				// Interstage 1 stays at 24 s and interstage 2 moves from 54 s to 69 s, so stage 1
				// runs from 75 s across the cycle end to 24 s (15 + 24 = 39).
				TestFrame.Field<NumericUpDown>(view, "numCycleTime_").Value = 90;
				Assert.Equal(90000, program.CycleTime);
				Assert.Equal(new[] { 39000, 39000 }, StageDurations(frame, program));
				Assert.Equal(new[] { 24000, 69000 }, InterstageTimes(program));

				// The offset field is also in seconds: 5 becomes 5000 ms.
				TestFrame.Field<NumericUpDown>(view, "numOffset_").Value = 5;
				Assert.Equal(5000, program.Offset);

				// The two undos revert the offset and then the cycle time, which restores
				// interstage 2 to 54 s.
				frame.Undo();
				frame.Undo();
				Assert.Equal(0, program.Offset);
				Assert.Equal(60000, program.CycleTime);
				Assert.Equal(new[] { 24000, 54000 }, InterstageTimes(program));

				// computed at 2 Hz for 61.5 s: the stages' rounding error is made up tick by tick, the last interstage ends with the cycle
				Assert.True(frame.Do(new ChangeFrequencyOfSignalControlCommand(frame.SignalControl, frame.Form.Configuration, 2)));
				// Once the frequency command is accepted, the program is computed for a 61.5 s
				// cycle. After the two 6 s interstages, the stages get 24.5 s and 25 s. Interstage
				// 1 starts at 24.5 s and interstage 2 at 30.5 + 25 = 55.5 s, ending at 61.5 s.
				SignalProgramCreator creator = new SignalProgramCreator(frame.Form.CommandProcessor, frame.SignalControl, frame.Form.Configuration, frame.Form.UserConfiguration);
				StageProgram halfSeconds = creator.ComputeStageProgram(frame.Open<SignalProgramView>(), new List<Stage>(frame.SignalControl.Stages), null, 3, "1, 2", 61500, true);
				Assert.Equal(new[] { 24500, 55500 }, InterstageTimes(halfSeconds));
			}
		}

		/// <summary>
		/// The area logic moves a whole interstage within a fixed cycle. The stretch logic
		/// lengthens a stage, and with it the cycle.
		/// </summary>
		[Fact]
		public void StageAreasMoveAndStagesStretchInTheGrid()
		{
			using (TestFrame frame = CreateFrame())
			{
				StageProgram program = frame.CreateStageProgram();
				EditStageProgramView view = frame.Open<EditStageProgramView>(1);
				StageProgramDataGridView grid = TestFrame.Field<StageProgramDataGridView>(view, "dataStageProgram_");
				BaseSignalGroupProgram row = program.GetSignalGroupProgram(1);

				// interstage 1 (24 s to 30 s) dragged 5 s later: stage 1 longer, stage 2 shorter
				StageSignalProgramLogic areas = grid.SignalGroupSignalProgramLogic;
				// 26000 lies inside interstage 1 (24 s to 30 s), so BeginEdit chooses Move.
				// Dragging to 31000 shifts the interstage by 5 s to 29 s: stage 1 grows to 29 s,
				// stage 2 (35 s to 54 s) shrinks to 19 s, and the cycle stays 60 s.
				Assert.Equal(EditMode.Move, areas.BeginEdit(26000, row, grid.Style));
				areas.DoEditing(EditMode.Move, 31000, row, grid.Style);
				Assert.True(areas.CommitEditing(EditMode.Move, row, grid.Style, 0));
				Assert.Equal(new[] { 29000, 54000 }, InterstageTimes(program));
				Assert.Equal(60000, program.CycleTime);

				// within stage 1 dragged 10 s to the right: it and the cycle get 10 s longer
				SignalGroupStretchCompressStageProgramLogic stretch = grid.SignalGroupStretchCompressSignalProgramLogic;
				// 30000 now falls in the moved interstage (29 s to 35 s), where no stretch begins,
				// while 10000 lies in stage 1. Dragging from 10 s to 20 s adds 10 s and moves both
				// interstages 10 s later, to 39 s and 64 s in a 70 s cycle.
				Assert.Equal(EditMode.Undefined, stretch.BeginEdit(30000, row, grid.Style));
				Assert.Equal(EditMode.ChangeSize, stretch.BeginEdit(10000, row, grid.Style));
				stretch.DoEditing(EditMode.ChangeSize, 20000, row, grid.Style);
				Assert.True(stretch.CommitEditing(EditMode.ChangeSize, row, grid.Style, 0));
				Assert.Equal(70000, program.CycleTime);
				Assert.Equal(new[] { 39000, 64000 }, InterstageTimes(program));

				// One undo per committed edit returns to the 60 s program.
				frame.Undo();
				frame.Undo();
				Assert.Equal(60000, program.CycleTime);
				Assert.Equal(new[] { 24000, 54000 }, InterstageTimes(program));
			}
		}

		/// <summary>
		/// The stage grid's context menu builds a signal program whose states follow the stages.
		/// Stretching a green in that program lengthens the cycle.
		/// </summary>
		[Fact]
		public void SignalProgramIsCreatedFromTheStageProgramAndItsGreenStretched()
		{
			using (TestFrame frame = CreateFrame())
			{
				StageProgram stageProgram = frame.CreateStageProgram();
				EditStageProgramView stageView = frame.Open<EditStageProgramView>(1);
				// The menu entry builds signal program 2 from stage program 1 and shows its
				// editor. Application.DoEvents processes pending window messages before the result
				// is checked.
				TestFrame.Field<StageProgramDataGridView>(stageView, "dataStageProgram_").ContextMenuStrip.Items["createSignalProgramMenu"].PerformClick();
				Application.DoEvents();

				SignalProgram program = Assert.IsType<SignalProgram>(frame.SignalControl.GetSignalProgram(2));
				Assert.IsType<EditSignalProgramView>(frame.Form.CurrentView);
				// States returns pairs of state and duration. Signal group 1 lasts 24 + 3 + 32 + 1
				// = 60 s, the cycle, and signal group 3 matches the stage program's.
				Assert.Equal(new[] { 2, 24000, 3, 3000, 1, 32000, 4, 1000 }, States(frame, program, 1));
				Assert.Equal(States(frame, stageProgram, 3), States(frame, program, 3));

				// opened from the list, the green of signal group 1 (0 s to 24 s) is stretched by 5 s
				frame.Open<SignalProgramView>();
				EditSignalProgramView view = frame.Open<EditSignalProgramView>(2);
				SignalProgramDataGridView grid = TestFrame.Field<SignalProgramDataGridView>(view, "dataSignalProgram_");
				Assert.Equal(4, grid.Rows.Count);
				SignalGroupStretchCompressSignalProgramLogic stretch = grid.SignalGroupStretchCompressSignalProgramLogic;
				BaseSignalGroupProgram row = program.GetSignalGroupProgram(1);
				// Dragging from 10 s to 15 s inside the green adds 5 s: the first duration becomes
				// 29 s and the cycle 65 s, which the cycle time field shows as 65 seconds.
				Assert.Equal(EditMode.ChangeSize, stretch.BeginEdit(10000, row, grid.Style));
				stretch.DoEditing(EditMode.ChangeSize, 15000, row, grid.Style);
				Assert.True(stretch.CommitEditing(EditMode.ChangeSize, row, grid.Style, 0));
				Assert.Equal(65000, program.CycleTime);
				Assert.Equal(new[] { 2, 29000, 3, 3000, 1, 32000, 4, 1000 }, States(frame, program, 1));
				Assert.Equal(65m, TestFrame.Field<NumericUpDown>(view, "numCycleTime_").Value);

				// A single undo reverts the stretch in both the cycle time and the states.
				frame.Undo();
				Assert.Equal(60000, program.CycleTime);
				Assert.Equal(new[] { 2, 24000, 3, 3000, 1, 32000, 4, 1000 }, States(frame, program, 1));
			}
		}

		/// <summary>
		/// The lower bound for the cycle is 6 + 6 + 3 + 3 = 18 s. A request for 17 s is refused and
		/// leaves the cycle unchanged, while 18 s leaves both stages at 3 s.
		/// </summary>
		[Fact]
		public void StageProgramCycleTimeKeepsTheMinimalStagesAndRefusesLess()
		{
			using (TestFrame frame = CreateFrame())
			{
				StageProgram program = frame.CreateStageProgram();

				// 2 interstages of 6 s and 2 stages of at least 3 s (StageProgram.ShortenToMinimum): 18 s at least
				Assert.False(frame.Do(new ChangeNumCycleTimeInStageProgramCommand(frame.Form.Configuration, frame.SignalControl, 1, 17000)));
				Assert.Equal(60000, program.CycleTime);
				Assert.True(frame.Do(new ChangeNumCycleTimeInStageProgramCommand(frame.Form.Configuration, frame.SignalControl, 1, 18000)));
				Assert.Equal(new[] { 3000, 3000 }, StageDurations(frame, program));

				// Undo restores both the cycle time and the stage durations it shortened.
				frame.Undo();
				Assert.Equal(60000, program.CycleTime);
				Assert.Equal(new[] { 24000, 24000 }, StageDurations(frame, program));
			}
		}

		[Fact]
		public void GridEditsKeepStatesAndStagesWithinTheirLimits()
		{
			using (TestFrame frame = CreateFrame())
			{
				StageProgram stageProgram = frame.CreateStageProgram();
				EditStageProgramView stageView = frame.Open<EditStageProgramView>(1);
				StageProgramDataGridView stageGrid = TestFrame.Field<StageProgramDataGridView>(stageView, "dataStageProgram_");

				// interstage 1 dragged 40 s later stops where stage 2 (30 s to 54 s) keeps a second
				StageSignalProgramLogic areas = stageGrid.SignalGroupSignalProgramLogic;
				// The drag from 26 s to 66 s asks for 40 s, but stage 2 must keep 1 s before
				// interstage 2 at 54 s. Interstage 1 therefore only reaches 47 s, and it ends at
				// 53 s.
				areas.BeginEdit(26000, stageProgram.GetSignalGroupProgram(1), stageGrid.Style);
				areas.DoEditing(EditMode.Move, 66000, stageProgram.GetSignalGroupProgram(1), stageGrid.Style);
				Assert.True(areas.CommitEditing(EditMode.Move, stageProgram.GetSignalGroupProgram(1), stageGrid.Style, 0));
				Assert.Equal(new[] { 47000, 54000 }, InterstageTimes(stageProgram));

				stageGrid.ContextMenuStrip.Items["createSignalProgramMenu"].PerformClick();
				Application.DoEvents();
				// The created program follows the moved interstage, with green 47 s and red 9 s:
				// 47 + 3 + 9 + 1 = 60.
				SignalProgram program = (SignalProgram)frame.SignalControl.GetSignalProgram(2);
				// The editor is taken from the form's current view, which the menu entry switched
				// to.
				SignalProgramDataGridView grid = TestFrame.Field<SignalProgramDataGridView>(frame.Form.CurrentView, "dataSignalProgram_");
				BaseSignalGroupProgram row = program.GetSignalGroupProgram(1);
				Assert.Equal(new[] { 2, 47000, 3, 3000, 1, 9000, 4, 1000 }, States(frame, program, 1));

				// the end of the green of signal group 1 dragged 20 s later: red keeps a second
				SignalGroupSignalProgramLogic states = grid.SignalGroupSignalProgramLogic;
				// 47000 is the end of the green, so the states logic resizes there. The 20 s drag
				// is cut to 8 s: the red shrinks from 9 s to 1 s, and the cycle stays 60 s (55 + 3
				// + 1 + 1).
				Assert.Equal(EditMode.ChangeSize, states.BeginEdit(47000, row, grid.Style));
				states.DoEditing(EditMode.ChangeSize, 67000, row, grid.Style);
				Assert.True(states.CommitEditing(EditMode.ChangeSize, row, grid.Style, 0));
				Assert.Equal(new[] { 2, 55000, 3, 3000, 1, 1000, 4, 1000 }, States(frame, program, 1));
				Assert.Equal(60000, program.CycleTime);

				// no stretching where a signal group shows a fixed state (amber of signal group 1), no compression below minimum times
				SignalGroupStretchCompressSignalProgramLogic stretch = grid.SignalGroupStretchCompressSignalProgramLogic;
				// 56000 lies in the amber (55 s to 58 s), and 20000 lies in the green. From the
				// green, a 15 s compression is allowed but 16 s is not. CancelEditing then ends
				// the begun edit without a change.
				Assert.Equal(EditMode.Undefined, stretch.BeginEdit(56000, row, grid.Style));
				Assert.Equal(EditMode.ChangeSize, stretch.BeginEdit(20000, row, grid.Style));
				Assert.False(stretch.IsEditModeAllowed(EditMode.ChangeSize, row, -16000, false, grid.Style));
				Assert.True(stretch.IsEditModeAllowed(EditMode.ChangeSize, row, -15000, false, grid.Style));
				stretch.CancelEditing(EditMode.ChangeSize, row, grid.Style);

				// changed states must fill the cycle
				List<EditItem> items = new List<EditItem>();
				// The unchanged states still sum to 60000 ms, so a command that gives them a 61000
				// ms cycle is refused.
				items.Add(new EditItem(1, row.SignalStates, row.SignalStates));
				Assert.False(frame.Do(new ChangeSignalGroupProgramsCommand(frame.Form.Configuration, frame.SignalControl, 2, 61000, items)));
			}
		}

		/// <summary>
		/// A context menu entry adds a second green inside the red at the clicked time, and
		/// unticking it removes the green nearest the click. The row's error text follows the
		/// intergreen check.
		/// </summary>
		[Fact]
		public void SecondGreenTimeIsAddedInTheRedAtTheClickAndRemoved()
		{
			using (TestFrame frame = CreateFrame())
			{
				frame.CreateStageProgram();
				EditStageProgramView stageView = frame.Open<EditStageProgramView>(1);
				TestFrame.Field<StageProgramDataGridView>(stageView, "dataStageProgram_").ContextMenuStrip.Items["createSignalProgramMenu"].PerformClick();
				Application.DoEvents();
				EditSignalProgramView view = (EditSignalProgramView)frame.Form.CurrentView;
				// Setting the cycle to 70 s lengthens the states of signal group 2 to the single
				// array below.
				TestFrame.Field<NumericUpDown>(view, "numCycleTime_").Value = 70;
				SignalProgram program = (SignalProgram)frame.SignalControl.GetSignalProgram(2);
				SignalProgramDataGridView grid = TestFrame.Field<SignalProgramDataGridView>(view, "dataSignalProgram_");
				ToolStripMenuItem entry = (ToolStripMenuItem)grid.ContextMenuStrip.Items["secondGreenTimeMenu"];

				// K2: green 58 s to 24 s, red 27 s to 57 s; K3 and K4 green until 54 s
				int[] single = { 2, 36000, 3, 3000, 1, 30000, 4, 1000 };
				// The second green splits the red: red 27 s to 39 s, then 1 s, green 40 s to 45 s,
				// 3 s, red 48 s to 57 s and 1 s, still 70 s in total.
				int[] twice = { 2, 36000, 3, 3000, 1, 12000, 4, 1000, 2, 5000, 3, 3000, 1, 9000, 4, 1000 };
				Assert.Equal(single, States(frame, program, 2));
				Assert.Equal(string.Empty, grid.Rows[1].ErrorText);

				// right-clicked at 40 s of its red and ticked: green 40 s to 45 s, against the intergreens to K3 and K4
				RightClick(grid, 1, 40000);
				entry.PerformClick();
				Assert.Equal(twice, States(frame, program, 2));
				Assert.True(entry.Checked);
				// The row's first state column reads 45000, and the error text reports the
				// intergreen violated by the new green.
				Assert.Equal(45000, grid.Rows[1].Cells["colSignalState1_"].Value);
				Assert.Equal("Intergreen violated.", grid.Rows[1].ErrorText);

				// Undo and Redo each switch between the two state arrays.
				frame.Undo();
				Assert.Equal(single, States(frame, program, 2));
				frame.Redo();
				Assert.Equal(twice, States(frame, program, 2));

				// the menu opens on K2 with the entry ticked; unticked in the red at 50 s, the green nearest to it goes
				grid = TestFrame.Field<SignalProgramDataGridView>(frame.Form.CurrentView, "dataSignalProgram_");
				RightClick(grid, 1, 50000);
				// The tick is set as the opened menu shows it, so this click removes the green
				// nearest 50 s and clears the row's error text.
				entry.Checked = true;
				entry.PerformClick();
				Assert.Equal(single, States(frame, program, 2));
				Assert.False(entry.Checked);
				Assert.Equal(string.Empty, grid.Rows[1].ErrorText);
			}
		}

		/// <summary>
		/// Presses the right mouse button in the program cell of a row at a time of the program.
		/// </summary>
		private static void RightClick(SignalProgramDataGridView grid, int row, int time)
		{
			// Column 3 holds the program cells. x walks from the cell's left edge one pixel at a
			// time until PositionToMilliSecond reaches the time, so the click lands on the first
			// pixel at or after it.
			DataGridViewColumn column = grid.Columns[3];
			Rectangle bounds = grid.GetCellDisplayRectangle(column.Index, row, false);
			SignalGroupProgramCell cell = (SignalGroupProgramCell)grid.Rows[row].Cells[column.Index];
			int x = 0;
			while (cell.PositionToMilliSecond(x, grid.Style.SignalProgram.CycleTime, true) < time)
			{
				x++;
			}
			// OnMouseDown is invoked through TestFrame.Invoke, with x added to the cell's left
			// edge and y at the cell's vertical middle.
			TestFrame.Invoke(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, bounds.Left + x, bounds.Top + bounds.Height / 2, 0));
		}

		/// <summary>
		/// Flattens the states computed from the group's commands, using the state sequence the
		/// configuration gives for its signal sequence, into state and time pairs. In the programs
		/// above, the times sum to the cycle.
		/// </summary>
		private static int[] States(TestFrame frame, SignalGroupBasedSignalProgram program, int signalGroup)
		{
			BaseSignalGroupProgram sgp = program.GetSignalGroupProgram(signalGroup);
			List<int> values = new List<int>();
			foreach (SignalStatePair pair in sgp.ComputeStatesFromCommands(frame.Form.Configuration.GetSignalStateSequence(sgp.SignalSequence)))
			{
				values.Add(pair.State);
				values.Add(pair.Time);
			}
			return values.ToArray();
		}

		/// <summary>
		/// Collects each interstage's Time in the order of Interstages. The tests above read it as
		/// the start within the cycle, for example 24000 and 54000 at 60 s.
		/// </summary>
		private static int[] InterstageTimes(StageProgram program)
		{
			List<int> times = new List<int>();
			foreach (SignalStatePair pair in program.Interstages)
			{
				times.Add(pair.Time);
			}
			return times.ToArray();
		}

		/// <summary>
		/// The durations of stage 2 (after interstage 1) and stage 1 (after interstage 2).
		/// </summary>
		private static int[] StageDurations(TestFrame frame, StageProgram program)
		{
			// Keys 1 and 2 must both be present, or the indexer throws KeyNotFoundException.
			Dictionary<int, int> durations = program.GetStageDuration(frame.SignalControl);
			return new[] { durations[1], durations[2] };
		}

		/// <summary>
		/// Four signal groups: 1 and 2 green in stage 1, 3 and 4 green in stage 2; interstages 1 (1->2) and 2 (2->1).
		/// </summary>
		private static TestFrame CreateFrame()
		{
			// Each test builds a fresh frame, so no program or undo step carries over between
			// tests.
			return TestFrame.CreateWithTwoStages(PackageType.Full, true,
				new[] { 1, 3, 5 }, new[] { 1, 4, 4 }, new[] { 2, 3, 6 }, new[] { 2, 4, 3 }, new[] { 3, 1, 5 }, new[] { 3, 2, 4 }, new[] { 4, 1, 6 }, new[] { 4, 2, 3 });
		}
	}
}
