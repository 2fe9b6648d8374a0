using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// Issue 4: the signal control, signal groups and detectors views from MainForm's tree.
	/// </summary>
	public class SignalGroupsTests
	{
		[Fact]
		public void SignalGroupsAreAddedRenamedCopiedAndRemovedUndoably()
		{
			using (TestFrame frame = new TestFrame(PackageType.Full))
			{
				SignalGroupsView view = frame.Open<SignalGroupsView>();
				ObjectsDataGridView<SignalGroup> grid = Find<ObjectsDataGridView<SignalGroup>>(view);
				for (int i = 0; i < 3; i++)
				{
					Button(frame, "Add").PerformClick();
				}
				Assert.Equal(new[] { 1, 2, 3 }, Ids(frame.SignalControl.SignalGroups));
				Assert.Equal("Signal group 2", frame.SignalControl.GetSignalGroup(2).Name);

				EditCell(grid, 1, 2, "West", 1);
				Assert.Equal("West", frame.SignalControl.GetSignalGroup(2).Name);
				Assert.Equal("2: West", frame.FindNode<EditSignalGroupView>(2).Text);

				grid.CurrentCell = grid.Rows[1].Cells[1];
				Button(frame, "Duplicate").PerformClick();
				Assert.Equal("West", frame.SignalControl.GetSignalGroup(4).Name);

				grid.CurrentCell = grid.Rows[0].Cells[1];
				Button(frame, "Delete").PerformClick();
				Assert.Equal(new[] { 2, 3, 4 }, Ids(frame.SignalControl.SignalGroups));
				Assert.Null(frame.FindNode<EditSignalGroupView>(1));

				frame.Undo();
				Assert.Equal(new[] { 1, 2, 3, 4 }, Ids(frame.SignalControl.SignalGroups));
				Assert.NotNull(frame.FindNode<EditSignalGroupView>(1));
				Assert.Equal(4, grid.Rows.Count);
				frame.Redo();
				Assert.Null(frame.SignalControl.GetSignalGroup(1));
				Assert.Equal(3, grid.Rows.Count);
			}
		}

		[Fact]
		public void SignalControlViewChangesThePropertiesUndoably()
		{
			using (TestFrame frame = new TestFrame(PackageType.Full | PackageType.Epics))
			{
				SignalControlView view = frame.Open<SignalControlView>();
				SignalControl signalControl = frame.SignalControl;
				TextBox name = Field<TextBox>(view, "txtName_");
				name.Text = "Junction 7";
				Raise(name, "OnLeave");
				NumericUpDown frequency = Field<NumericUpDown>(view, "numFrequency_");
				frequency.Value = 4;
				Raise(frequency, "OnLeave");
				Field<ComboBox>(view, "cmbEpicsLogLevel_").SelectedIndex = 3;
				Field<NumericUpDown>(view, "numEpicsTimeHorizon_").Value = 60;
				Raise(Field<CheckBox>(view, "chkMinDurations_"), "OnClick");

				Assert.Equal("Junction 7", signalControl.Name);
				Assert.Equal(4, signalControl.Frequency);
				Assert.Equal(4, frame.Form.Configuration.Frequency);
				Assert.Equal(3, signalControl.EpicsLogLevel);
				Assert.Equal(60000, signalControl.EpicsTimeHorizon);
				Assert.True(signalControl.InterstagesUsingMinDurations);

				for (int i = 0; i < 5; i++)
				{
					frame.Undo();
				}
				Assert.Equal(string.Empty, name.Text);
				Assert.Equal(1, frame.Form.Configuration.Frequency);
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
				ObjectsDataGridView<SignalGroup> grid = Find<ObjectsDataGridView<SignalGroup>>(frame.Open<SignalGroupsView>());
				string[,] refused = { { "", "The id should be a number." }, { "3", "The id should be unique." } };
				for (int i = 0; i < refused.GetLength(0); i++)
				{
					EditCell(grid, 0, 1, refused[i, 0], 2);
					Assert.Equal(1, grid.CurrentCell.ColumnIndex);
					Assert.Equal(refused[i, 1], grid.Rows[0].ErrorText);
					grid.CancelEdit();
					grid.EndEdit();
				}
				Assert.Equal(new[] { 1, 2, 3 }, Ids(frame.SignalControl.SignalGroups));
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
				ObjectsDataGridView<SignalGroup> grid = Find<ObjectsDataGridView<SignalGroup>>(frame.Open<SignalGroupsView>());
				Button(frame, "Add").PerformClick();
				Button(frame, "Add").PerformClick();
				Assert.NotNull(program.GetSignalGroupProgram(2));
				stage.AddSignalGroupActivation(1, StageActivation.On);
				stage.AddSignalGroupActivation(2, StageActivation.Off);
				IntergreenMatrix matrix = signalControl.AddIntergreenMatrix(1);
				matrix.AddItem(new IntergreenItem(1, 2, 4000));
				matrix.AddItem(new IntergreenItem(2, 1, 3000));

				EditCell(grid, 1, 1, "5", 2);
				Assert.Equal(StageActivation.Off, stage.GetSignalGroupActivation(5));
				Assert.Equal(4000, matrix.GetItem(1, 5).Time);
				Assert.NotNull(program.GetSignalGroupProgram(5));

				grid.CurrentCell = grid.Rows[0].Cells[1];
				Button(frame, "Delete").PerformClick();
				Assert.False(stage.GetSignalGroupActivations().ContainsKey(1));
				Assert.Empty(matrix.Items);
				Assert.Null(program.GetSignalGroupProgram(1));

				frame.Undo();
				Assert.Equal(StageActivation.On, stage.GetSignalGroupActivation(1));
				Assert.Equal(new[] { 4000, 3000 }, new[] { matrix.Items[0].Time, matrix.Items[1].Time });
				Assert.NotNull(program.GetSignalGroupProgram(1));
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
				ComboBox sequences = Field<ComboBox>(view, "cmbDefaultSignalSequence_");
				sequences.SelectedIndex = sequences.Items.IndexOf(SignalStateSequence.VISUM_DEFAULT);
				Application.DoEvents();
				Assert.Equal(SignalStateSequence.VISUM_DEFAULT, signalGroup.DefaultSignalSequence);
				DataGridView durations = Field<DataGridView>(view, "dataDefaultDurations_");
				Assert.Equal(3, durations.Columns.Count);

				EditCell(durations, 0, 1, "12", 0);
				SignalStateSequence sequence = frame.Form.Configuration.GetSignalStateSequence(SignalStateSequence.VISUM_DEFAULT);
				Assert.Equal(12000, signalGroup.GetDefaultSignalStateLength(SignalState.GREEN, sequence));

				frame.Undo();
				Assert.Equal(5000, signalGroup.GetDefaultSignalStateLength(SignalState.GREEN, sequence));
				frame.Undo();
				Assert.Equal(SignalStateSequence.GERMANY_CAR, signalGroup.DefaultSignalSequence);
				Assert.Equal(4, Field<DataGridView>(frame.Form.CurrentView, "dataDefaultDurations_").Columns.Count);
			}
		}

		[Fact]
		public void SignalGroupsViewEditsEpicsControlAndTheStageProgramsMinimumRed()
		{
			using (TestFrame frame = FrameWithSignalGroups(PackageType.Epics, 1))
			{
				StageProgram program = frame.SignalControl.AddStageProgram(10);
				program.CycleTime = 60000;
				program.Initialize(frame.SignalControl, frame.Form.Configuration, frame.Form.UserConfiguration);
				frame.Open<SignalControlView>();
				ObjectsDataGridView<SignalGroup> grid = Find<ObjectsDataGridView<SignalGroup>>(frame.Open<SignalGroupsView>());

				typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(grid, new object[] { new DataGridViewCellEventArgs(4, 0) });
				EditCell(grid, 0, 6, "7", 7);
				Assert.False(frame.SignalControl.GetSignalGroup(1).UnderEpicsControl);
				Assert.Equal(7000, program.GetEpicsSignalGroupParameter(1).EpicsMinRed);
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
				ObjectsDataGridView<Detector> grid = Find<ObjectsDataGridView<Detector>>(frame.Open<DetectorsView>());
				Button(frame, "Add").PerformClick();
				Button(frame, "Add").PerformClick();
				EditCell(grid, 1, 2, "Loop north", 3);
				EditCell(grid, 0, 1, "7", 2);
				Assert.Equal("Loop north", frame.SignalControl.GetDetector(2).Name);
				Assert.Equal("Detector 1", frame.SignalControl.GetDetector(7).Name);

				grid.CurrentCell = grid.Rows[1].Cells[1];
				Button(frame, "Duplicate").PerformClick();
				Assert.Equal("Loop north", frame.SignalControl.GetDetector(1).Name);
				grid.CurrentCell = grid.Rows[0].Cells[1];
				Button(frame, "Delete").PerformClick();
				Assert.Null(frame.SignalControl.GetDetector(7));
				Assert.Equal(2, frame.SignalControl.Detectors.Count);
			}
		}

		private static TestFrame FrameWithSignalGroups(PackageType packages, int count)
		{
			TestFrame frame = new TestFrame(packages);
			frame.Open<SignalGroupsView>();
			for (int id = 1; id <= count; id++)
			{
				Button(frame, "Add").PerformClick();
			}
			return frame;
		}

		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		private static void Raise(Control control, string method)
		{
			MethodInfo info = null;
			for (Type type = control.GetType(); info == null; type = type.BaseType)
			{
				info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			}
			info.Invoke(control, new object[] { EventArgs.Empty });
			Application.DoEvents();
		}

		private static int[] Ids(IEnumerable<SignalGroup> signalGroups)
		{
			List<int> ids = new List<int>();
			foreach (SignalGroup signalGroup in signalGroups)
			{
				ids.Add(signalGroup.Id);
			}
			return ids.ToArray();
		}

		/// <summary>
		/// Types a text into a cell and leaves it for another cell, as a user does.
		/// </summary>
		private static void EditCell(DataGridView grid, int row, int column, string text, int nextColumn)
		{
			grid.CurrentCell = grid.Rows[row].Cells[column];
			grid.BeginEdit(true);
			grid.EditingControl.Text = text;
			grid.NotifyCurrentCellDirty(true);
			try
			{
				grid.CurrentCell = grid.Rows[row].Cells[nextColumn];
			}
			catch (InvalidOperationException)
			{
				// the cell refused the value
			}
			Application.DoEvents();
		}

		private static ToolStripItem Button(TestFrame frame, string text)
		{
			foreach (Control control in frame.Form.Controls)
			{
				ToolStrip toolStrip = control as ToolStrip;
				if (toolStrip != null && !(toolStrip is MenuStrip))
				{
					foreach (ToolStripItem item in toolStrip.Items)
					{
						if (item.Text == text && item.Visible)
						{
							return item;
						}
					}
				}
			}
			throw new KeyNotFoundException("No toolbar button " + text);
		}

		private static T Find<T>(Control parent) where T : Control
		{
			foreach (Control control in parent.Controls)
			{
				T found = control as T ?? Find<T>(control);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
