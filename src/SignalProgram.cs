/*
 * A signal program with its own offset and switch point, whose group programs are
 * SignalGroupSignalProgram objects. Initialize and Validate both recompute each group's states
 * from its commands before validating it. Initialize keeps going after a failure and combines the
 * results, while Validate stops at the first invalid group, and InitializeOptimal always returns
 * false.
 */
namespace DRAVOLIA.Vision.Vissig
{
    using System;

    [Serializable]
    public class SignalProgram : SignalGroupBasedSignalProgram
    {
        private int offset_;
        private int switchPoint_;

        public SignalProgram( int id )
            : base(id, true)
        {
        }

        public override object Clone()
        {
            // The base clone is followed by copying the two fields this class adds.
            SignalProgram program = (SignalProgram)base.Clone();
            program.offset_ = offset_;
            program.switchPoint_ = switchPoint_;
            return program;
        }

        public override bool Initialize( SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration )
        {
            bool ok = true;
            foreach ( BaseSignalGroupProgram program in SignalGroupPrograms )
            {
                SignalStateSequence sequence = configuration.GetSignalStateSequence( program.SignalSequence );
                // A group counts as failed when its states cannot be computed, and also when its
                // own validation fails.
                ok &= program.ComputeStatesFromCommands( sequence ) != null;

                string errorText;
                ok &= program.Validate( signalControl, configuration, userConfiguration, out errorText );
            }
            return ok;
        }

        public override bool InitializeOptimal( SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration )
        {
            // This program type has no optimization, so the method always returns false.
            return false;
        }

        public override bool Validate( SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration )
        {
            foreach ( BaseSignalGroupProgram program in SignalGroupPrograms )
            {
                SignalStateSequence sequence = configuration.GetSignalStateSequence(program.SignalSequence);
                program.ComputeStatesFromCommands( sequence );

                string errorText;
                if (!program.Validate( signalControl, configuration, userConfiguration, out errorText ) )
                {
                    return false;
                }
            }
            return true;
        }

        protected override BaseSignalGroupProgram CreateSignalGroupProgram( int id, SignalControl signalControl, Configuration configuration )
        {
            return new SignalGroupSignalProgram( this, id );
        }

        public override int Offset
        {
            get { return offset_; }
            set { offset_ = value; }
        }

        public override int SwitchPoint
        {
            get { return switchPoint_; }
            set { switchPoint_ = value; }
        }
    }
}
