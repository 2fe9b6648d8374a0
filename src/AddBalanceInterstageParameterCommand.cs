/*
 * Adds a new BALANCE interstage condition with a given id and name to one stage program as an
 * undoable command. The constructor only stores its inputs and formats the description. Do builds
 * a fresh BalanceInterstageParameter from the stored references and hands it to the program, and
 * Undo removes the entry again by the same id. Check is true only while the program holds no
 * condition under that id, so a caller can use it to keep Do from adding a second one.
 */
using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Command in order to add a BALANCE interstage condition to a stage program.
    /// </summary>
    class AddBalanceInterstageParameterCommand : ICommand
    {
        private SignalControl signalControl_ = null;
        private Configuration configuration_ = null;
        private StageProgram signalProgram_ = null;
        private int id_;
        private string name_ = null;
        private string description_;

        public AddBalanceInterstageParameterCommand(SignalControl signalControl
                                                  , Configuration configuration
                                                  , StageProgram signalProgram
                                                  , int id
                                                  , string name)
        {
            signalControl_ = signalControl;
            configuration_ = configuration;
            signalProgram_ = signalProgram;
            id_ = id;
            name_ = name;

            description_
                = String.Format(Translator.DoBalanceTranslation(@"Add new BALANCE interstage {0}.")
                              , id_);
        }

        #region ICommand Members

        public string Description
        {
            get { return description_; }
        }

        /// <summary>
        /// Each call builds a new object, so a Do after an Undo inserts a different instance with
        /// the same id, name and owners.
        /// </summary>
        public void Do(object sender)
        {
            BalanceInterstageParameter balanceInterstageParameter
                = new BalanceInterstageParameter(id_
                                               , name_
                                               , signalProgram_
                                               , signalControl_
                                               , configuration_
                                               , true);

            signalProgram_.AddBalanceInterstageParameter(balanceInterstageParameter);
        }

        public void Undo(object sender)
        {
            // Removal goes by id only, so whatever object the program holds under id_ at that
            // moment is removed.
            signalProgram_.RemoveBalanceInterstageParameter(id_);
        }

        public bool Check(object sender)
        {
            return (signalProgram_.GetBalanceInterstageParameter(id_) == null);
        }

        #endregion
    }
}
