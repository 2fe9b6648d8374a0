using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// Issue 11: the public-transport calling points and calling-point pairs, and the EPICS stage and BALANCE
	/// parameters of a stage program, from MainForm's tree.
	/// </summary>
	public class EpicsParametersTests
	{
		[Fact]
		public void CallingPointsAreAddedCopiedRenamedAndRemovedUndoably()
		{
			using (TestFrame frame = new TestFrame(PackageType.Epics))
			{
				DataGridView grid = Field<DataGridView>(frame.Open<CallingPointsView>(), "dataCallingPoints_");
				Button(frame, "Add").PerformClick();
				Button(frame, "Duplicate").PerformClick();
				Assert.Equal(new[] { 1, 2 }, frame.SignalControl.CallingPoints.Select(c => c.Id).ToArray());
				Assert.Equal("Calling point 1", frame.SignalControl.GetCallingPoint(2).Name);

				EditCell(grid, 1, 2, "Station", 3);
				EditCell(grid, 1, 1, "7", 3);
				Assert.Equal("Station", frame.SignalControl.GetCallingPoint(7).Name);

				grid.CurrentCell = grid.Rows[0].Cells[1];
				Button(frame, "Delete").PerformClick();
				Assert.Equal(new[] { 7 }, frame.SignalControl.CallingPoints.Select(c => c.Id).ToArray());
				frame.Undo();
				frame.Undo();
				Assert.Equal(new[] { 1, 2 }, frame.SignalControl.CallingPoints.Select(c => c.Id).ToArray());
				Assert.Equal(2, grid.Rows.Count);
			}
		}

		[Fact]
		public void TwoCallingPointsArePairedAsLogInAndLogOffPoint()
		{
			using (TestFrame frame = new TestFrame(PackageType.Epics))
			{
				frame.Open<CallingPointsView>();
				Button(frame, "Add").PerformClick();
				Button(frame, "Add").PerformClick();
				CallingPoint first = frame.SignalControl.GetCallingPoint(1);
				CallingPoint second = frame.SignalControl.GetCallingPoint(2);

				DataGridView grid = Field<DataGridView>(frame.Open<CallingPointPairsView>(), "dataCallingPointPairs_");
				Button(frame, "Add").PerformClick();
				CallingPointPair pair = frame.SignalControl.GetCallingPointPair(1);
				Assert.Contains("at least one log-in point", grid.Rows[0].ErrorText);
				Assert.Equal(Color.Red, frame.FindNode<CallingPointPairsView>(0).ForeColor);

				Choose(grid, 0, 6, first);
				Choose(grid, 0, 7, second);
				Assert.Equal(new BaseObject[] { first }, pair.LogInPoints.ToArray());
				Assert.Equal(new BaseObject[] { second }, pair.LogOffPoints.ToArray());
				Assert.Equal(string.Empty, grid.Rows[0].ErrorText);
				Assert.NotEqual(Color.Red, frame.FindNode<CallingPointPairsView>(0).ForeColor);

				// the pair keeps the calling point when it is renamed
				EditCell(Field<DataGridView>(frame.Open<CallingPointsView>(), "dataCallingPoints_"), 0, 1, "5", 2);
				Assert.Equal(new[] { 5 }, pair.LogInPoints.Select(p => p.Id).ToArray());
				frame.Undo();
				Assert.Equal(new BaseObject[] { first }, pair.LogInPoints.ToArray());
				grid = Field<DataGridView>(frame.Open<CallingPointPairsView>(), "dataCallingPointPairs_");
				Assert.Same(first, grid.Rows[0].Cells[6].Value);
			}
		}

		[Fact]
		public void ASecondLogInColumnTakesAPointAndStaysWhileItHoldsOne()
		{
			using (TestFrame frame = new TestFrame(PackageType.Epics))
			{
				frame.Open<DetectorsView>();
				Button(frame, "Add").PerformClick();
				frame.Open<CallingPointsView>();
				Button(frame, "Add").PerformClick();
				DataGridView grid = Field<DataGridView>(frame.Open<CallingPointPairsView>(), "dataCallingPointPairs_");
				Button(frame, "Add").PerformClick();
				CallingPointPair pair = frame.SignalControl.GetCallingPointPair(1);
				Choose(grid, 0, 6, frame.SignalControl.GetCallingPoint(1));

				grid.ContextMenuStrip.Items["userAddLogInColumn"].PerformClick();
				Assert.Equal(new[] { "Log-in point 1", "Log-in point 2", "Log-off point 1" }, grid.Columns.Cast<DataGridViewColumn>().Skip(6).Select(c => c.HeaderText).ToArray());
				Choose(grid, 0, 7, frame.SignalControl.GetDetector(1));
				Assert.Equal(new[] { "1: Calling point 1", "1: Detector 1" }, pair.LogInPoints.Select(p => p.ToString()).OrderBy(t => t).ToArray());

				Invoke(grid.ContextMenuStrip, "OnOpened", EventArgs.Empty);
				Assert.False(grid.ContextMenuStrip.Items["userDeleteLogInColumn"].Enabled);
				Choose(grid, 0, 7, DBNull.Value);
				Invoke(grid.ContextMenuStrip, "OnOpened", EventArgs.Empty);
				Assert.True(grid.ContextMenuStrip.Items["userDeleteLogInColumn"].Enabled);
				Assert.Equal(1, pair.LogInPoints.Count);
			}
		}

		[Fact]
		public void EpicsStageParameterIsEditedResetAndAnInterstageActivated()
		{
			using (TestFrame frame = CreateFrameWithStageProgram())
			{
				StageProgram program = (StageProgram)frame.SignalControl.GetSignalProgram(1);
				EpicsStageParametersView view = frame.Open<EpicsStageParametersView>(1);
				DataGridView grid = Field<DataGridView>(view, "dataEpicsStageParameters_");
				Assert.Equal(2, grid.Rows.Count);

				EditCell(grid, 0, 6, "40", 7);
				Assert.Equal(40000, program.GetEpicsStageParameter(1).MaximumLength);

				using (new YesAnswerer())
				{
					ResetColumn(grid, 6);
				}
				Assert.Equal(0, program.GetEpicsStageParameter(1).MaximumLength);
				Assert.Equal(0, grid.Rows[0].Cells[6].Value);
				frame.Undo();
				Assert.Equal(40000, program.GetEpicsStageParameter(1).MaximumLength);

				DataGridView interstages = Field<DataGridView>(frame.Form.CurrentView, "dataEpicsActiveInterstages_");
				ClickCell(interstages, 0, 3);
				Assert.True(program.GetInterstageActivation(1));
				Assert.Contains("leading out of stage 2", interstages.Rows[0].ErrorText);
				frame.Undo();
				Assert.False(program.GetInterstageActivation(1));
			}
		}

		[Fact]
		public void BalanceParametersAreEditedAndAnInterstageRemovedAndAddedAgain()
		{
			using (TestFrame frame = CreateFrameWithStageProgram())
			{
				StageProgram program = (StageProgram)frame.SignalControl.GetSignalProgram(1);
				BalanceParametersView view = frame.Open<BalanceParametersView>(1);
				DataGridView signalGroups = Field<DataGridView>(view, "dataBalanceSignalGroupParameters_");
				DataGridView interstages = Field<DataGridView>(view, "dataBalanceInterstageParameters_");
				Assert.Equal(new[] { 1, 2 }, program.BalanceInterstageParameters.Select(p => p.Id).OrderBy(i => i).ToArray());

				EditCell(signalGroups, 0, 5, "70", 6);
				Assert.Equal(70000, program.GetBalanceSignalGroupParameter(1).BalMaxGreen);
				Assert.Contains("Maximum Green must be <= the cycle time.", signalGroups.Rows[0].ErrorText);

				interstages.CurrentCell = interstages.Rows[1].Cells[4];
				int removed = ((BalanceInterstageParameter)interstages.Rows[1].Cells[0].Value).Id;
				Button(frame, "Delete").PerformClick();
				Assert.Null(program.GetBalanceInterstageParameter(removed));
				Assert.Equal(1, interstages.Rows.Count);

				Button(frame, "Add").PerformClick();
				Assert.NotNull(program.GetBalanceInterstageParameter(removed));
				Assert.Equal(2, interstages.Rows.Count);
				frame.Undo();
				Assert.Null(program.GetBalanceInterstageParameter(removed));
			}
		}

		[Fact]
		public void GridsRefuseANonIntegerAndADuplicateOriginalStart()
		{
			using (TestFrame frame = CreateFrameWithStageProgram())
			{
				StageProgram program = (StageProgram)frame.SignalControl.GetSignalProgram(1);
				DataGridView stages = Field<DataGridView>(frame.Open<EpicsStageParametersView>(1), "dataEpicsStageParameters_");
				EditCell(stages, 0, 5, "4x", 6);
				Assert.Equal(5, stages.CurrentCell.ColumnIndex);
				Assert.Equal("Minimum Length must be an integer.", stages.Rows[0].ErrorText);
				stages.CancelEdit();
				stages.EndEdit();

				DataGridView interstages = Field<DataGridView>(frame.Open<BalanceParametersView>(1), "dataBalanceInterstageParameters_");
				BalanceInterstageParameter first = (BalanceInterstageParameter)interstages.Rows[0].Cells[0].Value;
				BalanceInterstageParameter second = (BalanceInterstageParameter)interstages.Rows[1].Cells[0].Value;
				int start = second.OriginalInterstageStart;
				EditCell(interstages, 1, 5, (first.OriginalInterstageStart / 1000).ToString(), 6);
				Assert.Equal(5, interstages.CurrentCell.ColumnIndex);
				Assert.Contains("original start", interstages.Rows[1].ErrorText);
				Assert.Equal(start, second.OriginalInterstageStart);
				Assert.Equal(2, program.BalanceInterstageParameters.Count);
			}
		}

		/// <summary>
		/// Four signal groups, stages 1 (groups 1, 2) and 2 (groups 3, 4), interstages 1 (1->2) and 2 (2->1)
		/// and the stage program 1 of 60 s over both stages, created as the signal programs view creates it.
		/// </summary>
		private static TestFrame CreateFrameWithStageProgram()
		{
			TestFrame frame = new TestFrame(PackageType.Full | PackageType.Epics);
			SignalControl signalControl = frame.SignalControl;
			for (int id = 1; id <= 4; id++)
			{
				signalControl.AddSignalGroup(id).Name = "K" + id;
				signalControl.GetSignalGroup(id).DefaultSignalSequence = SignalStateSequence.GERMANY_CAR;
			}
			IntergreenMatrix matrix = signalControl.AddIntergreenMatrix(1);
			foreach (int[] item in new[] { new[] { 1, 3, 5 }, new[] { 1, 4, 4 }, new[] { 2, 3, 6 }, new[] { 2, 4, 3 }, new[] { 3, 1, 5 }, new[] { 3, 2, 4 }, new[] { 4, 1, 6 }, new[] { 4, 2, 3 } })
			{
				matrix.AddItem(new IntergreenItem(item[0], item[1], item[2] * 1000));
			}
			signalControl.DefaultIntergreenMatrix = 1;
			Stage stage1 = signalControl.AddStage(1);
			Stage stage2 = signalControl.AddStage(2);
			for (int id = 1; id <= 4; id++)
			{
				stage1.AddSignalGroupActivation(id, id <= 2 ? StageActivation.On : StageActivation.Off);
				stage2.AddSignalGroupActivation(id, id <= 2 ? StageActivation.Off : StageActivation.On);
			}
			Assert.True(frame.Do(new AddInterstageProgramCommand(signalControl, frame.Form.Configuration, frame.Form.UserConfiguration, 1, "1-2", 1, 2)));
			Assert.True(frame.Do(new AddInterstageProgramCommand(signalControl, frame.Form.Configuration, frame.Form.UserConfiguration, 2, "2-1", 2, 1)));
			SignalProgramCreator creator = new SignalProgramCreator(frame.Form.CommandProcessor, signalControl, frame.Form.Configuration, frame.Form.UserConfiguration);
			Assert.NotNull(creator.ComputeStageProgram(frame.Open<SignalProgramView>(), new List<Stage>(signalControl.Stages), null, 1, "1, 2", 60000, true));
			typeof(MainForm).GetMethod("BuildNavigationTree", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(frame.Form, null);
			return frame;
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

		/// <summary>
		/// Picks an entry in a combo-box cell and leaves the cell, as a user does.
		/// </summary>
		private static void Choose(DataGridView grid, int row, int column, object value)
		{
			grid.CurrentCell = grid.Rows[row].Cells[column];
			grid.BeginEdit(true);
			((ComboBox)grid.EditingControl).SelectedValue = value;
			grid.NotifyCurrentCellDirty(true);
			grid.EndEdit();
			Application.DoEvents();
		}

		private static void ClickCell(DataGridView grid, int row, int column)
		{
			Invoke(grid, "OnCellClick", new DataGridViewCellEventArgs(column, row));
		}

		/// <summary>
		/// Right-clicks a cell of a column and picks "Reset column to default values" in the context menu.
		/// </summary>
		private static void ResetColumn(DataGridView grid, int column)
		{
			Invoke(grid, "OnCellMouseDown", new DataGridViewCellMouseEventArgs(column, 0, 5, 5, new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0)));
			Invoke(grid.ContextMenuStrip, "OnOpened", EventArgs.Empty);
			ToolStripItem item = grid.ContextMenuStrip.Items["userResetColumn"];
			Assert.True(item.Enabled);
			item.PerformClick();
			Application.DoEvents();
		}

		private static void Invoke(object owner, string method, object args)
		{
			MethodInfo info = null;
			for (Type type = owner.GetType(); info == null; type = type.BaseType)
			{
				info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			}
			info.Invoke(owner, new object[] { args });
			Application.DoEvents();
		}

		private static T Field<T>(object owner, string name)
		{
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return (T)field.GetValue(owner);
				}
			}
			throw new KeyNotFoundException(name);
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

		/// <summary>
		/// Answers the message boxes a handler opens while it runs with Yes, as a user would (Mono's message box).
		/// </summary>
		private sealed class YesAnswerer : IDisposable
		{
			private readonly Timer timer_ = new Timer();

			public YesAnswerer()
			{
				timer_.Interval = 100;
				timer_.Tick += delegate
				{
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
					{
						((Button)form.AcceptButton).PerformClick();
					}
				};
				timer_.Start();
			}

			public void Dispose()
			{
				timer_.Stop();
				timer_.Dispose();
			}
		}
	}
}
