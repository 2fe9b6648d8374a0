using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// This class is used by code as follows:
    /// 
    /// using( Transaction transaction = new Transaction(commandProcessor, "Long transaction") ) {
    /// }
    /// </summary>
    public class Transaction : IDisposable
    {
        #region Fields

        /// <summary>
        /// Set only by Commit. Dispose commits only if this is true, so leaving the using block
        /// without calling Commit, for example through an exception, cancels the transaction.
        /// </summary>
        private bool isFinished_ = false;
        private CommandProcessor commandProcessor_;
        #endregion Fields
        /// <summary>
        /// Passed to CommitTransaction, the same text that was given to BeginTransaction.
        /// </summary>
        private readonly string description_;

        #region Construction
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commandProcessor"></param>
        /// <param name="description"></param>
        public Transaction(CommandProcessor commandProcessor, string description)
        {
            description_ = description;
            commandProcessor_ = commandProcessor;
            // Creating the object already opens the transaction, so every instance must be
            // disposed to close it.
            commandProcessor_.BeginTransaction(description);
        }
        #endregion Construction

        #region IDisposable Members
        /// <summary>
        /// Dispose the transaction that either commits or cancels.
        /// </summary>
        public void Dispose()
        {
            // Whether the transaction is committed or cancelled is decided only here, at dispose
            // time.
            if (isFinished_)
            {
                commandProcessor_.CommitTransaction(description_);
            }
            else
            {
                commandProcessor_.CancelTransaction();
            }
        }
        #endregion IDisposable Members

        #region Methods
        /// <summary>
        /// Marks the transaction as committable.
        /// </summary>
        public void Commit()
        {
            // Commit does not commit anything by itself. It only marks the transaction, and
            // Dispose does the actual commit.
            isFinished_ = true;
        }
        #endregion Methods
    }

    /// <summary>
    /// Used as EventArgs for all commands regarding events.
    /// </summary>
    public class CommandEventArgs : EventArgs
    {
        #region Construction
        public CommandEventArgs(ICommand command)
        {
            command_ = command;
        }
        #endregion Construction

        #region Properties
        public ICommand Command
        {
            get
            {
                return command_;
            }
        }
        #endregion Properties

        #region Fields
        private ICommand command_;
        #endregion Fields
    }

    #region TransactionBegin/End
    /// <summary>
    /// This command marks the beginning of a command transaction. It should always 
    /// be used and not created directly.
    /// </summary>
    public class TransactionBegin : ICommand
    {
        #region Fields
        private string description_;
        #endregion Fields

        #region Construction
        public TransactionBegin(string description)
        {
            description_ = description;
        }
        #endregion Construction

        #region Properties
        public string Description
        {
            get { return (description_); }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Do nothing.
        /// </summary>
        /// <param name="sender"></param>
        public void Do(object sender)
        {
        }

        /// <summary>
        /// Do nothing.
        /// </summary>
        /// <param name="sender"></param>
        public void Undo(object sender)
        {
        }

        /// <summary>
        /// Check applicability: This commmand can be executed only if transaction is not already running.
        /// </summary>
        /// <param name="sender"></param>
        public bool Check(object sender)
        {
            // Opening a transaction is refused while another one is running, so transactions
            // cannot be nested. sender must be the CommandProcessor, because the cast throws for
            // any other object.
            return (false == ((CommandProcessor)sender).IsTransactionRunning);
        }
        #endregion Methods
    }

    /// <summary>
    /// This command marks the end of a command transaction. It should always 
    /// be used and not created directly.
    /// </summary>
    public class TransactionEnd : ICommand
    {
        #region Fields
        private string description_;
        #endregion Fields

        #region Construction
        public TransactionEnd(string description)
        {
            description_ = description;
        }
        #endregion Construction

        #region Properties
        public string Description
        {
            get { return (description_); }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Do nothing.
        /// </summary>
        /// <param name="sender"></param>
        public void Do(object sender)
        {
        }

        /// <summary>
        /// Do nothing.
        /// </summary>
        /// <param name="sender"></param>
        public void Undo(object sender)
        {
        }

        /// <summary>
        /// Check applicability: This commmand can be executed only if a transaction is running.
        /// </summary>
        /// <param name="sender"></param>
        public bool Check(object sender)
        {
            // Closing a transaction is allowed only while one is running. sender must be the
            // CommandProcessor, just as for TransactionBegin.
            return (true == ((CommandProcessor)sender).IsTransactionRunning);
        }
        #endregion Methods
    }
    #endregion TransactionBegin/End

}
