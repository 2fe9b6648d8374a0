/*
 * Models the transition program between two stages: one signal-group program per group that is
 * active in either stage, a cycle time, and each group's green window. InitializeOptimal is the
 * core step. It sorts groups into unchanged ones, which get default programs, and changing ones.
 * The changing groups feed an InterstageCalculation with green limits and intergreens from the
 * default matrix, and its results set CycleTime and each group's green interval. The
 * RequiresIncreasingCycleTimes overloads rerun this on a clone with other durations or another
 * sequence and compare cycle times. Validate derives activations back from the computed states and
 * checks them against the stages.
 */
namespace DRAVOLIA.Vision.Vissig
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    public class InterstageProgram : SignalGroupBasedSignalProgram
    {
        /// <summary>
        /// Stage ids are resolved through SignalControl.GetStage and may refer to no stage;
        /// InitializeOptimal() and Validate handle that case.
        /// </summary>
        private int fromStage_;
        private int toStage_;

        /// <summary>
        /// Set from CycleTime by InitializeOptimal only under one license package type; otherwise
        /// it changes only through the property.
        /// </summary>
        private int virtualCycleTime_;

        public InterstageProgram( int id, int fromStage, int toStage )
            : base(id, false)
        {
            fromStage_  = fromStage;
            toStage_    = toStage;
        }

        public int ToStage
        {
            get
            {
                return toStage_;
            }

            set
            {
                toStage_ = value;
            }
        }

        public int FromStage
        {
            get
            {
                return fromStage_;
            }

            set
            {
                fromStage_ = value;
            }
        }

        public int VirtualCycleTime
        {
            get { return virtualCycleTime_; }
            set { virtualCycleTime_ = value; }
        }

        /// <summary>
        /// Takes the largest end and the smallest start over all group programs. With no programs,
        /// the result is (0, CycleTime). Example: ends 12 and 18, starts 30 and 25 give minimalEnd
        /// 18 and maximalStart 25.
        /// </summary>
        public void GetMinimalEndAndMaximalStart( out int minimalEnd, out int maximalStart, SignalControl signalControl, Configuration configuration )
        {
            minimalEnd    = 0;
            maximalStart  = CycleTime;

            foreach ( SignalGroupInterstageProgram signalProgram in SignalGroupPrograms )
            {
                int end;
                int start;

                signalProgram.GetMinimalEndAndMaximalStart( out end, out start, signalControl, configuration );

                if ( end > minimalEnd )
                {
                    minimalEnd = end;
                }
                if ( start < maximalStart )
                {
                    maximalStart = start;
                }
            }
        }

        public void CreateSignalGroupPrograms( SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration )
        {
            // Both stage ids must resolve here, because the stages are used without a null check.
            Stage fromStage = signalControl.GetStage(fromStage_);
            Stage toStage = signalControl.GetStage(toStage_);

            CreateSignalGroupPrograms( signalControl, configuration, userConfiguration, fromStage.GetSignalGroupActivations(), toStage.GetSignalGroupActivations() );
        }

        public void CreateSignalGroupPrograms( SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, IDictionary<int, StageActivation> fromStageActivations, IDictionary<int, StageActivation> toStageActivations )
        {
            // A program is added for each group active in either stage. Both dictionaries must
            // hold every group id, or the indexer throws KeyNotFoundException.
            foreach ( SignalGroup signalGroup in signalControl.SignalGroups )
            {
                StageActivation fromActivation = fromStageActivations[signalGroup.Id];
                StageActivation toActivation = toStageActivations[signalGroup.Id];

                if ( fromActivation != StageActivation.Unknown || toActivation != StageActivation.Unknown )
                {
                    AddSignalGroupProgram( signalGroup.Id, signalControl, configuration );
                }
            }

            // Group id 0 with null overrides means no group gets changed state durations.
            InitializeOptimal( signalControl, configuration, userConfiguration, fromStageActivations, toStageActivations, 0, null );
        }

        /// <summary>
        /// Runs a trial on a clone, so this program stays unchanged. It fixes one state of one
        /// group to defaultDuration, re-optimizes, and returns true only if the clone's cycle time
        /// exceeds this one's.
        /// </summary>
        public bool RequiresIncreasingCycleTimes( SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, int signalGroupId, int state, int defaultDuration )
        {
            // Maps a display state to the duration that replaces its default, for group
            // signalGroupId only.
            Dictionary<int, int> states = new Dictionary<int, int>();
            states.Add( state, defaultDuration );

            InterstageProgram program = (InterstageProgram)Clone();

            SignalGroupInterstageProgram interstage = (SignalGroupInterstageProgram)program.GetSignalGroupProgram( signalGroupId );
            if ( interstage == null )
            {
                return false;
            }

            // The fixed state is changed before the activations are read, because they are derived
            // from the clone's commands.
            interstage.ChangeFixedState( new SignalStatePair( state, defaultDuration ) );

            Dictionary<int, StageActivation> fromStageActivations = program.GetStageActivationsAtBegin( signalControl, configuration );
            Dictionary<int, StageActivation> toStageActivations   = program.GetStageActivationsAtEnd  ( signalControl, configuration );

            // A group that is unknown at both ends takes no part in the optimization, so the
            // change cannot matter.
            if ( fromStageActivations[signalGroupId] == StageActivation.Unknown
                && toStageActivations  [signalGroupId] == StageActivation.Unknown )
            {
                return false;
            }

            program.InitializeOptimal( signalControl, configuration, userConfiguration, fromStageActivations, toStageActivations, signalGroupId, states );

            // CycleTime here is this program's value, which the trial leaves as it was.
            return (CycleTime < program.CycleTime);
        }

        /// <summary>
        /// The same trial, but it gives the group another signal sequence and uses each of that
        /// sequence's states with its default duration for the group.
        /// </summary>
        public bool RequiresIncreasingCycleTimes( SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, int signalGroupId, int sequenceId )
        {
            InterstageProgram program = (InterstageProgram)Clone();

            SignalStateSequence sequence = configuration.GetSignalStateSequence( sequenceId );

            Dictionary<int, int> states = new Dictionary<int, int>();
            SignalGroup signalGroup = signalControl.GetSignalGroup( signalGroupId );
            foreach (SignalState state in sequence.SignalStates)
            {
                // Dictionary.Add throws if two states of the sequence share a Display value.
                states.Add( state.Display, state.GetDefaultDuration(signalGroup) );
            }

            // The activations are read from the clone before its sequence is switched, so they
            // reflect the current commands.
            SignalGroupInterstageProgram signalGroupProgram = (SignalGroupInterstageProgram) program.GetSignalGroupProgram( signalGroupId );
            Dictionary<int, StageActivation> fromStageActivations = program.GetStageActivationsAtBegin( signalControl, configuration );
            Dictionary<int, StageActivation> toStageActivations   = program.GetStageActivationsAtEnd  ( signalControl, configuration );
            if ( signalGroupProgram == null || ( fromStageActivations[signalGroupId] == StageActivation.Unknown && toStageActivations[signalGroupId] == StageActivation.Unknown ))
            {
                return false;
            }

            signalGroupProgram.SignalSequence = sequenceId;
            program.InitializeOptimal( signalControl, configuration, userConfiguration, fromStageActivations, toStageActivations, signalGroupId, states );

            return (CycleTime < program.CycleTime);
        }

        public override bool Initialize( SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration )
        {
            // States are recomputed for every group before Validate, which derives the stage
            // activations from them.
            foreach ( BaseSignalGroupProgram program in SignalGroupPrograms )
            {
                SignalStateSequence sequence = configuration.GetSignalStateSequence( program.SignalSequence );
                program.ComputeStatesFromCommands( sequence );
            }

            return Validate( signalControl, configuration, userConfiguration );
        }

        /// <summary>
        /// Resolves both stages and builds activations for any stage that is missing, then runs the
        /// full optimization without overrides.
        /// </summary>
        public override bool InitializeOptimal( SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration )
        {
            Stage fromStage = signalControl.GetStage(fromStage_);
            Stage toStage   = signalControl.GetStage(toStage_);

            IDictionary<int, StageActivation> fromStageActivations = null;
            IDictionary<int, StageActivation> toStageActivations   = null;
            // For a missing stage, each group program gets an activation from its control's
            // default sequence when that sequence has both a green and a red state, and Unknown
            // otherwise.
            if ( fromStage == null )
            {
                fromStageActivations = new SortedDictionary<int, StageActivation>();
            }
            else
            {
                fromStageActivations = fromStage.GetSignalGroupActivations();
            }
            if ( toStage == null )
            {
                toStageActivations = new SortedDictionary<int, StageActivation>();
            }
            else
            {
                toStageActivations = toStage.GetSignalGroupActivations();
            }
            if ( fromStage == null || toStage == null )
            {
                foreach ( SignalGroupInterstageProgram signalGroupProgram in SignalGroupPrograms )
                {
                    SignalGroup        signalGroup     = signalControl.GetSignalGroup( signalGroupProgram.Id );
                    SignalStateSequence defaultSequence = configuration.GetSignalStateSequence( signalGroup.DefaultSignalSequence );
                    if ( defaultSequence != null && defaultSequence.GetGreenState() != null && defaultSequence.GetRedState() != null )
                    {
                        if ( fromStage == null )
                        {
                            fromStageActivations.Add( signalGroupProgram.Id, signalGroupProgram.GetFromStageActivation(defaultSequence) );
                        }
                        if ( toStage == null )
                        {
                            toStageActivations.Add( signalGroupProgram.Id, signalGroupProgram.GetToStageActivation(defaultSequence) );
                        }
                    }
                    else
                    {
                        if ( fromStage == null )
                        {
                            fromStageActivations.Add( signalGroupProgram.Id, StageActivation.Unknown );
                        }
                        if ( toStage == null )
                        {
                            toStageActivations.Add( signalGroupProgram.Id, StageActivation.Unknown );
                        }
                    }
                }
            }
            
            return InitializeOptimal( signalControl, configuration, userConfiguration, fromStageActivations, toStageActivations, 0, null );
        }

        /// <summary>
        /// Returns false, leaving CycleTime and the group programs unchanged, when the calculation
        /// finds no solution. Changing groups become positions 0..last-1 in the parallel lists and
        /// are numbered 1..last inside the calculation.
        /// </summary>
        public bool InitializeOptimal( SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, IDictionary<int, StageActivation> fromStageActivations, IDictionary<int, StageActivation> toStageActivations, int signalGroupId, IDictionary<int, int> diffStates )
        {
            List<int> defaultPrograms = new List<int>();
            List<int> programs        = new List<int>();
            List<int> greenEnd        = new List<int>();
            List<int> greenStart      = new List<int>();
            List<int> greenDuration   = new List<int>();
            List<int> preferences     = new List<int>();
            List<bool>restricted      = new List<bool>();
            IDictionary<int, int> sgDiffStates = null;
            // last counts the changing groups, so preferences[last] addresses the entry just added
            // for the current group.
            int last = 0;
            foreach ( SignalGroupInterstageProgram signalGroupProgram in SignalGroupPrograms )
            {
                StageActivation fromActivation = fromStageActivations[signalGroupProgram.Id];
                StageActivation toActivation   = toStageActivations  [signalGroupProgram.Id];
                // Examples: On to On, Off to Off, or Unknown at either end all take the default
                // path.
                if ( fromActivation == toActivation || fromActivation == StageActivation.Unknown || toActivation == StageActivation.Unknown )
                {
                    defaultPrograms.Add( signalGroupProgram.Id );
                }
                else
                {
                    // diffState
                    if ( signalGroupProgram.Id == signalGroupId )
                    {
                        // Overrides apply only to the group whose id equals signalGroupId; every
                        // other group uses its normal durations.
                        sgDiffStates = diffStates;
                    }
                    else
                    {
                        sgDiffStates = null;
                    }

                    programs.Add( signalGroupProgram.Id );
                    // Each group starts at -100 and is overwritten with 1 or 100 below when the
                    // matching user option is set.
                    preferences.Add( -100 );

                    SignalGroup signalGroup = signalControl.GetSignalGroup( signalGroupProgram.Id );
                    SignalStateSequence sequence = configuration.GetSignalStateSequence( signalGroupProgram.SignalSequence );

                    // A group that is on at the start is marked restricted. Its greenEnd entry is
                    // the green duration at the end, greenStart is 0, and greenDuration is the red
                    // duration at the start.
                    if (fromActivation == StageActivation.On)
                    {
                        restricted.Add( true );
                        greenEnd.Add( signalGroup.GetGreenDurationAtEnd( sequence, sgDiffStates ) );
                        greenStart.Add( 0 );
                        greenDuration.Add( signalGroup.GetRedDurationAtStart( sequence, sgDiffStates, signalControl.InterstagesUsingMinDurations ) );
                        if (userConfiguration.InterstageOptimizationInFront)
                        {
                            preferences[last] = 1;
                        }
                    }
                    else
                    {
                        // A group that switches on is unrestricted. With minimum durations
                        // enabled, its green state's length, overridden or default, is added to
                        // the green duration at start. Example: length 5 plus 3 gives a greenEnd
                        // entry of 8.
                        restricted.Add( false );
                        int startDuration = 0;
                        if ( signalControl.InterstagesUsingMinDurations )
                        {
                            SignalState greenState = sequence.GetGreenState();
                            if ( greenState != null )
                            {
                                int diffLength;
                                if ( sgDiffStates == null || !sgDiffStates.TryGetValue(greenState.Display, out diffLength) )
                                {
                                    diffLength = signalGroup.GetDefaultSignalStateLength( greenState.Display, greenState.DefaultDuration );
                                }
                                startDuration += diffLength;
                            }
                        }
                        startDuration += signalGroup.GetGreenDurationAtStart(sequence, sgDiffStates);
                        greenEnd.Add( startDuration );
                        greenStart.Add( signalGroup.GetRedDurationAtEnd( sequence, sgDiffStates ) );
                        greenDuration.Add( 0 );
                        if ( userConfiguration.InterstageOptimizationInBack )
                        {
                            preferences[last] = 100;
                        }
                    }
                    last++;
                }
            }

            // The calculation is sized by the number of changing groups, and each list passed
            // holds one entry per group in programs order.
            InterstageCalculation calculation = new InterstageCalculation( last );
            calculation.SetTargetFunction( preferences );
            calculation.RestrictGreenDuration( greenDuration );
            calculation.RestrictGreenEnd();
            calculation.RestrictMinGreen( greenEnd );
            calculation.RestrictGreenStart( greenStart );
            // Intergreens are set only from each restricted group (clearing) to each unrestricted
            // group (entering), using the default matrix. Positions are shifted by one for the
            // calculation's numbering.
            for (int pgm1 = 0; pgm1 < last; pgm1++)
            {
                if (restricted[pgm1])
                {
                    for ( int pgm2 = 0; pgm2 < last; pgm2++ )
                    {
                        if ( pgm1 != pgm2 && !restricted[pgm2] )
                        {
                            int sgId1 = programs[pgm1];
                            int sgId2 = programs[pgm2];

                            IntergreenMatrix matrix = signalControl.GetIntergreenMatrix( signalControl.DefaultIntergreenMatrix );
                            if ( matrix != null )
                            {
                                IntergreenItem item = matrix.GetItem( sgId1, sgId2 );
                                if ( item != null )
                                {
                                    calculation.RestrictInterGreen(pgm1 + 1, pgm2 + 1, item.Time);
                                }
                            }
                        }
                    }
                }
            }
            calculation.LimitGreenEnd( restricted );
            if (!calculation.Compute())
            {
                return false;
            }

            // Result layout: a group at position pos uses results[2*pos-1] and results[2*pos], and
            // the cycle time is at 2*last+1. Example: with last 2, indices 1 to 4 belong to the
            // groups and 5 is the cycle time.
            IList<double> results = calculation.Results;

            CycleTime = (int)results[2 * last + 1];

            if ( userConfiguration != null && userConfiguration.License.IsPackageType( PackageType.Epics ) )
            {
                VirtualCycleTime = CycleTime;
            }

            // Unchanged groups get a default program built from their sequence and both
            // activations.
            for ( int defAct = 0; defAct < defaultPrograms.Count; defAct++ )
            {
                SignalGroupInterstageProgram defaultSignalGroupProgram = (SignalGroupInterstageProgram) GetSignalGroupProgram( defaultPrograms[defAct] );
                SignalStateSequence defaultSignalStateSequence = configuration.GetSignalStateSequence( defaultSignalGroupProgram.SignalSequence );
                defaultSignalGroupProgram.InitializeDefault( signalControl, configuration, defaultSignalStateSequence,
                    fromStageActivations[defaultSignalGroupProgram.Id], toStageActivations[defaultSignalGroupProgram.Id] );
            }

            for ( int pgm = 0; pgm < last; pgm++ )
            {
                int pos = pgm + 1;
                SignalGroupInterstageProgram signalGroupProgram = (SignalGroupInterstageProgram) GetSignalGroupProgram( programs[pgm] );
                SignalGroup signalGroup = signalControl.GetSignalGroup(programs[pgm]);
                SignalStateSequence sequence = configuration.GetSignalStateSequence(signalGroupProgram.SignalSequence);
                IntervalList intervals = new IntervalList();
                StageActivation fromActivation = fromStageActivations[signalGroupProgram.Id];
                StageActivation toActivation = toStageActivations[signalGroupProgram.Id];
                if ( restricted[pgm] )
                {
                    // A restricted group is green from 0 to its result. Example: 7 gives [0,7].
                    IntervalItem item = new IntervalItem( 0, (int) results[2 * pos] );
                    intervals.Add(item);
                    signalGroupProgram.InitializeOptimal( signalControl, configuration, sequence, intervals, fromActivation, toActivation );
                }
                else
                {
                    // An unrestricted group is green from results[2*pos] minus results[2*pos-1] up
                    // to CycleTime. Example: values 4 and 10 with cycle 20 give [6,20].
                    IntervalItem item = new IntervalItem( (int)results[2 * pos] - (int)results[2 * pos - 1], CycleTime );
                    intervals.Add(item);
                    signalGroupProgram.InitializeOptimal( signalControl, configuration, sequence, intervals, fromActivation, toActivation );
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the cycle to the given duration and rebuilds every group program from scratch with
        /// its default sequence. It returns false if any changing group fails to initialize but
        /// still processes the rest; both stages must resolve.
        /// </summary>
        public bool InitializeForVisum( SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, int duration )
        {
            CycleTime = duration;

            Stage fromStage = signalControl.GetStage(fromStage_);
            Stage toStage = signalControl.GetStage(toStage_);

            IDictionary<int, StageActivation> fromStageActivations = fromStage.GetSignalGroupActivations();
            IDictionary<int, StageActivation> toStageActivations   = toStage.GetSignalGroupActivations();

            ClearSignalGroupPrograms();

            bool initializeOk = true;

            foreach (SignalGroup signalGroup in signalControl.SignalGroups)
            {
                StageActivation fromActivation = fromStageActivations[signalGroup.Id];
                StageActivation toActivation   = toStageActivations[signalGroup.Id];

                if ( fromActivation != StageActivation.Unknown || toActivation != StageActivation.Unknown )
                {
                    SignalStateSequence sequence = configuration.GetSignalStateSequence( signalGroup.DefaultSignalSequence );
                    SignalGroupInterstageProgram signalGroupProgram = AddSignalGroupProgram( signalGroup.Id, signalControl, configuration ) as SignalGroupInterstageProgram;
                    signalGroupProgram.SignalSequence = signalGroup.DefaultSignalSequence;

                    // Groups with the same activation at both ends get a default program.
                    if ( fromActivation == toActivation )
                    {
                        signalGroupProgram.InitializeDefault( signalControl, configuration, sequence );
                    }
                    else if ( !signalGroupProgram.InitializeForVisum( signalControl, configuration, sequence, signalGroup, fromActivation, toActivation ) )
                    {
                        initializeOk = false;
                    }
                }
            }

            return initializeOk;
        }

        /// <summary>
        /// Derives the activations from the current states and requires each existing stage to
        /// correspond to them; a missing stage imposes no check. It then validates every group
        /// program, discarding the error text.
        /// </summary>
        public override bool Validate( SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration )
        {
            Dictionary<int, StageActivation> fromStageActivations = GetStageActivationsAtBegin( signalControl, configuration );
            Dictionary<int, StageActivation> toStageActivations   = GetStageActivationsAtEnd  ( signalControl, configuration );

            Stage fromStage = signalControl.GetStage(fromStage_);
            Stage toStage   = signalControl.GetStage(toStage_);
            
            if ( ( fromStage == null || fromStage.CorrespondsTo(fromStageActivations, true) ) && ( toStage == null || toStage.CorrespondsTo(toStageActivations, true) ) )
            {
                foreach ( SignalGroupInterstageProgram program in SignalGroupPrograms )
                {
                    string errorText;
                    if (!program.Validate( signalControl, configuration, userConfiguration, out errorText ))
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        public bool Validate( out string errorText )
        {
            errorText = null;
            return true;
        }

        public bool ValidateEndForEpics( SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, int cycleTime )
        {
            // Applies only under one license package type, and only when some stage program
            // activates this interstage. It then fails when cycleTime exceeds the largest minimal
            // end. Example: ends 12 and 18 with cycleTime 20 give false, and with 18 give true.
            if ( !userConfiguration.License.IsPackageType( PackageType.Epics ) )
            {
                return true;
            }

            bool hasProgram = false;
            foreach ( StageProgram stageProgram in signalControl.StagePrograms() )
            {
                if ( stageProgram.GetInterstageActivation( Id ) )
                {
                    hasProgram = true;
                    break;
                }
            }

            if ( !hasProgram )
            {
                return true;
            }

            int minEnd;
            int maxStart;
            GetMinimalEndAndMaximalStart( out minEnd, out maxStart, signalControl, configuration );
            if ( cycleTime > minEnd )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns On when the first computed state is the sequence's green state, and Off
        /// otherwise, including when the sequence has no green state. It returns Unknown when the
        /// group has no program or its states cannot be computed.
        /// </summary>
        public StageActivation GetStageActivationsAtBegin( SignalControl signalControl, Configuration configuration, SignalGroup signalGroup )
        {
            Debug.Assert( signalControl != null );

            BaseSignalGroupProgram signalGroupProgram = GetSignalGroupProgram(signalGroup.Id);
            if ( signalGroupProgram != null )
            {
                SignalStateSequence sequence = configuration.GetSignalStateSequence(signalGroupProgram.SignalSequence);
                SignalStateList signalGroupStates = signalGroupProgram.ComputeStatesFromCommands(sequence);
                if ( signalGroupStates != null )
                {
                    int state = signalGroupStates.FirstItem.State.State;
                    SignalState greenState = sequence.GetGreenState();
                    if ( greenState == null || state != greenState.Display )
                    {
                        return StageActivation.Off;
                    }
                    else
                    {
                        return StageActivation.On;
                    }
                }
            }
            return StageActivation.Unknown;
        }

        public Dictionary<int, StageActivation> GetStageActivationsAtBegin( SignalControl signalControl, Configuration configuration )
        {
            Debug.Assert( signalControl != null );

            Dictionary<int, StageActivation> signalGroupActivations = new Dictionary<int, StageActivation>();
            foreach ( SignalGroup signalGroup in signalControl.SignalGroups )
            {
                // One entry per signal group of the control, so callers can index any group id.
                signalGroupActivations.Add( signalGroup.Id, GetStageActivationsAtBegin( signalControl, configuration, signalGroup ) );
            }
            return signalGroupActivations;
        }

        public StageActivation GetStageActivationsAtEnd( SignalControl signalControl, Configuration configuration, SignalGroup signalGroup )
        {
            Debug.Assert( signalControl != null );

            BaseSignalGroupProgram signalGroupProgram = GetSignalGroupProgram(signalGroup.Id);
            if ( signalGroupProgram != null )
            {
                SignalStateSequence sequence = configuration.GetSignalStateSequence(signalGroupProgram.SignalSequence);
                SignalStateList signalGroupStates = signalGroupProgram.ComputeStatesFromCommands(sequence);
                if ( signalGroupStates != null )
                {
                    // With a non-zero offset the first item's state is used; otherwise the state
                    // of FirstItem.Previous, the last item of the circular list, is used.
                    int state = ( signalGroupStates.Offset != 0 ? signalGroupStates.FirstItem.State.State : signalGroupStates.FirstItem.Previous.State.State );
                    SignalState greenState = sequence.GetGreenState();
                    if ( greenState == null || state != greenState.Display )
                    {
                        return StageActivation.Off;
                    }
                    else
                    {
                        return StageActivation.On;
                    }
                }
            }
            return StageActivation.Unknown;
        }

        public Dictionary<int, StageActivation> GetStageActivationsAtEnd( SignalControl signalControl, Configuration configuration )
        {
            Debug.Assert( signalControl != null );

            Dictionary<int, StageActivation> signalGroupActivations = new Dictionary<int, StageActivation>();
            foreach ( SignalGroup signalGroup in signalControl.SignalGroups )
            {
                signalGroupActivations.Add( signalGroup.Id, GetStageActivationsAtEnd( signalControl, configuration, signalGroup ) );
            }
            return signalGroupActivations;
        }

        protected override BaseSignalGroupProgram CreateSignalGroupProgram( int id, SignalControl signalControl, Configuration configuration )
        {
            SignalGroupInterstageProgram program = new SignalGroupInterstageProgram( this, id );

            // The default sequence is assigned only when a control is given.
            if ( signalControl != null )
            {
                SignalGroup signalGroup = signalControl.GetSignalGroup( id );
                program.SignalSequence = signalGroup.DefaultSignalSequence;
            }

            return program;
        }

        public SignalStatePair GetGreenDuration( int id, SignalStateSequence signalSequence, Stage stage )
        {
            SignalGroupInterstageProgram program = (SignalGroupInterstageProgram) GetSignalGroupProgram( id );
            // Without a program or commands, the whole cycle counts as complete green if the stage
            // has the group on, and as no green otherwise.
            if ( program == null || program.Commands.Count == 0 )
            {
                SignalStatePair result;
                if ( stage != null && stage.GetSignalGroupActivation(id) == StageActivation.On )
                {
                    result = new SignalStatePair( SignalGroupInterstageProgram.COMPLETE_GREEN, CycleTime );
                }
                else
                {
                    result = new SignalStatePair( SignalGroupInterstageProgram.NO_GREEN, CycleTime );
                }

                return result;
            }
            return program.GetGreenDuration( signalSequence );
        }

        public void SwapSG(int sg1, int sg2)
        {
            // Both programs are fetched before any removal, so each keeps its settings and only
            // takes the other's id.
            SignalGroupInterstageProgram tmpGroup1 = (SignalGroupInterstageProgram)GetSignalGroupProgram(sg1);
            SignalGroupInterstageProgram tmpGroup2 = (SignalGroupInterstageProgram)GetSignalGroupProgram(sg2);

            RemoveSignalGroupProgram(sg2);

            if (tmpGroup1 != null)
            {
                tmpGroup1.Id = sg2;
                AddSignalGroupProgram(tmpGroup1);
            }

            RemoveSignalGroupProgram(sg1);

            if (tmpGroup2 != null)
            {
                tmpGroup2.Id = sg1;
                AddSignalGroupProgram(tmpGroup2);
            }
        }

        public override int Offset
        {
            // An interstage always reports 0 here, and setting either value throws
            // NotSupportedException.
            get { return 0; }
            set { throw new NotSupportedException(); }
        }

        public override int SwitchPoint
        {
            get { return 0;}
            set { throw new NotSupportedException(); }
        }
    }
}
