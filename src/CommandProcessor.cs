using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Runs every change of the model as a command and keeps the commands for undo and redo.
	/// Commands between a <see cref="TransactionBegin"/> and a <see cref="TransactionEnd"/> marker
	/// (see <see cref="Transaction"/>) are undone and redone as one step.
	/// </summary>
	public class CommandProcessor
	{
		#region Fields
		// the commands done (up to position_) and undone (from position_ on), in the order they were done
		private List<ICommand> commands_ = new List<ICommand>();
		private int position_;
		// for each running transaction: the position at which it began (a transaction begun while
		// another runs joins it; only the outermost one has begin/end markers)
		private List<int> transactionStarts_ = new List<int>();
		#endregion Fields

		#region Events
		/// <summary>
		/// A command has been done.
		/// </summary>
		public event CommandEventHandler CommandDone;

		/// <summary>
		/// A command has been undone (by undo or by cancelling a transaction).
		/// </summary>
		public event CommandEventHandler CommandUndone;

		/// <summary>
		/// A command has been redone.
		/// </summary>
		public event CommandEventHandler CommandRedone;
		#endregion Events

		#region Properties
		/// <summary>
		/// True while a transaction is running.
		/// </summary>
		public bool IsTransactionRunning
		{
			get { return transactionStarts_.Count > 0; }
		}

		/// <summary>
		/// Description of the step that <see cref="Undo"/> would undo; empty if there is none.
		/// </summary>
		public string UndoDescription
		{
			get { return CanUndo() ? commands_[position_ - 1].Description : string.Empty; }
		}

		/// <summary>
		/// Description of the step that <see cref="Redo"/> would redo; empty if there is none.
		/// </summary>
		public string RedoDescription
		{
			get { return CanRedo() ? commands_[position_].Description : string.Empty; }
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// Checks the command, does it and records it for undo. Commands undone before are dropped.
		/// </summary>
		/// <param name="sender">The object that issues the command.</param>
		/// <param name="command">The command.</param>
		/// <returns>True if the command was applicable and has been done.</returns>
		public bool AddCommand(object sender, ICommand command)
		{
			if (!command.Check(this))
			{
				return false;
			}
			DoAndRecord(sender, command);
			return true;
		}

		/// <summary>
		/// True if there is a step to undo (and no transaction is running).
		/// </summary>
		public bool CanUndo()
		{
			return 0 < position_ && !IsTransactionRunning;
		}

		/// <summary>
		/// True if there is a step to redo (and no transaction is running).
		/// </summary>
		public bool CanRedo()
		{
			return position_ < commands_.Count && !IsTransactionRunning;
		}

		/// <summary>
		/// Undoes the last step: the last command, or the last transaction as a whole.
		/// </summary>
		public void Undo()
		{
			if (!CanUndo())
			{
				return;
			}
			int depth = 0;
			do
			{
				position_--;
				ICommand command = commands_[position_];
				if (command is TransactionEnd)
				{
					depth++;
				}
				else if (command is TransactionBegin)
				{
					depth--;
				}
				command.Undo(this);
				OnCommandUndone(new CommandEventArgs(command));
			}
			while (0 < depth && 0 < position_);
		}

		/// <summary>
		/// Redoes the step undone last: a command, or a transaction as a whole.
		/// </summary>
		public void Redo()
		{
			if (!CanRedo())
			{
				return;
			}
			int depth = 0;
			do
			{
				ICommand command = commands_[position_];
				position_++;
				if (command is TransactionBegin)
				{
					depth++;
				}
				else if (command is TransactionEnd)
				{
					depth--;
				}
				command.Do(this);
				OnCommandRedone(new CommandEventArgs(command));
			}
			while (0 < depth && position_ < commands_.Count);
		}

		/// <summary>
		/// Begins a transaction: the commands added until it is committed form one undo step.
		/// A transaction begun while another runs joins that one.
		/// </summary>
		/// <param name="description">Description of the transaction.</param>
		public void BeginTransaction(string description)
		{
			int start = position_;
			if (IsTransactionRunning || AddCommand(this, new TransactionBegin(description)))
			{
				transactionStarts_.Add(start);
			}
		}

		/// <summary>
		/// Commits the transaction begun last. An outermost transaction that holds no command is dropped.
		/// </summary>
		/// <param name="description">Description of the transaction.</param>
		public void CommitTransaction(string description)
		{
			if (!IsTransactionRunning)
			{
				return;
			}
			if (1 < transactionStarts_.Count)
			{
				transactionStarts_.RemoveAt(transactionStarts_.Count - 1);
				return;
			}
			int start = transactionStarts_[0];
			if (position_ == start + 1)
			{
				transactionStarts_.Clear();
				ICommand begin = commands_[start];
				commands_.RemoveAt(start);
				position_--;
				OnCommandUndone(new CommandEventArgs(begin));
				return;
			}
			TransactionEnd end = new TransactionEnd(description);
			if (end.Check(this))
			{
				// the transaction has ended when the end marker is reported
				transactionStarts_.Clear();
				DoAndRecord(this, end);
			}
		}

		/// <summary>
		/// Cancels the transaction begun last: undoes the commands added since it began and forgets them.
		/// </summary>
		public void CancelTransaction()
		{
			if (!IsTransactionRunning)
			{
				return;
			}
			int start = transactionStarts_[transactionStarts_.Count - 1];
			transactionStarts_.RemoveAt(transactionStarts_.Count - 1);
			List<ICommand> undone = new List<ICommand>();
			while (start < position_)
			{
				position_--;
				ICommand command = commands_[position_];
				command.Undo(this);
				undone.Add(command);
			}
			commands_.RemoveRange(start, commands_.Count - start);
			// reported once they are forgotten, so that nothing is left to redo
			foreach (ICommand command in undone)
			{
				OnCommandUndone(new CommandEventArgs(command));
			}
		}
		/// <summary>
		/// Does a checked command and records it; commands undone before are dropped.
		/// </summary>
		private void DoAndRecord(object sender, ICommand command)
		{
			command.Do(sender);
			if (position_ < commands_.Count)
			{
				commands_.RemoveRange(position_, commands_.Count - position_);
			}
			commands_.Add(command);
			position_++;
			OnCommandDone(new CommandEventArgs(command));
		}
		#endregion Methods

		#region Event raising
		/// <summary>
		/// Raises <see cref="CommandDone"/>.
		/// </summary>
		protected virtual void OnCommandDone(CommandEventArgs e)
		{
			if (CommandDone != null)
			{
				CommandDone(this, e);
			}
		}

		/// <summary>
		/// Raises <see cref="CommandUndone"/>.
		/// </summary>
		protected virtual void OnCommandUndone(CommandEventArgs e)
		{
			if (CommandUndone != null)
			{
				CommandUndone(this, e);
			}
		}

		/// <summary>
		/// Raises <see cref="CommandRedone"/>.
		/// </summary>
		protected virtual void OnCommandRedone(CommandEventArgs e)
		{
			if (CommandRedone != null)
			{
				CommandRedone(this, e);
			}
		}
		#endregion Event raising
	}
}
