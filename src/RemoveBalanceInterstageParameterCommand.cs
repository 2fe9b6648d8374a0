/*
 * Removes one BALANCE interstage condition from a stage program by id and can put it back. The
 * constructor fetches the condition object at that moment and keeps a reference to it, and Undo
 * adds that same object again. Check is true only while a condition with the id exists, so a
 * caller can use it to keep Do from running on an absent entry.
 */
using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to remove a BALANCE interstage condition from a stage program.
    /// </summary>
    class RemoveBalanceInterstageParameterCommand : ICommand
    {
        private StageProgram signalProgram_ = null;
        private int id_;
        private string description_;
        private BalanceInterstageParameter balanceInterstageParameter_ = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="signalProgram">signalProgram</param>
        /// <param name="id">The id of the interstage conditions.</param>
        public RemoveBalanceInterstageParameterCommand(StageProgram signalProgram
                                                     , int id)
        {
            signalProgram_ = signalProgram;
            id_ = id;

            balanceInterstageParameter_
                = signalProgram_.GetBalanceInterstageParameter(id_);

            // The description names the condition by its Name rather than its id and is written
            // through the protected setter.
            Description
                = String.Format(Translator.DoBalanceTranslation(@"Remove BALANCE interstage {0}.")
                              , balanceInterstageParameter_.Name);
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
            protected set { description_ = value; }
        }

        public void Do(object sender)
        {
            signalProgram_.RemoveBalanceInterstageParameter(id_);
        }

        public void Undo(object sender)
        {
            // Re-adds the instance captured in the constructor, so any changes made to that object
            // since then come back with it.
            signalProgram_.AddBalanceInterstageParameter(balanceInterstageParameter_);
        }

        public bool Check(object sender)
        {
            BalanceInterstageParameter be = signalProgram_.GetBalanceInterstageParameter(id_);
            return (be != null);
        }

        #endregion
    }
}
