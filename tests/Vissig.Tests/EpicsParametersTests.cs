/*
 * Drives the calling-point, calling-point-pair, EPICS stage and BALANCE views through MainForm the
 * way a user would, by toolbar clicks, cell edits and context-menu items. The tests then check the
 * objects held by SignalControl and the stage program. Each test opens a TestFrame, opens a view
 * and reads the view's grid by its field name. It acts on that grid and asserts both the model and
 * the grid's error texts, undoing where needed to prove that each step can be reverted. The
 * stage-program tests share a frame that is built by CreateFrameWithStageProgram.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// The public-transport calling points and calling-point pairs, and the EPICS stage and BALANCE
	/// parameters of a stage program, from MainForm's tree.
	/// </summary>
	public class EpicsParametersTests
	{
		/// <summary>
		/// Add creates point 1, and Duplicate copies it as point 2 with the same name. The name and
		/// the id of point 2 are then edited, and point 1 is deleted. Two undos take back the
		/// delete and then the renumbering, but not the renaming.
		/// </summary>
		[Fact]
		public void CallingPointsAreAddedCopiedRenamedAndRemovedUndoably()
		{
			using (TestFrame frame = new TestFrame(PackageType.Epics))
			{
				// The view must be open before the toolbar buttons act on it, so Open comes first
				// and its grid is read from the view's field.
				DataGridView grid = TestFrame.Field<DataGridView>(frame.Open<CallingPointsView>(), "dataCallingPoints_");
				frame.ToolbarButton("Add").PerformClick();
				frame.ToolbarButton("Duplicate").PerformClick();
				Assert.Equal(new[] { 1, 2 }, TestFrame.Ids(frame.SignalControl.CallingPoints));
				Assert.Equal("Calling point 1", frame.SignalControl.GetCallingPoint(2).Name);

				// Column 2 of a row holds the name and column 1 holds the id. The id is changed
				// after the name, so the name check below has to look the point up under its new
				// id, 7.
				TestFrame.EditCell(grid, 1, 2, "Station", 3);
				TestFrame.EditCell(grid, 1, 1, "7", 3);
				Assert.Equal("Station", frame.SignalControl.GetCallingPoint(7).Name);

				// Row 0 is calling point 1, so Delete removes that point and leaves only 7.
				grid.CurrentCell = grid.Rows[0].Cells[1];
				frame.ToolbarButton("Delete").PerformClick();
				Assert.Equal(new[] { 7 }, TestFrame.Ids(frame.SignalControl.CallingPoints));
				// The first undo brings back point 1, giving [1, 7]. The second undo turns 7 back
				// into 2.
				frame.Undo();
				frame.Undo();
				Assert.Equal(new[] { 1, 2 }, TestFrame.Ids(frame.SignalControl.CallingPoints));
				Assert.Equal(2, grid.Rows.Count);
			}
		}

		/// <summary>
		/// A new pair with no log-in point is flagged both in its grid row and by a red tree node.
		/// Once columns 6 and 7 are filled, both flags clear.
		/// </summary>
		[Fact]
		public void TwoCallingPointsArePairedAsLogInAndLogOffPoint()
		{
			using (TestFrame frame = new TestFrame(PackageType.Epics))
			{
				frame.Open<CallingPointsView>();
				frame.ToolbarButton("Add").PerformClick();
				frame.ToolbarButton("Add").PerformClick();
				CallingPoint first = frame.SignalControl.GetCallingPoint(1);
				CallingPoint second = frame.SignalControl.GetCallingPoint(2);

				DataGridView grid = TestFrame.Field<DataGridView>(frame.Open<CallingPointPairsView>(), "dataCallingPointPairs_");
				frame.ToolbarButton("Add").PerformClick();
				CallingPointPair pair = frame.SignalControl.GetCallingPointPair(1);
				Assert.Contains("at least one log-in point", grid.Rows[0].ErrorText);
				Assert.Equal(Color.Red, frame.FindNode<CallingPointPairsView>(0).ForeColor);

				// Column 6 is the first log-in column and column 7 is the log-off column, as the
				// headers checked in the next test show.
				TestFrame.Choose(grid, 0, 6, first);
				TestFrame.Choose(grid, 0, 7, second);
				Assert.Equal(new BaseObject[] { first }, pair.LogInPoints.ToArray());
				Assert.Equal(new BaseObject[] { second }, pair.LogOffPoints.ToArray());
				Assert.Equal(string.Empty, grid.Rows[0].ErrorText);
				Assert.NotEqual(Color.Red, frame.FindNode<CallingPointPairsView>(0).ForeColor);

				// the pair keeps the calling point when it is renamed
				TestFrame.EditCell(TestFrame.Field<DataGridView>(frame.Open<CallingPointsView>(), "dataCallingPoints_"), 0, 1, "5", 2);
				// The pair holds the CallingPoint object itself, so renumbering that point to 5
				// shows through the pair without the pair being edited.
				Assert.Equal(new[] { 5 }, pair.LogInPoints.Select(p => p.Id).ToArray());
				frame.Undo();
				Assert.Equal(new BaseObject[] { first }, pair.LogInPoints.ToArray());
				// Reopening the view rebuilds its grid, so the grid is fetched again. Its cell
				// must hold the same instance that the undo restored.
				grid = TestFrame.Field<DataGridView>(frame.Open<CallingPointPairsView>(), "dataCallingPointPairs_");
				Assert.Same(first, grid.Rows[0].Cells[6].Value);
			}
		}

		/// <summary>
		/// The context menu adds a second log-in column, which then takes a detector. That column
		/// cannot be deleted while it holds a point, and becomes deletable once it is emptied.
		/// </summary>
		[Fact]
		public void ASecondLogInColumnTakesAPointAndStaysWhileItHoldsOne()
		{
			using (TestFrame frame = new TestFrame(PackageType.Epics))
			{
				frame.Open<DetectorsView>();
				frame.ToolbarButton("Add").PerformClick();
				frame.Open<CallingPointsView>();
				frame.ToolbarButton("Add").PerformClick();
				DataGridView grid = TestFrame.Field<DataGridView>(frame.Open<CallingPointPairsView>(), "dataCallingPointPairs_");
				frame.ToolbarButton("Add").PerformClick();
				CallingPointPair pair = frame.SignalControl.GetCallingPointPair(1);
				TestFrame.Choose(grid, 0, 6, frame.SignalControl.GetCallingPoint(1));

				// The new column is inserted before the log-off column, so log-off moves from
				// index 7 to index 8.
				grid.ContextMenuStrip.Items["userAddLogInColumn"].PerformClick();
				Assert.Equal(new[] { "Log-in point 1", "Log-in point 2", "Log-off point 1" }, grid.Columns.Cast<DataGridViewColumn>().Skip(6).Select(c => c.HeaderText).ToArray());
				TestFrame.Choose(grid, 0, 7, frame.SignalControl.GetDetector(1));
				// The points are sorted because the test does not rely on the order of
				// LogInPoints. ToString gives "id: name".
				Assert.Equal(new[] { "1: Calling point 1", "1: Detector 1" }, pair.LogInPoints.Select(p => p.ToString()).OrderBy(t => t).ToArray());

				// OnOpened is raised by hand so the menu updates the Enabled state of its items as
				// it would on a real opening.
				TestFrame.Invoke(grid.ContextMenuStrip, "OnOpened", EventArgs.Empty);
				Assert.False(grid.ContextMenuStrip.Items["userDeleteLogInColumn"].Enabled);
				// DBNull.Value clears the cell. This removes the detector from the pair and so
				// allows the column to be deleted.
				TestFrame.Choose(grid, 0, 7, DBNull.Value);
				TestFrame.Invoke(grid.ContextMenuStrip, "OnOpened", EventArgs.Empty);
				Assert.True(grid.ContextMenuStrip.Items["userDeleteLogInColumn"].Enabled);
				Assert.Equal(1, pair.LogInPoints.Count);
			}
		}

		/// <summary>
		/// The stage grid shows one row per stage of the program, which gives two rows here.
		/// </summary>
		[Fact]
		public void EpicsStageParameterIsEditedResetAndAnInterstageActivated()
		{
			using (TestFrame frame = CreateFrameWithStageProgram())
			{
				StageProgram program = (StageProgram)frame.SignalControl.GetSignalProgram(1);
				EpicsStageParametersView view = frame.Open<EpicsStageParametersView>(1);
				DataGridView grid = TestFrame.Field<DataGridView>(view, "dataEpicsStageParameters_");
				Assert.Equal(2, grid.Rows.Count);

				// The value is entered in seconds and stored at 1000 per second, so "40" is kept
				// as 40000.
				TestFrame.EditCell(grid, 0, 6, "40", 7);
				Assert.Equal(40000, program.GetEpicsStageParameter(1).MaximumLength);

				// Resetting the column asks for a confirmation in a message box, which YesAnswerer
				// accepts while the handler waits.
				using (new YesAnswerer())
				{
					ResetColumn(grid, 6);
				}
				Assert.Equal(0, program.GetEpicsStageParameter(1).MaximumLength);
				Assert.Equal(0, grid.Rows[0].Cells[6].Value);
				frame.Undo();
				Assert.Equal(40000, program.GetEpicsStageParameter(1).MaximumLength);

				// The EPICS stage view also holds the active-interstage grid.
				DataGridView interstages = TestFrame.Field<DataGridView>(frame.Form.CurrentView, "dataEpicsActiveInterstages_");
				// A click in column 3 of row 0 switches on interstage 1, and its row then carries
				// a warning. The undo below switches the interstage off again.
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
				DataGridView signalGroups = TestFrame.Field<DataGridView>(view, "dataBalanceSignalGroupParameters_");
				DataGridView interstages = TestFrame.Field<DataGridView>(view, "dataBalanceInterstageParameters_");
				// The new program starts with a BALANCE parameter for each of its two interstages.
				Assert.Equal(new[] { 1, 2 }, program.BalanceInterstageParameters.Select(p => p.Id).OrderBy(i => i).ToArray());

				// 70 s is longer than the 60 s cycle. The value is still stored as 70000, and the
				// row only gets an error text.
				TestFrame.EditCell(signalGroups, 0, 5, "70", 6);
				Assert.Equal(70000, program.GetBalanceSignalGroupParameter(1).BalMaxGreen);
				Assert.Contains("Maximum Green must be <= the cycle time.", signalGroups.Rows[0].ErrorText);

				interstages.CurrentCell = interstages.Rows[1].Cells[4];
				// The id is read from the row's object rather than assumed, because the row order
				// need not follow the ids.
				int removed = ((BalanceInterstageParameter)interstages.Rows[1].Cells[0].Value).Id;
				frame.ToolbarButton("Delete").PerformClick();
				Assert.Null(program.GetBalanceInterstageParameter(removed));
				Assert.Equal(1, interstages.Rows.Count);

				// Add brings back the parameter of the one interstage that has none. The undo
				// removes it again.
				frame.ToolbarButton("Add").PerformClick();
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
				DataGridView stages = TestFrame.Field<DataGridView>(frame.Open<EpicsStageParametersView>(1), "dataEpicsStageParameters_");
				// "4x" is refused, so the current cell stays in column 5 and the row carries the
				// message.
				TestFrame.EditCell(stages, 0, 5, "4x", 6);
				Assert.Equal(5, stages.CurrentCell.ColumnIndex);
				Assert.Equal("Minimum Length must be an integer.", stages.Rows[0].ErrorText);
				// CancelEdit discards the refused text, and EndEdit then lets the grid leave the
				// cell, so the next grid is not blocked.
				stages.CancelEdit();
				stages.EndEdit();

				DataGridView interstages = TestFrame.Field<DataGridView>(frame.Open<BalanceParametersView>(1), "dataBalanceInterstageParameters_");
				BalanceInterstageParameter first = (BalanceInterstageParameter)interstages.Rows[0].Cells[0].Value;
				BalanceInterstageParameter second = (BalanceInterstageParameter)interstages.Rows[1].Cells[0].Value;
				int start = second.OriginalInterstageStart;
				// Dividing by 1000 turns the first parameter's start into the seconds the grid
				// expects. Entering it in the second row gives a duplicate, which is refused and
				// leaves both the value and the count unchanged.
				TestFrame.EditCell(interstages, 1, 5, (first.OriginalInterstageStart / 1000).ToString(), 6);
				Assert.Equal(5, interstages.CurrentCell.ColumnIndex);
				Assert.Contains("original start", interstages.Rows[1].ErrorText);
				Assert.Equal(start, second.OriginalInterstageStart);
				Assert.Equal(2, program.BalanceInterstageParameters.Count);
			}
		}

		/// <summary>
		/// Four signal groups, stages 1 (groups 1, 2) and 2 (groups 3, 4), interstages 1 (1->2) and 2 (2->1)
		/// and the stage program 1 of 60 s over both stages.
		/// </summary>
		private static TestFrame CreateFrameWithStageProgram()
		{
			TestFrame frame = TestFrame.CreateWithTwoStages(PackageType.Full | PackageType.Epics, true,
				new[] { 1, 3, 5 }, new[] { 1, 4, 4 }, new[] { 2, 3, 6 }, new[] { 2, 4, 3 }, new[] { 3, 1, 5 }, new[] { 3, 2, 4 }, new[] { 4, 1, 6 }, new[] { 4, 2, 3 });
			// The tests cast GetSignalProgram(1) to StageProgram, so a program must exist when the
			// frame is returned.
			Assert.NotNull(frame.CreateStageProgram());
			return frame;
		}

		private static void ClickCell(DataGridView grid, int row, int column)
		{
			// OnCellClick is raised directly, with the column first and then the row, as
			// DataGridViewCellEventArgs expects.
			TestFrame.Invoke(grid, "OnCellClick", new DataGridViewCellEventArgs(column, row));
		}

		/// <summary>
		/// Right-clicks a cell of a column and picks "Reset column to default values" in the context menu.
		/// </summary>
		private static void ResetColumn(DataGridView grid, int column)
		{
			// A right-button mouse-down on row 0 of the column lets the grid note which column the
			// menu acts on.
			TestFrame.Invoke(grid, "OnCellMouseDown", new DataGridViewCellMouseEventArgs(column, 0, 5, 5, new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0)));
			TestFrame.Invoke(grid.ContextMenuStrip, "OnOpened", EventArgs.Empty);
			ToolStripItem item = grid.ContextMenuStrip.Items["userResetColumn"];
			Assert.True(item.Enabled);
			item.PerformClick();
			// DoEvents processes any messages the reset posted before the caller checks its
			// results.
			Application.DoEvents();
		}

		/// <summary>
		/// Answers the message boxes a handler opens while it runs with Yes, as a user would (Mono's message box).
		/// </summary>
		private sealed class YesAnswerer : IDisposable
		{
			/// <summary>
			/// A Windows Forms timer ticks on the UI thread, so it also fires inside the modal loop
			/// of an open message box.
			/// </summary>
			private readonly Timer timer_ = new Timer();

			public YesAnswerer()
			{
				timer_.Interval = 100;
				timer_.Tick += delegate
				{
					// ToList takes a snapshot first, because clicking the accept button closes the
					// form and changes OpenForms while it is being walked.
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
