using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// The program's main window for a test: MainForm behind the licence check, with a License the test sets.
	/// Views are opened as a user opens them, by selecting their node in the navigation tree.
	/// </summary>
	internal sealed class TestFrame : IDisposable
	{
		public TestFrame(PackageType packages)
			: this(new License(packages))
		{
		}

		public TestFrame(License license)
		{
			// Showing the form and pumping its messages lets it load and build its navigation tree
			// before the test touches it.
			Form = new MainForm(new UserConfiguration(license, "Vissig"));
			Form.Show();
			Application.DoEvents();
		}

		public MainForm Form { get; private set; }

		public SignalControl SignalControl
		{
			get { return Form.SignalControl; }
		}

		/// <summary>
		/// The tree node of the view T entered with the id, or null.
		/// </summary>
		public DescriptorNode FindNode<T>(int id) where T : CommonView
		{
			return FindNode(Form.NavigationTree.Nodes, typeof(T), id);
		}

		/// <summary>
		/// Selects the tree node of the view T with the id and returns the view the form shows.
		/// </summary>
		public T Open<T>(int id = 0) where T : CommonView
		{
			DescriptorNode node = FindNode<T>(id);
			if (node == null)
			{
				throw new InvalidOperationException("No tree node for " + typeof(T).Name + " " + id);
			}
			Form.NavigationTree.SelectedNode = node;
			Application.DoEvents();
			return (T)Form.CurrentView;
		}

		/// <summary>
		/// Runs a command through the program's command processor, as a view does.
		/// </summary>
		public bool Do(ICommand command)
		{
			// False if the processor refused the command. The pumped messages let the views react
			// to the change.
			bool done = Form.CommandProcessor.AddCommand(this, command);
			Application.DoEvents();
			return done;
		}

		/// <summary>
		/// Edit > Undo.
		/// </summary>
		public void Undo()
		{
			// Undo is the first entry and Redo the second of the Edit menu, the second item of the
			// main menu strip.
			EditMenu.DropDownItems[0].PerformClick();
			Application.DoEvents();
		}

		/// <summary>
		/// Edit > Redo.
		/// </summary>
		public void Redo()
		{
			EditMenu.DropDownItems[1].PerformClick();
			Application.DoEvents();
		}

		/// <summary>
		/// The visible button of the main window's toolbar with the text (a view's own buttons included).
		/// </summary>
		public ToolStripItem ToolbarButton(string text)
		{
			foreach (Control control in Form.Controls)
			{
				ToolStrip toolStrip = control as ToolStrip;
				// MenuStrip derives from ToolStrip and is skipped, so menus are not searched.
				if (toolStrip != null && !(toolStrip is MenuStrip))
				{
					foreach (ToolStripItem item in toolStrip.Items)
					{
						// Visible is checked because buttons of views not shown are hidden, and a
						// text may recur across views.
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
		/// Clicks the entry of the File menu with the text.
		/// </summary>
		public void ClickFileMenu(string text)
		{
			// Single throws when no entry or more than one entry has the text.
			Form.FileMenu.DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == text).PerformClick();
			Application.DoEvents();
		}

		/// <summary>
		/// Builds the navigation tree anew, as MainForm does when a view adds, changes or removes an item.
		/// </summary>
		public void RefreshTree()
		{
			// the model was built behind the views: the tree shows it once rebuilt
			typeof(MainForm).GetMethod("BuildNavigationTree", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, null);
		}

		/// <summary>
		/// Computes the stage program 1 of 60 s over the stages 1 and 2 with the program's SignalProgramCreator,
		/// as the stage sequence view computes one; the tree shows it.
		/// </summary>
		public StageProgram CreateStageProgram()
		{
			SignalProgramCreator creator = new SignalProgramCreator(Form.CommandProcessor, SignalControl, Form.Configuration, Form.UserConfiguration);
			// 60000 ms is the 60 s cycle. Open switches the form to the signal program view first.
			StageProgram program = creator.ComputeStageProgram(Open<SignalProgramView>(), new List<Stage>(SignalControl.Stages), null, 1, "1, 2", 60000, true);
			RefreshTree();
			return program;
		}

		public void Dispose()
		{
			Form.Close();
			Form.Dispose();
		}

		/// <summary>
		/// A main window with four signal groups K1..K4 (German car sequence), K1 and K2 green in stage 1 and K3 and K4
		/// green in stage 2, the default intergreen matrix 1 of the items { clearing, entering, seconds }, and the
		/// interstage 1 (stage 1 -> 2) and, both ways, the interstage 2 (2 -> 1), added as the views add them; the tree
		/// shows them.
		/// </summary>
		public static TestFrame CreateWithTwoStages(PackageType packages, bool bothWays, params int[][] intergreens)
		{
			TestFrame frame = new TestFrame(packages);
			SignalControl signalControl = frame.SignalControl;
			for (int id = 1; id <= 4; id++)
			{
				signalControl.AddSignalGroup(id).Name = "K" + id;
				signalControl.GetSignalGroup(id).DefaultSignalSequence = SignalStateSequence.GERMANY_CAR;
			}
			IntergreenMatrix matrix = signalControl.AddIntergreenMatrix(1);
			foreach (int[] item in intergreens)
			{
				// Seconds are converted to milliseconds, e.g. { 1, 3, 5 } gives 5000 ms from K1 to
				// K3.
				matrix.AddItem(new IntergreenItem(item[0], item[1], item[2] * Configuration.MillisecondsPerSecond));
			}
			signalControl.DefaultIntergreenMatrix = 1;
			Stage stage1 = signalControl.AddStage(1);
			Stage stage2 = signalControl.AddStage(2);
			for (int id = 1; id <= 4; id++)
			{
				stage1.AddSignalGroupActivation(id, id <= 2 ? StageActivation.On : StageActivation.Off);
				stage2.AddSignalGroupActivation(id, id <= 2 ? StageActivation.Off : StageActivation.On);
			}
			// Asserted so a refused interstage fails the test here, not later.
			Assert.True(frame.Do(new AddInterstageProgramCommand(signalControl, frame.Form.Configuration, frame.Form.UserConfiguration, 1, "1-2", 1, 2)));
			if (bothWays)
			{
				Assert.True(frame.Do(new AddInterstageProgramCommand(signalControl, frame.Form.Configuration, frame.Form.UserConfiguration, 2, "2-1", 2, 1)));
			}
			frame.RefreshTree();
			return frame;
		}

		/// <summary>
		/// The value of a non-public field of an object (declared by its class or a base class).
		/// </summary>
		public static T Field<T>(object owner, string name)
		{
			// DeclaredOnly with a walk up the bases, because GetField does not return private
			// fields declared by a base class.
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

		/// <summary>
		/// Calls a non-public method of an object with one argument, e.g. a control's OnLeave with EventArgs.Empty as
		/// the control calls it when the event happens, and lets the form handle the messages posted meanwhile.
		/// </summary>
		public static void Invoke(object owner, string method, object args)
		{
			MethodInfo info = null;
			// Walks up the bases, since protected handlers such as OnDragDrop are declared by
			// framework base classes.
			for (Type type = owner.GetType(); info == null; type = type.BaseType)
			{
				info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			}
			info.Invoke(owner, new object[] { args });
			Application.DoEvents();
		}

		/// <summary>
		/// The first control of the type among the children of a control, at any depth, or null.
		/// </summary>
		public static T FindControl<T>(Control parent) where T : Control
		{
			foreach (Control control in parent.Controls)
			{
				// Depth first, so the first match in child order wins over a later sibling's
				// match.
				T found = control as T ?? FindControl<T>(control);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Types a text into a cell and leaves it for another cell, as a user does.
		/// </summary>
		/// <returns>False if the grid refused the text (the cell stays in edit mode).</returns>
		public static bool EditCell(DataGridView grid, int row, int column, string text, int nextColumn)
		{
			grid.CurrentCell = grid.Rows[row].Cells[column];
			grid.BeginEdit(true);
			grid.EditingControl.Text = text;
			// Marking the cell dirty makes the grid commit and validate the text when the current
			// cell moves.
			grid.NotifyCurrentCellDirty(true);
			try
			{
				// Moving the current cell triggers validation. A refused value makes the move
				// throw.
				grid.CurrentCell = grid.Rows[row].Cells[nextColumn];
			}
			catch (InvalidOperationException)
			{
				// the cell refused the value
			}
			Application.DoEvents();
			// Accepted when the grid left edit mode or the current cell moved off the column.
			return !grid.IsCurrentCellInEditMode || grid.CurrentCell.ColumnIndex != column;
		}

		/// <summary>
		/// Picks an entry in a combo-box cell and leaves the cell, as a user does.
		/// </summary>
		public static void Choose(DataGridView grid, int row, int column, object value)
		{
			grid.CurrentCell = grid.Rows[row].Cells[column];
			grid.BeginEdit(true);
			((ComboBox)grid.EditingControl).SelectedValue = value;
			grid.NotifyCurrentCellDirty(true);
			grid.EndEdit();
			Application.DoEvents();
		}

		/// <summary>
		/// Types a name into the name box of an edit view and leaves the box.
		/// </summary>
		public static void Rename(CommonView view, string name)
		{
			TextBox txtName = (TextBox)view.Controls.Find("txtName_", true)[0];
			txtName.Focus();
			txtName.Text = name;
			// Moving focus on raises the name box's leave and validation handling, which commits
			// the name.
			view.SelectNextControl(txtName, true, true, true, true);
			Application.DoEvents();
		}

		/// <summary>
		/// The ids of the objects, in their order.
		/// </summary>
		public static int[] Ids(IEnumerable<BaseObject> objects)
		{
			List<int> ids = new List<int>();
			foreach (BaseObject item in objects)
			{
				ids.Add(item.Id);
			}
			return ids.ToArray();
		}

		private ToolStripMenuItem EditMenu
		{
			get { return (ToolStripMenuItem)Form.MainMenuStrip.Items[1]; }
		}

		private static DescriptorNode FindNode(TreeNodeCollection nodes, Type viewType, int id)
		{
			foreach (TreeNode treeNode in nodes)
			{
				DescriptorNode node = treeNode as DescriptorNode;
				// Only nodes bound to a view of exactly that type count. Open's default id 0
				// matches nodes with id 0.
				if (node != null && node.AssociatedView != null && node.AssociatedView.GetType() == viewType && node.Id == id)
				{
					return node;
				}
				DescriptorNode child = FindNode(treeNode.Nodes, viewType, id);
				if (child != null)
				{
					return child;
				}
			}
			return null;
		}
	}
}
