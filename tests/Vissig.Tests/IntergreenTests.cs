/*
 * Exercises the intergreen matrix list and the matrix editor through MainForm. The list tests
 * cover adding, duplicating, renaming, deleting and renumbering matrices, and check how the
 * default matrix and a stage program's matrix follow these changes and their undo. The editor
 * tests enter, clear, refuse and paste intergreen times, and check the matrix items, including the
 * reverse entry that an entered time creates. CreateFrameWithMatrix provides three signal groups
 * and matrix 1 for the editor tests.
 */
using System.Windows.Forms;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// The intergreen matrices from MainForm's tree (IntergreenMatricesView, EditIntergreenMatrixView).
	/// </summary>
	public class IntergreenTests
	{
		[Fact]
		public void ListAddsCopiesRenamesAndRemovesMatrices()
		{
			using (TestFrame frame = new TestFrame(PackageType.Full))
			{
				IntergreenMatricesView view = frame.Open<IntergreenMatricesView>();
				ObjectsDataGridView<IntergreenMatrix> grid = TestFrame.FindControl<ObjectsDataGridView<IntergreenMatrix>>(view);
				frame.ToolbarButton("Add").PerformClick();
				frame.ToolbarButton("Add").PerformClick();
				// Matrix 1 is given item 1→2 so that the duplicate has an item whose copy can be
				// checked.
				frame.Do(new AddIntergreenItemCommand(frame.SignalControl, 1, 1, 2, 4000));

				grid.CurrentCell = grid.Rows[0].Cells[1];
				// Row 0 is matrix 1. The copy takes the next free id, 3, keeps the name and the
				// items, and gets its own tree node.
				frame.ToolbarButton("Duplicate").PerformClick();
				IntergreenMatrix copy = frame.SignalControl.GetIntergreenMatrix(3);
				Assert.Equal("Intergreen matrix 1", copy.Name);
				Assert.Equal(4000, copy.GetItem(1, 2).Time);
				Assert.NotNull(frame.FindNode<EditIntergreenMatrixView>(3));

				TestFrame.Rename(frame.Open<EditIntergreenMatrixView>(2), "Peak");
				Assert.Equal("Peak", frame.SignalControl.GetIntergreenMatrix(2).Name);
				Assert.NotNull(frame.FindNode<EditIntergreenMatrixView>(2));

				frame.Open<IntergreenMatricesView>();
				grid.CurrentCell = grid.Rows[0].Cells[1];
				// Deleting removes both the matrix and its tree node.
				frame.ToolbarButton("Delete").PerformClick();
				Assert.Null(frame.SignalControl.GetIntergreenMatrix(1));
				Assert.Null(frame.FindNode<EditIntergreenMatrixView>(1));
				Assert.Equal(2, frame.SignalControl.Intergreens.Count);

				// back to the view of a removed matrix: a matrix opened afterwards is still renamed
				frame.Open<EditIntergreenMatrixView>(3);
				frame.Open<IntergreenMatricesView>();
				// With matrix 1 gone, the rows are matrices 2 and 3, so row 1 is matrix 3, whose
				// view was the one open last.
				grid.CurrentCell = grid.Rows[1].Cells[1];
				frame.ToolbarButton("Delete").PerformClick();
				Assert.Null(frame.SignalControl.GetIntergreenMatrix(3));
				// The undo goes straight through ViewProcessor, and DoEvents lets the form settle
				// before the current view is checked.
				frame.Form.ViewProcessor.Undo();
				Application.DoEvents();
				Assert.False(frame.Form.CurrentView.Enabled);
				TestFrame.Rename(frame.Open<EditIntergreenMatrixView>(2), "Evening");
				Assert.Equal("Evening", frame.SignalControl.GetIntergreenMatrix(2).Name);
			}
		}

		[Fact]
		public void ListMarksTheDefaultMatrixAndRemovingItUndoably()
		{
			using (TestFrame frame = new TestFrame(PackageType.Full))
			{
				frame.Do(new AddIntergreenMatrixCommand(frame.SignalControl, frame.Form.Configuration, 1, "A"));
				frame.Do(new AddIntergreenMatrixCommand(frame.SignalControl, frame.Form.Configuration, 2, "B"));
				// The third argument makes matrix 2 the default, and the list marks the default
				// with "x" in column 3.
				frame.Do(new ChangeSignalControlCommand(frame.SignalControl, frame.SignalControl.Name, 2, frame.SignalControl.Notes));
				ObjectsDataGridView<IntergreenMatrix> grid = TestFrame.FindControl<ObjectsDataGridView<IntergreenMatrix>>(frame.Open<IntergreenMatricesView>());
				Assert.Equal(string.Empty, grid.Rows[0].Cells[3].Value);
				Assert.Equal("x", grid.Rows[1].Cells[3].Value);

				grid.CurrentCell = grid.Rows[1].Cells[1];
				frame.ToolbarButton("Delete").PerformClick();
				// Deleting the default matrix sets the default to 0. The undo restores both the
				// matrix and the default.
				Assert.Equal(0, frame.SignalControl.DefaultIntergreenMatrix);
				frame.Undo();
				Assert.Equal(2, frame.SignalControl.DefaultIntergreenMatrix);
				Assert.NotNull(frame.SignalControl.GetIntergreenMatrix(2));

				// a stage program with its own matrix gets the new default, and its own matrix back on undo
				StageProgram program = frame.SignalControl.AddStageProgram(5);
				// The program uses matrix 1 until the default changes to 3, which also moves the
				// program to 3. One undo brings back default 2 and the program's matrix 1.
				Assert.True(frame.Do(new ChangeIntergreenMatrixInSignalProgramCommand(frame.SignalControl, 5, 1)));
				frame.Do(new AddIntergreenMatrixCommand(frame.SignalControl, frame.Form.Configuration, 3, "C"));
				frame.Do(new ChangeSignalControlCommand(frame.SignalControl, frame.SignalControl.Name, 3, frame.SignalControl.Notes));
				Assert.Equal(3, program.Intergreens);
				frame.Undo();
				Assert.Equal(2, frame.SignalControl.DefaultIntergreenMatrix);
				Assert.Equal(1, program.Intergreens);
			}
		}

		[Fact]
		public void RenumberingAMatrixMovesTheDefaultAndTheProgramsToTheNewId()
		{
			using (TestFrame frame = new TestFrame(PackageType.Full))
			{
				frame.Do(new AddIntergreenMatrixCommand(frame.SignalControl, frame.Form.Configuration, 1, "A"));
				StageProgram program = frame.SignalControl.AddStageProgram(5);
				frame.Do(new ChangeSignalControlCommand(frame.SignalControl, frame.SignalControl.Name, 1, frame.SignalControl.Notes));

				// Changing matrix 1 to id 7 moves the default and the program along with it. The
				// undo takes all three back to 1.
				frame.Do(new ChangeIntergreenMatrixCommand(frame.SignalControl, 1, 7, "A"));
				Assert.Equal(7, frame.SignalControl.DefaultIntergreenMatrix);
				Assert.Equal(7, program.Intergreens);
				Assert.NotNull(frame.SignalControl.GetIntergreenMatrix(7));
				frame.Undo();
				Assert.Equal(1, frame.SignalControl.DefaultIntergreenMatrix);
				Assert.Equal(1, program.Intergreens);
				Assert.Null(frame.SignalControl.GetIntergreenMatrix(7));
			}
		}

		[Fact]
		public void EnteredIntergreenIsSetWithAnEmptyReverseAndUndoable()
		{
			using (TestFrame frame = CreateFrameWithMatrix())
			{
				IntergreenMatrixDataGridView grid = TestFrame.FindControl<IntergreenMatrixDataGridView>(frame.Open<EditIntergreenMatrixView>(1));
				IntergreenMatrix matrix = frame.SignalControl.GetIntergreenMatrix(1);

				// Cell (row r, column c) is item (r+1, c+1), so "5" sets 1→2 to 5000 and also
				// creates the reverse item 2→1 with time 0.
				TestFrame.EditCell(grid, 0, 1, "5", 2);
				Assert.Equal(5000, matrix.GetItem(1, 2).Time);
				Assert.Equal(0, matrix.GetItem(2, 1).Time);
				Assert.Equal(0, grid.Rows[1].Cells[0].Value);

				// Clearing the cell removes both items.
				TestFrame.EditCell(grid, 0, 1, string.Empty, 2);
				Assert.Empty(matrix.Items);

				frame.Undo();
				Assert.Equal(5000, matrix.GetItem(1, 2).Time);
				Assert.Equal(0, matrix.GetItem(2, 1).Time);
				// The first undo restores the two items and the second removes them again. The
				// redo below brings them back, and the grid is fetched again because the view is
				// rebuilt.
				frame.Undo();
				Assert.Empty(matrix.Items);
				frame.Redo();
				Assert.Equal(2, matrix.Items.Count);
				grid = TestFrame.FindControl<IntergreenMatrixDataGridView>(frame.Form.CurrentView);
				Assert.Equal(5000, grid.Rows[0].Cells[1].Value);
			}
		}

		[Fact]
		public void GridRefusesANegativeOrNonNumericIntergreen()
		{
			using (TestFrame frame = CreateFrameWithMatrix())
			{
				IntergreenMatrixDataGridView grid = TestFrame.FindControl<IntergreenMatrixDataGridView>(frame.Open<EditIntergreenMatrixView>(1));

				foreach (string refused in new[] { "-3", "abc" })
				{
					// A refused value keeps the cursor on (0, 1) with an error text. CancelEdit
					// and EndEdit then discard it, so nothing reaches the matrix.
					TestFrame.EditCell(grid, 0, 1, refused, 2);
					Assert.Equal(1, grid.CurrentCell.ColumnIndex);
					Assert.Equal(0, grid.CurrentCell.RowIndex);
					Assert.NotEmpty(grid.Rows[0].ErrorText);
					grid.CancelEdit();
					grid.EndEdit();
				}
				Assert.Empty(frame.SignalControl.GetIntergreenMatrix(1).Items);
			}
		}

		[Fact]
		public void CtrlVPastesATabSeparatedBlockInOneUndoableStep()
		{
			using (TestFrame frame = CreateFrameWithMatrix())
			{
				IntergreenMatrixDataGridView grid = TestFrame.FindControl<IntergreenMatrixDataGridView>(frame.Open<EditIntergreenMatrixView>(1));
				IntergreenMatrix matrix = frame.SignalControl.GetIntergreenMatrix(1);
				// First 3→2 is set to 9000, which gives 2→3 a reverse item with time 0.
				TestFrame.EditCell(grid, 2, 1, "9", 0);

				// Pasted at (0, 1), row 0 sets 1→2 = 4 s and 1→3 = 6 s. In row 1, the empty first
				// field leaves 2→2 alone and the 5 sets 2→3 = 5 s. Item 3→2 lies outside the block
				// and keeps 9000.
				Clipboard.SetText("4\t6\r\n\t5\r\n");
				grid.CurrentCell = grid.Rows[0].Cells[1];
				PressCtrlV(grid);
				Assert.Equal(4000, matrix.GetItem(1, 2).Time);
				Assert.Equal(6000, matrix.GetItem(1, 3).Time);
				Assert.Equal(5000, matrix.GetItem(2, 3).Time);
				Assert.Equal(9000, matrix.GetItem(3, 2).Time);
				Assert.Equal(6000, grid.Rows[0].Cells[2].Value);

				Clipboard.SetText("7\t8");
				grid.CurrentCell = grid.Rows[1].Cells[0];
				PressCtrlV(grid);
				// After pasting this block at the start of row 1, the test expects no 2→1 item to
				// exist.
				Assert.Null(matrix.GetItem(2, 1));

				// One undo takes back the whole first paste. This leaves 1→2 absent and 2→3 at the
				// 0 of the reverse item made by the earlier edit.
				frame.Undo();
				Assert.Null(matrix.GetItem(1, 2));
				Assert.Equal(0, matrix.GetItem(2, 3).Time);
			}
		}

		private static TestFrame CreateFrameWithMatrix()
		{
			TestFrame frame = new TestFrame(PackageType.Full);
			for (int id = 1; id <= 3; id++)
			{
				// Signal groups must exist before the matrix grid has any rows or columns.
				frame.SignalControl.AddSignalGroup(id).Name = "SG" + id;
			}
			frame.Open<IntergreenMatricesView>();
			frame.ToolbarButton("Add").PerformClick();
			return frame;
		}

		private static void PressCtrlV(Control control)
		{
			// OnKeyDown is raised directly with Ctrl+V, so the grid's own paste handling runs
			// without a real keystroke.
			TestFrame.Invoke(control, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.V));
		}
	}
}
