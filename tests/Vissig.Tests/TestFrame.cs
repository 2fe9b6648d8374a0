using System;
using System.Windows.Forms;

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
			bool done = Form.CommandProcessor.AddCommand(this, command);
			Application.DoEvents();
			return done;
		}

		/// <summary>
		/// Edit > Undo.
		/// </summary>
		public void Undo()
		{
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

		public void Dispose()
		{
			Form.Close();
			Form.Dispose();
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
