/*
 * xUnit tests that open the signal control, signal groups, single signal group and detectors views
 * in a TestFrame and act on their grids, toolbar buttons and controls. They then check both the
 * SignalControl model and the tree nodes. Grid cells are edited through TestFrame.EditCell, and
 * toolbar buttons are pressed by their caption. Most tests then take the changes back with
 * frame.Undo, newest first, and check the earlier state. FrameWithSignalGroups builds most
 * starting states by pressing Add, so ids start at 1 and default names look like 'Signal group 2'.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// The signal control, signal groups and detectors views from MainForm's tree.
	/// </summary>
	public class SignalGroupsTests
	{
		[Fact]
		public void SignalGroupsAreAddedRenamedCopiedAndRemovedUndoably()
		{
			using (TestFrame frame = new TestFrame(PackageType.Full))
			{
				SignalGroupsView view = frame.Open<SignalGroupsView>();
				ObjectsDataGridView<SignalGroup> grid = TestFrame.FindControl<ObjectsDataGridView<SignalGroup>>(view);
				for (int i = 0; i < 3; i++)
				{
					frame.ToolbarButton("Add").PerformClick();
				}
				Assert.Equal(new[] { 1, 2, 3 }, TestFrame.Ids(frame.SignalControl.SignalGroups));
				Assert.Equal("Signal group 2", frame.SignalControl.GetSignalGroup(2).Name);

				// Row 1 is group 2 and column 2 holds its name; the tree node shows 'id: name'.
				TestFrame.EditCell(grid, 1, 2, "West", 1);
				Assert.Equal("West", frame.SignalControl.GetSignalGroup(2).Name);
				Assert.Equal("2: West", frame.FindNode<EditSignalGroupView>(2).Text);

				grid.CurrentCell = grid.Rows[1].Cells[1];
				// Duplicate copies the name into a new group under the next free id, 4.
				frame.ToolbarButton("Duplicate").PerformClick();
				Assert.Equal("West", frame.SignalControl.GetSignalGroup(4).Name);

				grid.CurrentCell = grid.Rows[0].Cells[1];
				// Deleting row 0 removes group 1 together with its tree node.
				frame.ToolbarButton("Delete").PerformClick();
				Assert.Equal(new[] { 2, 3, 4 }, TestFrame.Ids(frame.SignalControl.SignalGroups));
				Assert.Null(frame.FindNode<EditSignalGroupView>(1));

				// Undo restores the group, its node and its grid row; Redo removes them again, and
				// the grid is back to three rows.
				frame.Undo();
				Assert.Equal(new[] { 1, 2, 3, 4 }, TestFrame.Ids(frame.SignalControl.SignalGroups));
				Assert.NotNull(frame.FindNode<EditSignalGroupView>(1));
				Assert.Equal(4, grid.Rows.Count);
				frame.Redo();
				Assert.Null(frame.SignalControl.GetSignalGroup(1));
				Assert.Equal(3, grid.Rows.Count);
			}
		}

		[Fact]
		public void DeletingAMiddleRowLeavesTheGridShowingTheRemainingSignalGroups()
		{
			using (TestFrame frame = FrameWithSignalGroups(PackageType.Full, 5))
			{
				ObjectsDataGridView<SignalGroup> grid = TestFrame.FindControl<ObjectsDataGridView<SignalGroup>>(frame.Open<SignalGroupsView>());
				// Rows shift after a delete: once group 2 is gone, row 2 holds group 4, which the
				// Delete key then removes.
				grid.CurrentCell = grid.Rows[1].Cells[1];
				frame.ToolbarButton("Delete").PerformClick();
				grid.CurrentCell = grid.Rows[2].Cells[1];
				TestFrame.Invoke(grid, "OnKeyDown", new KeyEventArgs(Keys.Delete));
				Assert.Equal(new[] { 1, 3, 5 }, TestFrame.Ids(frame.SignalControl.SignalGroups));
				Assert.Equal(new object[] { 1, 3, 5 }, GridIds(grid));

				grid.CurrentCell = grid.Rows[2].Cells[1];
				// Duplicating group 5 takes the lowest free id, 2. The new row is appended at the
				// end rather than sorted in.
				frame.ToolbarButton("Duplicate").PerformClick();
				Assert.Equal(new object[] { 1, 3, 5, 2 }, GridIds(grid));
				// The first undo removes the copy; the second restores group 4, which returns to
				// its place between 3 and 5.
				frame.Undo();
				frame.Undo();
				Assert.Equal(new object[] { 1, 3, 4, 5 }, GridIds(grid));
			}
		}

		[Fact]
		public void SignalControlViewChangesThePropertiesUndoably()
		{
			using (TestFrame frame = new TestFrame(PackageType.Full | PackageType.Epics))
			{
				SignalControlView view = frame.Open<SignalControlView>();
				SignalControl signalControl = frame.SignalControl;
				NumericUpDown frequency = TestFrame.Field<NumericUpDown>(view, "numFrequency_");
				// Leaving an unchanged control must not create an undo step.
				TestFrame.Invoke(frequency, "OnLeave", EventArgs.Empty);
				Assert.False(frame.Form.CommandProcessor.CanUndo());
				TextBox name = TestFrame.Field<TextBox>(view, "txtName_");
				name.Text = "Junction 7";
				TestFrame.Invoke(name, "OnLeave", EventArgs.Empty);
				// The frequency is written into both the signal control and the form's
				// configuration.
				frequency.Value = 4;
				TestFrame.Invoke(frequency, "OnLeave", EventArgs.Empty);
				// The combo box and the time horizon take effect without leaving the control,
				// since the five undo steps below include them.
				TestFrame.Field<ComboBox>(view, "cmbEpicsLogLevel_").SelectedIndex = 3;
				// The horizon is entered in seconds and stored in milliseconds: 60 becomes 60000.
				TestFrame.Field<NumericUpDown>(view, "numEpicsTimeHorizon_").Value = 60;
				TestFrame.Invoke(TestFrame.Field<CheckBox>(view, "chkMinDurations_"), "OnClick", EventArgs.Empty);

				Assert.Equal("Junction 7", signalControl.Name);
				Assert.Equal(4, signalControl.Frequency);
				Assert.Equal(4, frame.Form.Configuration.Frequency);
				Assert.Equal(3, signalControl.EpicsLogLevel);
				Assert.Equal(60000, signalControl.EpicsTimeHorizon);
				Assert.True(signalControl.InterstagesUsingMinDurations);

				// The five steps are the name, the frequency, the log level, the time horizon and
				// the minimum durations check box.
				for (int i = 0; i < 5; i++)
				{
					frame.Undo();
				}
				Assert.Equal(string.Empty, name.Text);
				Assert.Equal(1, frame.Form.Configuration.Frequency);
				Assert.Equal(1, signalControl.Frequency);
				Assert.Equal(0, signalControl.EpicsLogLevel);
				Assert.Equal(100000, signalControl.EpicsTimeHorizon);
				Assert.False(signalControl.InterstagesUsingMinDurations);
			}
		}

		[Fact]
		public void GridRefusesAnEmptyOrDuplicateSignalGroupId()
		{
			using (TestFrame frame = FrameWithSignalGroups(PackageType.Full, 3))
			{
				ObjectsDataGridView<SignalGroup> grid = TestFrame.FindControl<ObjectsDataGridView<SignalGroup>>(frame.Open<SignalGroupsView>());
				// Each row pairs an entered id with the expected row error: an empty text is not a
				// number, and 3 already belongs to another group.
				string[,] refused = { { "", "The id should be a number." }, { "3", "The id should be unique." } };
				for (int i = 0; i < refused.GetLength(0); i++)
				{
					TestFrame.EditCell(grid, 0, 1, refused[i, 0], 2);
					// On refusal the current cell stays in the id column.
					Assert.Equal(1, grid.CurrentCell.ColumnIndex);
					Assert.Equal(refused[i, 1], grid.Rows[0].ErrorText);
					// Cancelling and ending the edit restores the grid before the next attempt.
					grid.CancelEdit();
					grid.EndEdit();
				}
				Assert.Equal(new[] { 1, 2, 3 }, TestFrame.Ids(frame.SignalControl.SignalGroups));
			}
		}

		[Fact]
		public void RenamingAndRemovingASignalGroupCarryItsReferencesUndoably()
		{
			using (TestFrame frame = FrameWithSignalGroups(PackageType.Full, 0))
			{
				SignalControl signalControl = frame.SignalControl;
				SignalProgram program = signalControl.AddSignalProgram(1);
				program.CycleTime = 60000;
				Stage stage = signalControl.AddStage(1);
				ObjectsDataGridView<SignalGroup> grid = TestFrame.FindControl<ObjectsDataGridView<SignalGroup>>(frame.Open<SignalGroupsView>());
				// Each Add also creates a signal group program in the existing program 1, which
				// the later rename and delete have to carry along.
				frame.ToolbarButton("Add").PerformClick();
				frame.ToolbarButton("Add").PerformClick();
				Assert.NotNull(program.GetSignalGroupProgram(2));
				// Activations and intergreens are set directly on the model and add no undo steps,
				// so the two undos below reach only the delete and the rename.
				stage.AddSignalGroupActivation(1, StageActivation.On);
				stage.AddSignalGroupActivation(2, StageActivation.Off);
				IntergreenMatrix matrix = signalControl.AddIntergreenMatrix(1);
				matrix.AddItem(new IntergreenItem(1, 2, 4000));
				matrix.AddItem(new IntergreenItem(2, 1, 3000));

				// Group 2 gets id 5; its activation, its intergreen and its program follow the new
				// id.
				TestFrame.EditCell(grid, 1, 1, "5", 2);
				Assert.Equal(StageActivation.Off, stage.GetSignalGroupActivation(5));
				Assert.Equal(4000, matrix.GetItem(1, 5).Time);
				Assert.NotNull(program.GetSignalGroupProgram(5));

				grid.CurrentCell = grid.Rows[0].Cells[1];
				// Deleting group 1 drops its activation, both intergreens (each names group 1 as
				// clearing or entering group) and its program.
				frame.ToolbarButton("Delete").PerformClick();
				Assert.False(stage.GetSignalGroupActivations().ContainsKey(1));
				Assert.Empty(matrix.Items);
				Assert.Null(program.GetSignalGroupProgram(1));

				// The undo puts the intergreens back in their earlier order.
				frame.Undo();
				Assert.Equal(StageActivation.On, stage.GetSignalGroupActivation(1));
				Assert.Equal(new[] { 4000, 3000 }, new[] { matrix.Items[0].Time, matrix.Items[1].Time });
				Assert.NotNull(program.GetSignalGroupProgram(1));
				// The second undo takes back the rename, so id 2 holds the Off activation and the
				// 3 s intergreen again.
				frame.Undo();
				Assert.Equal(StageActivation.Off, stage.GetSignalGroupActivation(2));
				Assert.Equal(3000, matrix.GetItem(2, 1).Time);
			}
		}

		[Fact]
		public void EditSignalGroupViewChangesSequenceAndMinimumGreenUndoably()
		{
			using (TestFrame frame = FrameWithSignalGroups(PackageType.Full, 1))
			{
				SignalGroup signalGroup = frame.SignalControl.GetSignalGroup(1);
				EditSignalGroupView view = frame.Open<EditSignalGroupView>(1);
				ComboBox sequences = TestFrame.Field<ComboBox>(view, "cmbDefaultSignalSequence_");
				sequences.SelectedIndex = sequences.Items.IndexOf(SignalStateSequence.VISUM_DEFAULT);
				// The sequence change is checked only after pending messages have been processed.
				Application.DoEvents();
				Assert.Equal(SignalStateSequence.VISUM_DEFAULT, signalGroup.DefaultSignalSequence);
				DataGridView durations = TestFrame.Field<DataGridView>(view, "dataDefaultDurations_");
				// The durations grid has 3 columns for VISUM_DEFAULT, against 4 for GERMANY_CAR.
				Assert.Equal(3, durations.Columns.Count);

				// The green length is entered in seconds: 12 becomes 12000 ms in the VISUM_DEFAULT
				// sequence.
				TestFrame.EditCell(durations, 0, 1, "12", 0);
				SignalStateSequence sequence = frame.Form.Configuration.GetSignalStateSequence(SignalStateSequence.VISUM_DEFAULT);
				Assert.Equal(12000, signalGroup.GetDefaultSignalStateLength(SignalState.GREEN, sequence));

				frame.Undo();
				Assert.Equal(5000, signalGroup.GetDefaultSignalStateLength(SignalState.GREEN, sequence));
				frame.Undo();
				Assert.Equal(SignalStateSequence.GERMANY_CAR, signalGroup.DefaultSignalSequence);
				// The grid is read from the current view, which shows GERMANY_CAR's four columns
				// again.
				Assert.Equal(4, TestFrame.Field<DataGridView>(frame.Form.CurrentView, "dataDefaultDurations_").Columns.Count);
			}
		}

		[Fact]
		public void SignalGroupsViewEditsEpicsControlAndTheStageProgramsMinimumRed()
		{
			using (TestFrame frame = FrameWithSignalGroups(PackageType.Epics, 1))
			{
				StageProgram program = frame.SignalControl.AddStageProgram(10);
				program.CycleTime = 60000;
				// Initializing stage program 10 gives it an EPICS parameter for group 1, which the
				// minimum red edit below changes.
				program.Initialize(frame.SignalControl, frame.Form.Configuration, frame.Form.UserConfiguration);
				frame.Open<SignalControlView>();
				ObjectsDataGridView<SignalGroup> grid = TestFrame.FindControl<ObjectsDataGridView<SignalGroup>>(frame.Open<SignalGroupsView>());

				// A click in column 4 of row 0 turns EPICS control off for group 1. Column 6 holds
				// the stage program's minimum red in seconds, so 7 becomes 7000.
				TestFrame.Invoke(grid, "OnCellClick", new DataGridViewCellEventArgs(4, 0));
				TestFrame.EditCell(grid, 0, 6, "7", 7);
				Assert.False(frame.SignalControl.GetSignalGroup(1).UnderEpicsControl);
				Assert.Equal(7000, program.GetEpicsSignalGroupParameter(1).EpicsMinRed);
				// The two undos restore the control flag and the minimum red of 0.
				frame.Undo();
				frame.Undo();
				Assert.True(frame.SignalControl.GetSignalGroup(1).UnderEpicsControl);
				Assert.Equal(0, program.GetEpicsSignalGroupParameter(1).EpicsMinRed);
			}
		}

		[Fact]
		public void DetectorsAreAddedRenamedCopiedAndRemoved()
		{
			using (TestFrame frame = new TestFrame(PackageType.Epics))
			{
				ObjectsDataGridView<Detector> grid = TestFrame.FindControl<ObjectsDataGridView<Detector>>(frame.Open<DetectorsView>());
				frame.ToolbarButton("Add").PerformClick();
				frame.ToolbarButton("Add").PerformClick();
				TestFrame.EditCell(grid, 1, 2, "Loop north", 3);
				// Changing row 0's id from 1 to 7 keeps its default name.
				TestFrame.EditCell(grid, 0, 1, "7", 2);
				Assert.Equal("Loop north", frame.SignalControl.GetDetector(2).Name);
				Assert.Equal("Detector 1", frame.SignalControl.GetDetector(7).Name);

				grid.CurrentCell = grid.Rows[1].Cells[1];
				// The copy of 'Loop north' takes id 1, the lowest one free after the id change.
				frame.ToolbarButton("Duplicate").PerformClick();
				Assert.Equal("Loop north", frame.SignalControl.GetDetector(1).Name);
				grid.CurrentCell = grid.Rows[0].Cells[1];
				// Row 0 still holds detector 7, so this delete removes it and two detectors
				// remain.
				frame.ToolbarButton("Delete").PerformClick();
				Assert.Null(frame.SignalControl.GetDetector(7));
				Assert.Equal(2, frame.SignalControl.Detectors.Count);
			}
		}

		private static object[] GridIds(DataGridView grid)
		{
			// Column 1 holds the id; the new-row placeholder, if there is one, is skipped.
			return grid.Rows.Cast<DataGridViewRow>().Where(row => !row.IsNewRow).Select(row => row.Cells[1].Value).ToArray();
		}

		private static TestFrame FrameWithSignalGroups(PackageType packages, int count)
		{
			// The frame is returned with the signal groups view open and must be disposed by the
			// caller; a count of 0 adds no group.
			TestFrame frame = new TestFrame(packages);
			frame.Open<SignalGroupsView>();
			for (int id = 1; id <= count; id++)
			{
				frame.ToolbarButton("Add").PerformClick();
			}
			return frame;
		}
	}
}
