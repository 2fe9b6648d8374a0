/*
 * Builds and fills a DataTable with one row per signal group of a signal control. Each row holds
 * the id, the name, an optional signal state sequence, the group program object and one integer
 * column per configured signal state value. Initialize fixes the ordered list of used state runs
 * once. CreateColumns must then be called to lay out the columns in that order, and Fill and
 * UpdateSignalStates write values in exactly the same order, so the column layout and the writing
 * loops depend on the same user column configuration. State cells hold -1 when no value applies,
 * and UpdateSignalStates reports whether any integer cell changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Signal Program DataTable class.
    /// </summary>
    public class SignalProgramDataTable : DataTable
    {
        #region private variables
        /// <summary>
        /// Ordered state runs chosen at construction; both the column layout and the per-row value
        /// writing iterate this list in the same order.
        /// </summary>
        private List<SignalStateRun> states_;
        private UserConfiguration userConfiguration_;
        private Configuration configuration_;
        /// <summary>
        /// Flag set deciding the optional columns; each flag is tested by mask equality, so
        /// combined values work.
        /// </summary>
        private SignalProgramColumns columnVisibility_;
        #endregion

        #region constructors

        /// <summary>
        /// Constructor of signal program data table.
        /// </summary>
        /// <param name="configuration">Configuration.</param>
        /// <param name="userConfiguration">User configuration.</param>
        /// <param name="columnVisibility">Column visibility.</param>
        public SignalProgramDataTable(Configuration configuration, UserConfiguration userConfiguration, SignalProgramColumns columnVisibility)
        {
            Initialize(configuration, userConfiguration, columnVisibility);
        }

        /// <summary>
        /// Constructor of signal program data table.
        /// </summary>
        /// <param name="configuration">Configuration.</param>
        /// <param name="userConfiguration">User configuration.</param>
        /// <param name="columnVisibility">Column visibility.</param>
        /// <param name="name">Table name.</param>
        public SignalProgramDataTable(Configuration configuration, UserConfiguration userConfiguration, SignalProgramColumns columnVisibility, string name)
            : base(name)
        {
            Initialize(configuration, userConfiguration, columnVisibility);
        }

        #endregion

        #region intialize

        /// <summary>
        /// Stores the dependencies and asks the configuration for the used states, passing which
        /// kinds of state columns are wanted.
        /// </summary>
        private void Initialize(Configuration configuration, UserConfiguration userConfiguration, SignalProgramColumns columnVisibility)
        {
            configuration_ = configuration;
            userConfiguration_ = userConfiguration;
            columnVisibility_ = columnVisibility;

            bool withVariableStateColumns = ((columnVisibility & SignalProgramColumns.VariableStateColumns) == SignalProgramColumns.VariableStateColumns);
            bool withFixedStateColumns = ((columnVisibility & SignalProgramColumns.FixedStateColumns) == SignalProgramColumns.FixedStateColumns);
            // Second green time columns are requested only when the flag is set and the user
            // configuration does not disable them, so the user setting overrides the column flag.
            bool withSecondGreenTimeColumns = ((columnVisibility & SignalProgramColumns.SecondGreenTimeColumns) == SignalProgramColumns.SecondGreenTimeColumns) && !userConfiguration.DisableSecondGreenTime;

            // The returned list is kept as-is; its order becomes the order of the state columns.
            states_ = configuration.GetUsedSignalStates(withFixedStateColumns, withVariableStateColumns, withSecondGreenTimeColumns);
        }

        /// <summary>
        /// Create columns.
        /// </summary>
        /// <param name="useVerboseNames">Flag to use verbose field names.</param>
        public void CreateColumns(bool useVerboseNames)
        {
            // The fixed columns come first: id, name, optionally the sequence, then the program
            // object; this yields the offsets returned by FirstStateColumn and
            // SignalGroupProgramColumn.
            if ((columnVisibility_ & SignalProgramColumns.SignalStateSequenceColumn) == SignalProgramColumns.SignalStateSequenceColumn)
            {
                Columns.AddRange(new DataColumn[]
                {
			        new DataColumn(useVerboseNames ? Translator.Translate("No") : "id", typeof(int)),
                    new DataColumn(useVerboseNames ? Translator.Translate("Signal group") : "name", typeof(string)),
                    new DataColumn(useVerboseNames ? Translator.Translate("Signal state sequence") : "sequence", typeof(SignalStateSequence)),
                    new DataColumn(useVerboseNames ? Translator.Translate("Signal program") : "program", typeof(BaseSignalGroupProgram))
                });
            }
            else
            {
                Columns.AddRange(new DataColumn[]
                {
			        new DataColumn(useVerboseNames ? Translator.Translate("No") : "id", typeof(int)),
                    new DataColumn(useVerboseNames ? Translator.Translate("Signal group") : "name", typeof(string)),
			        new DataColumn(useVerboseNames ? Translator.Translate("Signal program") : "program", typeof(BaseSignalGroupProgram))
                });
            }

            // Counts state columns across all states so non-verbose names run consecutively; e.g.
            // a variable state configured for begin and end followed by a fixed state gives
            // state0, state1, state2.
            int stateColumn = 0;
            foreach(SignalStateRun state in states_)
            {
                if (!state.State.IsFixedDuration)
                {
                    // A variable-duration state gets zero to three columns in begin, end, length
                    // order, depending on the user's flags for its display; UpdateSignalStates
                    // checks the same flags in the same order to stay aligned with these columns.
                    SignalStateDisplayTypeFlags stateConfiguration = userConfiguration_.GetSignalStateColumnConfiguration(state.State.Display);

                    if ((stateConfiguration & SignalStateDisplayTypeFlags.Begin) == SignalStateDisplayTypeFlags.Begin)
                    {
                        Columns.Add(new DataColumn(ToSignalStateColumnName(useVerboseNames, state, SignalStateDisplayTypeFlags.Begin, stateColumn), typeof(int)));
                        stateColumn ++;
                    }

                    if ((stateConfiguration & SignalStateDisplayTypeFlags.End) == SignalStateDisplayTypeFlags.End)
                    {
                        Columns.Add(new DataColumn(ToSignalStateColumnName(useVerboseNames, state, SignalStateDisplayTypeFlags.End, stateColumn), typeof(int)));
                        stateColumn ++;
                    }

                    if ((stateConfiguration & SignalStateDisplayTypeFlags.Length) == SignalStateDisplayTypeFlags.Length)
                    {
                        Columns.Add(new DataColumn(ToSignalStateColumnName(useVerboseNames, state, SignalStateDisplayTypeFlags.Length, stateColumn), typeof(int)));
                        stateColumn ++;
                    }
                }
                else
                {
                    // A fixed-duration state always gets exactly one column, whatever the display
                    // flags say.
                    Columns.Add(new DataColumn(ToSignalStateColumnName(useVerboseNames, state, SignalStateDisplayTypeFlags.Fixed, stateColumn), typeof(int)));
                    stateColumn ++;
                }
            }
        }
        
        /// <summary>
        /// To signal state column name.
        /// </summary>
        /// <param name="useVerboseNames">Flag to use verbose names.</param>
        /// <param name="state">Signal state run.</param>
        /// <param name="stateConfiguration">State column configuration.</param>
        /// <param name="number">Column number.</param>
        /// <returns>SIgnal state column name.</returns>
        public string ToSignalStateColumnName(bool useVerboseNames, SignalStateRun state, SignalStateDisplayTypeFlags stateConfiguration, int number)
        {
            // Verbose names come from the state definition text, with the run appended one-based
            // for any run other than 0; e.g. run 1 gets a suffix of 2, while run 0 gets none.
            if (useVerboseNames)
            {
                string name = new SignalStateDefinitionItem(configuration_.GetSignalStateDefinition(state.State.Display), state, stateConfiguration).ToString();
                if (state.Run != 0)
                {
                    name = name + " " + (state.Run + 1).ToString();
                }
                return name;
            }
            else
            {
                // Non-verbose names are state followed by the column number, the same form grid
                // columns use as DataPropertyName to bind to these columns.
                return "state" + number.ToString();
            }
        }

        #endregion

        #region fill

        /// <summary>
        /// Fill signal program datatable.
        /// </summary>
        /// <param name="signalControl">Signal control.</param>
        /// <param name="signalProgram">Signal program.</param>
        public void Fill(SignalControl signalControl, SignalGroupBasedSignalProgram signalProgram)
        {
            // Existing rows are dropped, and loading is bracketed by BeginLoadData and
            // EndLoadData, which suspend notifications, index maintenance and constraints while
            // rows are added.
            Rows.Clear();
            BeginLoadData();

            foreach(SignalGroup signalGroup in signalControl.SignalGroups)
            {
                // Each row is first added with placeholder state values, and its state cells are
                // then computed in place by UpdateSignalStates.
                BaseSignalGroupProgram signalGroupProgram = signalProgram.GetSignalGroupProgram(signalGroup.Id);
                List<object> rowValues = new List<object>();

                FillSignalGroupProgram(rowValues, signalGroup, signalGroupProgram);
               
                DataRow row = Rows.Add(rowValues.ToArray());
                UpdateSignalStates(row, signalControl, signalProgram, signalGroupProgram);
            }
            EndLoadData();
        }

        /// <summary>
        /// Fill one signal group program.
        /// </summary>
        /// <param name="row">DataSet row.</param>
        /// <param name="signalControl">Signal control.</param>
        /// <param name="signalProgram">Signal program.</param>
        /// <param name="signalGroupProgram">Signal group program.</param>
        public void Fill(DataRow row, SignalControl signalControl, SignalGroupBasedSignalProgram signalProgram, BaseSignalGroupProgram signalGroupProgram)
        {
            List<object> rowValues = new List<object>();

            // The signal group is looked up by the program's id, and the state values are written
            // directly into the given row by UpdateSignalStates.
            SignalGroup signalGroup = signalControl.GetSignalGroup(signalGroupProgram.Id);
            FillSignalGroupProgram(rowValues, signalGroup, signalGroupProgram);
            
            UpdateSignalStates(row, signalControl, signalProgram, signalGroupProgram);
        }

        /// <summary>
        /// Produces values in column order so Rows.Add can take the array directly. Every state
        /// column gets a -1 placeholder, the count being the total number of columns minus
        /// FirstStateColumn, so CreateColumns must have run first.
        /// </summary>
        private void FillSignalGroupProgram(List<object> row, SignalGroup signalGroup, BaseSignalGroupProgram signalGroupProgram)
        {
            row.Add(signalGroup.Id);
            row.Add(signalGroup.Name);
            if ((columnVisibility_ & SignalProgramColumns.SignalStateSequenceColumn) == SignalProgramColumns.SignalStateSequenceColumn)
            {
                row.Add(configuration_.GetSignalStateSequence(signalGroupProgram.SignalSequence));
            }
            row.Add(signalGroupProgram);
            for(int column = 0; column < Columns.Count - FirstStateColumn; column ++)
            {
                row.Add(-1);
            }
        }

        /// <summary>
        /// Update signal states.
        /// </summary>
        /// <param name="row">Data row.</param>
        /// <param name="signalControl">Signal control.</param>
        /// <param name="signalProgram">Signal group based signal program.</param>
        /// <param name="signalGroupProgram">Signal group program.</param>
        /// <returns>True whether states have changed.</returns>
        public bool UpdateSignalStates(DataRow row, SignalControl signalControl, SignalGroupBasedSignalProgram signalProgram, BaseSignalGroupProgram signalGroupProgram)
        {
            bool dependencyChanged = false;

            // A missing program leaves the row untouched and reports no change.
            if (signalGroupProgram == null)
            {
                return dependencyChanged;
            }
            
            SignalStateSequence sequence = configuration_.GetSignalStateSequence(signalGroupProgram.SignalSequence);
            // An unknown sequence id falls back to sequence 1, and the program itself is switched
            // to 1, so this call can modify the program as a side effect.
            if (sequence == null)
            {
                sequence = configuration_.GetSignalStateSequence(1);
                signalGroupProgram.SignalSequence = 1;
            }

            SignalStateList states = signalGroupProgram.ComputeStatesFromCommands(configuration_.GetSignalStateSequence(signalGroupProgram.SignalSequence));

            // A null state list means the commands do not fit the sequence. The program is then
            // re-initialized from reserve times derived from the program's intergreen matrix, the
            // states are recomputed, and an error box is shown each time this happens.
            if (states == null)
            {
                IntergreenMatrix intergreenMatrix = signalControl.GetIntergreenMatrix(signalProgram.Intergreens);
                IntervalList reserveTimes = signalProgram.GetReserveTimes(configuration_, intergreenMatrix, signalGroupProgram.Id);
                signalGroupProgram.InitializeOptimal(signalControl, configuration_, sequence, reserveTimes);
                states = signalGroupProgram.ComputeStatesFromCommands(configuration_.GetSignalStateSequence(signalGroupProgram.SignalSequence));

                System.Windows.Forms.MessageBox.Show(
                    string.Format(Translator.Translate("The program for signal group {0} was not consistent with the definition and has been re-initialized."), signalGroupProgram.Id),
                    signalProgram.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            List<int> displayed = new List<int>();
            int column = (columnVisibility_ & SignalProgramColumns.SignalStateSequenceColumn) == SignalProgramColumns.SignalStateSequenceColumn ? 4 : 3;
            // Snapshot of every integer cell from column 3 onward before anything is written, used
            // at the end to detect changes; non-integer cells such as the program object keep 0
            // and are skipped in the comparison.
            int[] original = new int[row.ItemArray.Length];
            for(column = 3; column < row.ItemArray.Length; column++)
            {
                if (row[column] is int)
                {
                    original[column] = (int)row[column];
                }
            }

            column = FirstStateColumn;
            // With fewer than two states there is nothing to place, so every integer state cell is
            // reset to -1.
            if (states == null || states.Count <= 1)
            {
                for(int stateColumn = FirstStateColumn; stateColumn < Columns.Count;stateColumn ++)
                {
                    if (row[stateColumn] is int)
                    {
                        row[stateColumn] = -1;
                    }
                }
            }
            else
            {
                // For each used state run, in column order, the circular state list is searched
                // once from its first item for an item matching display, closed and fixed-duration
                // flags; then as many cells are written as CreateColumns created for that run.
                foreach(SignalStateRun run in states_)
                {
                    bool found = false;
                    if (states != null && states.Count > 0)
                    {
                        SignalStateList.ListItem item = states.FirstItem;
                        // Times are accumulated from minus the offset: with offset 10, the first
                        // item starts at -10, and each later item starts at the sum of the earlier
                        // durations minus 10.
                        int time = -states.Offset;
                        bool stateStart = (run.Run != 0);
                        do
                        {
                            SignalState state = sequence.GetSignalState(item.State.State);
                            if (state != null && state.Display == run.State.Display && state.IsClosed == run.State.IsClosed && state.IsFixedDuration == run.State.IsFixedDuration)
                            {
                                if (!state.IsFixedDuration)
                                {
                                    // For a run other than 0, the first matching item whose
                                    // display was already written is passed over once, so the
                                    // search moves on to a later occurrence of the same display.
                                    if (displayed.Contains(state.Display) && stateStart)
                                    {
                                        // Silently ignore a duplicate displayed state
                                        stateStart = false;
                                    }
                                    else
                                    {
                                        SignalStateDisplayTypeFlags columnType = userConfiguration_.GetSignalStateColumnConfiguration(state.Display);

                                        if ((columnType & SignalStateDisplayTypeFlags.Begin) == SignalStateDisplayTypeFlags.Begin)
                                        {
                                            if (signalProgram.IsCycle)
                                            {
                                                // In a cyclic program a negative begin wraps into
                                                // the cycle: with offset 10 and cycle 90, a first
                                                // item beginning at -10 is written as 80. End values
                                                // are not wrapped.
                                                row[column++] = time < 0 ? time + signalProgram.CycleTime : time;
                                            }
                                            else 
                                            {
                                                // Without a cycle, the begin of the list's first
                                                // item and the end of its last item, the one before
                                                // the first, have no value and are written as -1.
                                                row[column++] = (item == states.FirstItem) ? -1 : time;
                                            }
                                        }

                                        if ((columnType & SignalStateDisplayTypeFlags.End) == SignalStateDisplayTypeFlags.End)
                                        {
                                            if (signalProgram.IsCycle)
                                            {
                                                row[column++] = time + item.State.Time;
                                            }
                                            else
                                            {
                                                row[column++] = (states.FirstItem.Previous == item) ? -1 : time + item.State.Time;
                                            }
                                        }

                                        if ((columnType & SignalStateDisplayTypeFlags.Length) == SignalStateDisplayTypeFlags.Length)
                                        {
                                            row[column++] = item.State.Time;
                                        }

                                        found = true;
                                        displayed.Add(state.Display);
                                    }
                                }
                                else
                                {
                                    // A fixed-duration state fills its single column with the
                                    // item's duration.
                                    row[column++] = item.State.Time;
                                    found = true;
                                }
                            }
                            time += item.State.Time;
                            item = item.Next;
                        } while((item != states.FirstItem) && !found);
                    }
                    
                    // Without a match, -1 is written to each cell this run owns, using the same
                    // flags, so the following runs still land in their own columns.
                    if (!found)
                    {
                        if (run.State.IsFixedDuration)
                        {
                            row[column++] = -1;
                        }
                        else
                        {
                            SignalStateDisplayTypeFlags columnType = userConfiguration_.GetSignalStateColumnConfiguration(run.State.Display);
                            if ((columnType & SignalStateDisplayTypeFlags.Begin) == SignalStateDisplayTypeFlags.Begin)
                            {	
                                row[column++] = -1;
                            }
                            if ((columnType & SignalStateDisplayTypeFlags.End) == SignalStateDisplayTypeFlags.End)
                            {	
                                row[column++] = -1;
                            }
                            if ((columnType & SignalStateDisplayTypeFlags.Length) == SignalStateDisplayTypeFlags.Length)
                            {	
                                row[column++] = -1;
                            }
                        }
                    }
                }
            }

            column = 3;
            // A change is any integer cell whose value differs from the snapshot; e.g. a begin
            // moving from 20 to 25 makes the method return true.
            for (column = 3; column < row.ItemArray.Length; column++)
            {
                if (row[column] is int && (int)row[column] != original[column])
                {
                    dependencyChanged = true;
                }
            }

            return dependencyChanged;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the collection of used signal states.
        /// </summary>
        public ICollection<SignalStateRun> States
        {
            // Returned as a read-only wrapper over the internal list, so callers see the list's
            // contents but cannot edit them.
            get { return states_.AsReadOnly(); }
        }

        /// <summary>
        /// Gets the first state column.
        /// </summary>
        public int FirstStateColumn
        {
            get
            { 
                // 4 when the sequence column is present, otherwise 3, matching the fixed columns
                // that CreateColumns adds first.
                return (columnVisibility_ & SignalProgramColumns.SignalStateSequenceColumn) == SignalProgramColumns.SignalStateSequenceColumn ? 
                    4 : 3;
            }
        }

        /// <summary>
        /// Gets the signal group program column.
        /// </summary>
        public int SignalGroupProgramColumn
        {
            get
            {
                // Index of the program object column: 3 after id, name and sequence, otherwise 2.
                return (columnVisibility_ & SignalProgramColumns.SignalStateSequenceColumn) == SignalProgramColumns.SignalStateSequenceColumn ?
                    3 : 2;
            }
        }

        #endregion
    }
}
