/*
 * Drives the daily signal program list views through a TestFrame that hosts the main form. The
 * tests click toolbar buttons, type into grid cells and run commands, then check the SignalControl
 * model, the tree nodes and undo/redo. CreateFrameWithList leaves one empty list with id 3, which
 * OpenList opens. AddItem adds an item the way a user would, and Times reads back the item times.
 */
using System.Windows.Forms;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// The daily signal program lists from MainForm's tree (DailySignalProgramListView, EditDailySignalProgramListView).
	/// </summary>
	public class DailyListsTests
	{
		/// <summary>
		/// Milliseconds in an hour. Item times are in milliseconds, so 6 * Hour is the time typed
		/// as 06:00.
		/// </summary>
		private const int Hour = 3600000;

		[Fact]
		public void ListAddsCopiesRenamesAndRemovesLists()
		{
			using (TestFrame frame = CreateFrameWithPrograms())
			{
				ObjectsDataGridView<DailySignalProgramList> grid =
					TestFrame.FindControl<ObjectsDataGridView<DailySignalProgramList>>(frame.Open<DailySignalProgramListView>());
				// Ids 1 and 2 are already taken by the programs, and the two Adds are expected to
				// give lists 3 and 4; list 4 also gets its own tree node.
				frame.ToolbarButton("Add").PerformClick();
				frame.ToolbarButton("Add").PerformClick();
				Assert.NotNull(frame.SignalControl.GetDailySignalProgramList(3));
				Assert.NotNull(frame.FindNode<EditDailySignalProgramListView>(4));

				// List 3 runs program 1 from 06:00. Its duplicate becomes list 5 and still gives
				// program 1 at 07:00, so the copy carries the items.
				frame.Do(new AddDailySignalProgramListItemCommand(frame.SignalControl, 3, 6 * Hour, 1));
				grid.CurrentCell = grid.Rows[0].Cells[1];
				frame.ToolbarButton("Duplicate").PerformClick();
				Assert.Equal(1, frame.SignalControl.GetDailySignalProgramList(5).GetSignalProgramOfDayTime(7 * Hour));

				// Typing 2 into the second row, list 4, is refused: the list stays, the row shows
				// error text, and CancelEdit drops the typed value.
				TestFrame.EditCell(grid, 1, 1, "2", 2);
				Assert.NotNull(frame.SignalControl.GetDailySignalProgramList(4));
				Assert.NotEmpty(grid.Rows[1].ErrorText);
				grid.CancelEdit();

				TestFrame.Rename(frame.Open<EditDailySignalProgramListView>(4), "Weekend");
				Assert.Equal("Weekend", frame.SignalControl.GetDailySignalProgramList(4).Name);

				// The earlier grid variable is still used after reopening the view. Deleting its
				// first row removes list 3 from the model and its node from the tree.
				frame.Open<DailySignalProgramListView>();
				grid.CurrentCell = grid.Rows[0].Cells[1];
				frame.ToolbarButton("Delete").PerformClick();
				Assert.Null(frame.SignalControl.GetDailySignalProgramList(3));
				Assert.Null(frame.FindNode<EditDailySignalProgramListView>(3));
			}
		}

		[Fact]
		public void EditedListRunsTwoProgramsFromSixAndTwentyTwo()
		{
			using (TestFrame frame = CreateFrameWithList())
			{
				DailySignalProgramDataGridView grid = OpenList(frame);
				DailySignalProgramList list = frame.SignalControl.GetDailySignalProgramList(3);
				frame.SignalControl.AddSignalGroup(1);   // neither program has a program for it yet

				AddItem(frame, grid, "06:00", 1);
				AddItem(frame, grid, "22:00", 2);

				// Program 1 holds from the 06:00 item until the 22:00 item, so 12:00 gives 1 and
				// 23:00 gives 2.
				Assert.Equal(new[] { 6 * Hour, 22 * Hour }, Times(list));
				Assert.Equal(1, list.GetSignalProgramOfDayTime(12 * Hour));
				Assert.Equal(2, list.GetSignalProgramOfDayTime(23 * Hour));
				frame.Open<DailySignalProgramListView>();
				Assert.Empty(OpenList(frame).Rows[1].ErrorText);
			}
		}

		[Fact]
		public void GridRefusesADuplicateOrMalformedTime()
		{
			using (TestFrame frame = CreateFrameWithList())
			{
				DailySignalProgramDataGridView grid = OpenList(frame);
				AddItem(frame, grid, "06:00", 1);
				// The second Add is expected to place its item at 07:00, which the final check
				// relies on.
				frame.ToolbarButton("Add").PerformClick();

				// A time already in use, 25:00 and non-time text are each refused: the current
				// cell stays in the time column with error text on the row, and CancelEdit
				// restores 07:00 before the next try.
				foreach (string refused in new[] { "06:00", "25:00", "six" })
				{
					TestFrame.EditCell(grid, 1, 1, refused, 2);
					Assert.Equal(1, grid.CurrentCell.ColumnIndex);
					Assert.NotEmpty(grid.Rows[1].ErrorText);
					grid.CancelEdit();
				}
				Assert.Equal(new[] { 6 * Hour, 7 * Hour }, Times(frame.SignalControl.GetDailySignalProgramList(3)));
			}
		}

		[Fact]
		public void ChangesAndRemovalsAreUndoneAndRedone()
		{
			using (TestFrame frame = CreateFrameWithList())
			{
				DailySignalProgramDataGridView grid = OpenList(frame);
				DailySignalProgramList list = frame.SignalControl.GetDailySignalProgramList(3);
				AddItem(frame, grid, "06:00", 1);

				grid.CurrentCell = grid.Rows[0].Cells[1];
				frame.ToolbarButton("Delete").PerformClick();
				Assert.Empty(list.DailySignalProgramListItems);

				// Adding the item took three undoable steps: creating it at 00:00 with program 0,
				// setting the time, and setting the program. After the delete is undone, the next
				// two undos take these back in reverse order, and the two redos reapply the time
				// and the program.
				frame.Undo();
				Assert.Equal(1, list.GetItem(6 * Hour).SignalProgramID);
				frame.Undo();
				Assert.Equal(0, list.GetItem(6 * Hour).SignalProgramID);
				frame.Undo();
				Assert.Equal(new[] { 0 }, Times(list));
				frame.Redo();
				frame.Redo();
				Assert.Equal(1, list.GetItem(6 * Hour).SignalProgramID);
				// The grid is fetched again from the current view before checking that it shows
				// the restored 06:00 time.
				grid = TestFrame.FindControl<DailySignalProgramDataGridView>(frame.Form.CurrentView);
				Assert.Equal(6 * Hour, grid.Rows[0].Cells[1].Value);
			}
		}

		private static TestFrame CreateFrameWithPrograms()
		{
			TestFrame frame = new TestFrame(PackageType.Full);
			frame.SignalControl.AddSignalProgram(1).Name = "Day";
			frame.SignalControl.AddStageProgram(2).Name = "Night";
			return frame;
		}

		private static TestFrame CreateFrameWithList()
		{
			TestFrame frame = CreateFrameWithPrograms();
			frame.Open<DailySignalProgramListView>();
			frame.ToolbarButton("Add").PerformClick();
			return frame;
		}

		private static DailySignalProgramDataGridView OpenList(TestFrame frame)
		{
			return TestFrame.FindControl<DailySignalProgramDataGridView>(frame.Open<EditDailySignalProgramListView>(3));
		}

		/// <summary>
		/// Adds an item with the toolbar, types its time and chooses its signal program.
		/// </summary>
		private static void AddItem(TestFrame frame, DailySignalProgramDataGridView grid, string time, int signalProgramId)
		{
			// The new row's time is typed by EditCell. The following BeginEdit yields a ComboBox
			// editing control, so the current cell is then the program cell.
			frame.ToolbarButton("Add").PerformClick();
			int row = grid.CurrentCell.RowIndex;
			TestFrame.EditCell(grid, row, 1, time, 2);
			grid.BeginEdit(true);
			((ComboBox)grid.EditingControl).SelectedValue = signalProgramId;
			// Marking the cell dirty and moving back to the time column commits the combo box
			// choice. DoEvents runs queued UI messages before the caller checks the model.
			grid.NotifyCurrentCellDirty(true);
			grid.CurrentCell = grid.Rows[row].Cells[1];
			Application.DoEvents();
		}

		private static int[] Times(DailySignalProgramList list)
		{
			// Collects the item times in the list's enumeration order.
			System.Collections.Generic.List<int> times = new System.Collections.Generic.List<int>();
			foreach (DailySignalProgramListItem item in list.DailySignalProgramListItems)
			{
				times.Add(item.Time);
			}
			return times.ToArray();
		}
	}
}
