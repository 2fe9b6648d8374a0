using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// Issue 5: the intergreen matrices from MainForm's tree (IntergreenMatricesView, EditIntergreenMatrixView).
	/// </summary>
	public class IntergreenTests
	{
		[Fact]
		public void ListAddsCopiesRenamesAndRemovesMatrices()
		{
			using (TestFrame frame = new TestFrame(PackageType.Full))
			{
				IntergreenMatricesView view = frame.Open<IntergreenMatricesView>();
				ObjectsDataGridView<IntergreenMatrix> grid = FindControl<ObjectsDataGridView<IntergreenMatrix>>(view);
				ToolbarButton(frame, "Add").PerformClick();
				ToolbarButton(frame, "Add").PerformClick();
				frame.Do(new AddIntergreenItemCommand(frame.SignalControl, 1, 1, 2, 4000));

				grid.CurrentCell = grid.Rows[0].Cells[1];
				ToolbarButton(frame, "Duplicate").PerformClick();
				IntergreenMatrix copy = frame.SignalControl.GetIntergreenMatrix(3);
				Assert.Equal("Intergreen matrix 1", copy.Name);
				Assert.Equal(4000, copy.GetItem(1, 2).Time);
				Assert.NotNull(frame.FindNode<EditIntergreenMatrixView>(3));

				Rename(frame.Open<EditIntergreenMatrixView>(2), "Peak");
				Assert.Equal("Peak", frame.SignalControl.GetIntergreenMatrix(2).Name);
				Assert.NotNull(frame.FindNode<EditIntergreenMatrixView>(2));

				frame.Open<IntergreenMatricesView>();
				grid.CurrentCell = grid.Rows[0].Cells[1];
				ToolbarButton(frame, "Delete").PerformClick();
				Assert.Null(frame.SignalControl.GetIntergreenMatrix(1));
				Assert.Null(frame.FindNode<EditIntergreenMatrixView>(1));
				Assert.Equal(2, frame.SignalControl.Intergreens.Count);
			}
		}

		[Fact]
		public void ListMarksTheDefaultMatrixAndRemovingItUndoably()
		{
			using (TestFrame frame = new TestFrame(PackageType.Full))
			{
				frame.Do(new AddIntergreenMatrixCommand(frame.SignalControl, frame.Form.Configuration, 1, "A"));
				frame.Do(new AddIntergreenMatrixCommand(frame.SignalControl, frame.Form.Configuration, 2, "B"));
				frame.Do(new ChangeSignalControlCommand(frame.SignalControl, frame.SignalControl.Name, 2, frame.SignalControl.Notes));
				ObjectsDataGridView<IntergreenMatrix> grid = FindControl<ObjectsDataGridView<IntergreenMatrix>>(frame.Open<IntergreenMatricesView>());
				Assert.Equal(string.Empty, grid.Rows[0].Cells[3].Value);
				Assert.Equal("x", grid.Rows[1].Cells[3].Value);

				grid.CurrentCell = grid.Rows[1].Cells[1];
				ToolbarButton(frame, "Delete").PerformClick();
				Assert.Equal(0, frame.SignalControl.DefaultIntergreenMatrix);
				frame.Undo();
				Assert.Equal(2, frame.SignalControl.DefaultIntergreenMatrix);
				Assert.NotNull(frame.SignalControl.GetIntergreenMatrix(2));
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
				IntergreenMatrixDataGridView grid = FindControl<IntergreenMatrixDataGridView>(frame.Open<EditIntergreenMatrixView>(1));
				IntergreenMatrix matrix = frame.SignalControl.GetIntergreenMatrix(1);

				EditCell(grid, 0, 1, "5", 2);
				Assert.Equal(5000, matrix.GetItem(1, 2).Time);
				Assert.Equal(0, matrix.GetItem(2, 1).Time);
				Assert.Equal(0, grid.Rows[1].Cells[0].Value);

				EditCell(grid, 0, 1, string.Empty, 2);
				Assert.Empty(matrix.Items);

				frame.Undo();
				Assert.Equal(5000, matrix.GetItem(1, 2).Time);
				Assert.Equal(0, matrix.GetItem(2, 1).Time);
				frame.Undo();
				Assert.Empty(matrix.Items);
				frame.Redo();
				Assert.Equal(2, matrix.Items.Count);
				grid = FindControl<IntergreenMatrixDataGridView>(frame.Form.CurrentView);
				Assert.Equal(5000, grid.Rows[0].Cells[1].Value);
			}
		}

		[Fact]
		public void GridRefusesANegativeOrNonNumericIntergreen()
		{
			using (TestFrame frame = CreateFrameWithMatrix())
			{
				IntergreenMatrixDataGridView grid = FindControl<IntergreenMatrixDataGridView>(frame.Open<EditIntergreenMatrixView>(1));

				foreach (string refused in new[] { "-3", "abc" })
				{
					EditCell(grid, 0, 1, refused, 2);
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
				IntergreenMatrixDataGridView grid = FindControl<IntergreenMatrixDataGridView>(frame.Open<EditIntergreenMatrixView>(1));
				IntergreenMatrix matrix = frame.SignalControl.GetIntergreenMatrix(1);
				EditCell(grid, 2, 1, "9", 0);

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
				Assert.Null(matrix.GetItem(2, 1));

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
				frame.SignalControl.AddSignalGroup(id).Name = "SG" + id;
			}
			frame.Open<IntergreenMatricesView>();
			ToolbarButton(frame, "Add").PerformClick();
			return frame;
		}

		/// <summary>
		/// Types a name into the name box of an edit view and leaves the box.
		/// </summary>
		internal static void Rename(CommonView view, string name)
		{
			TextBox txtName = (TextBox)view.Controls.Find("txtName_", true)[0];
			txtName.Focus();
			txtName.Text = name;
			view.SelectNextControl(txtName, true, true, true, true);
			Application.DoEvents();
		}

		/// <summary>
		/// Types a text into a cell and leaves it for another cell, as a user does.
		/// </summary>
		internal static void EditCell(DataGridView grid, int row, int column, string text, int nextColumn)
		{
			grid.CurrentCell = grid.Rows[row].Cells[column];
			grid.BeginEdit(true);
			grid.EditingControl.Text = text;
			grid.NotifyCurrentCellDirty(true);
			try
			{
				grid.CurrentCell = grid.Rows[row].Cells[nextColumn];
			}
			catch (System.InvalidOperationException)
			{
				// the cell refused the value
			}
			Application.DoEvents();
		}

		private static void PressCtrlV(Control control)
		{
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(control, new object[] { new KeyEventArgs(Keys.Control | Keys.V) });
			Application.DoEvents();
		}

		internal static ToolStripItem ToolbarButton(TestFrame frame, string text)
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

		internal static T FindControl<T>(Control parent) where T : Control
		{
			foreach (Control control in parent.Controls)
			{
				T found = control as T ?? FindControl<T>(control);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
