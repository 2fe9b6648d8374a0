/*
 * Edits one BALANCE interstage condition of a stage program in place. It swaps each stored new
 * value with the current one, so the same Do serves as both redo and undo. Before Do, each field
 * holds the value to write; after Do, it holds the value that was overwritten. Id, start times and
 * notes are swapped, while the name is always looked up from the signal control's interstage
 * program for the target id. A change of the original start goes through remove and re-add on the
 * program.
 */
using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to change the properties of a BALANCE interstage condition in a stage program.
    /// Do and Undo have the same call for getting the new state.
    /// </summary>
    class ChangeBalanceInterstageParameterCommand : ICommand
    {
        private SignalControl signalControl_ = null;
        private Configuration configuration_ = null;
        private StageProgram signalProgram_ = null;
        /// <summary>
        /// id_ is the id the condition is looked up under on the next Do, and newId_ is the id it
        /// receives. Both trade places on each Do: with 3 and 5, the first Do looks up 3 and sets
        /// 5, and the next one looks up 5 and sets 3 again.
        /// </summary>
        private int id_;
        private int newId_;
        private int newEarliestStart_;
        private int newOriginalStart_;
        private int newLatestStart_;
        private string newNotes_;
        private string description_;

        public ChangeBalanceInterstageParameterCommand(SignalControl signalControl
            , Configuration configuration
            , StageProgram signalProgram
            , int id
            , int newId
            , int newEarliestStart
            , int newOriginalStart
            , int newLatestStart
            , string newNotes)
        {
            signalControl_ = signalControl;
            configuration_ = configuration;
            signalProgram_ = signalProgram;
            id_ = id;
            newId_ = newId;
            newEarliestStart_ = newEarliestStart;
            newOriginalStart_ = newOriginalStart;
            newLatestStart_ = newLatestStart;
            newNotes_ = newNotes;

            description_
                = String.Format(Translator.DoBalanceTranslation(@"Change BALANCE interstage parameter of signal program {0} and interstage {1}.")
                              , signalProgram_.Id
                              , id);
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
        }

        public void Do(object sender)
        {
            BalanceInterstageParameter otherParameter
                = signalProgram_.GetBalanceInterstageParameter(id_);

            // The name is not kept for the swap; the reverse Do rebuilds it from the interstage
            // program of the old id.
            otherParameter.Name = signalControl_.GetInterstageProgram(newId_).Name;

            int valueI = id_;
            id_ = newId_;
            otherParameter.Id = newId_;
            newId_ = valueI;

            // EarliestStart
            valueI = otherParameter.EarliestInterstageStart;
            otherParameter.EarliestInterstageStart = newEarliestStart_;
            newEarliestStart_ = valueI;

            // OriginalStart
            if (otherParameter.OriginalInterstageStart != newOriginalStart_)
            {
                // This runs only when the value really differs; otherwise newOriginalStart_ keeps
                // its value, which still matches the stored one for the reverse call.
                int oldOriginalStart_ = otherParameter.OriginalInterstageStart;
                // Remove and add because of the address of the hash table.
                signalProgram_.RemoveBalanceInterstageParameter(id_);

                otherParameter.OriginalInterstageStart = newOriginalStart_;
                signalProgram_.AddBalanceInterstageParameter(otherParameter);

                // Keeping the previous original start lets the reverse Do restore it through the
                // same remove and re-add path.
                newOriginalStart_ = oldOriginalStart_;
            }
            // LatestStart
            valueI = otherParameter.LatestInterstageStart;
            otherParameter.LatestInterstageStart = newLatestStart_;
            newLatestStart_ = valueI;

            // Notes
            string valueS = otherParameter.Notes;
            otherParameter.Notes = newNotes_;
            newNotes_ = valueS;
        }

        public void Undo(object sender)
        {
            // The same as Do.
            Do(sender);
        }

        public bool Check(object sender)
        {
            return true;
        }

        #endregion
    }
}
