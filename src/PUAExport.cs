/*
 * Exports a signal control to a PUA text file in two steps, each run as an AsyncTask inside a
 * modal RunExportDlg. Export first runs the checker task, which logs errors and warnings about
 * signal groups and stages and sets a validity flag. Only if that flag is true does it ask the
 * user for a file name and start stages, then run the writer task. The writer emits, in order, the
 * $SIGNAL_GROUPS, optional $IGM, $STAGES, $STARTING_STAGE, one $INTERSTAGE block per interstage
 * program, and $END, padding every value into fixed-width columns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Front end that owns one checker task and one writer task built over the same signal control
    /// and configuration, and runs them in the order Export needs.
    /// </summary>
    public class PUAExport
    {
        public PUAExport(Form parent, SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration)
        {
            exportImpl_ = new PUAExportImpl(parent, signalControl, configuration, userConfiguration);
            checkerImpl_ = new PUAExportCheckImpl(signalControl, configuration, userConfiguration);
            userConfiguration_ = userConfiguration;
        }
        
        /// <summary>
        /// Runs the checker task in a modal dialog owned by the writer's parent form, then returns
        /// the flag that the checker's Do set; this relies on the dialog having run Do before it
        /// closes.
        /// </summary>
        public bool Check()
        {
            RunExportDlg dlg = new RunExportDlg(checkerImpl_);
            dlg.ShowDialog(exportImpl_.Parent);
            return checkerImpl_.IsValid;
        }

        /// <summary>
        /// The check runs again on every export, so edits made since the last check are seen.
        /// Cancelling the file dialog ends the export without writing anything.
        /// </summary>
        public void Export()
        {
            if (!Check())
            {
                MessageBox.Show(exportImpl_.Parent, Translator.Translate("You have to fix the errors, before you can export to PUA."), Translator.Translate(userConfiguration_.DisplayName), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            if (!exportImpl_.AskForFileName()) return;
            RunExportDlg dlg = new RunExportDlg(exportImpl_);
            dlg.ShowDialog(exportImpl_.Parent);
        }

        /// <summary>
        /// Validates the signal control before export. Errors clear IsValid; warnings only log,
        /// because the writer already corrects those names.
        /// </summary>
        private class PUAExportCheckImpl : AsyncTask
        {
            public PUAExportCheckImpl(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration)
            {
                signalControl_ = signalControl;
                configuration_ = configuration;
                userConfiguration_ = userConfiguration;
            }

            public override void Do()
            {
                // Starts as valid so that any single error below can clear it for this run.
                isValid_ = true;

                if (signalControl_.SignalGroups.Count == 0)
                {
                    isValid_ = false;
                    WriteLogMessage(MessagePriority.Error,Translator.Translate("There should be at least one signal group defined."));
                }
                else
                {
                    foreach(SignalGroup signalGroup in signalControl_.SignalGroups)
                    {
                        // An empty name is an error, and it also keeps the writer from indexing
                        // Name[0] on an empty string, since Export only writes after Check passes.
                        if (String.IsNullOrEmpty(signalGroup.Name))
                        {
                            WriteLogMessage(MessagePriority.Error,String.Format(Translator.Translate("The signal group {0} should have name."), signalGroup.Id));
                            isValid_ = false;
                        }
                        else
                        {
                            if (!Char.IsLetter(signalGroup.Name[0]))
                            {
                                // Only a warning: AlignName and the stage lines prefix such names
                                // with "SG", so "12" is written as "SG12".
                                WriteLogMessage(MessagePriority.Warning, String.Format(Translator.Translate("The first character in the name of signal group {0} must be a letter. SG{1} will be used instead of {1}."), signalGroup.Id, signalGroup.Name));
                            }

                            // Compares every pair, skipping a group against itself by Id. A clash
                            // between groups A and B is therefore logged twice, once from each
                            // side.
                            foreach (SignalGroup signalGroup2 in signalControl_.SignalGroups)
                            {
                                if (signalGroup.Name.Equals(signalGroup2.Name) && signalGroup.Id != signalGroup2.Id)
                                {
                                   
                                   WriteLogMessage(MessagePriority.Error,String.Format(Translator.Translate("The  signal groups {0} and {1} should have different names."), signalGroup.Id, signalGroup2.Id));
                                   isValid_ = false;
                                }

                            }

                            if (signalGroup.Name.Contains(" "))
                            {
                                WriteLogMessage(MessagePriority.Warning, String.Format(Translator.Translate("The spaces in the name '{0}' of signal group {1} will be replaced by '_'."), signalGroup.Name, signalGroup.Id));
                            }
                        }
                    }
                }

                // Checked on its own, so a missing stage is reported even when the signal-group
                // checks already failed.
                if (signalControl_.Stages.Count == 0)
                {
                    isValid_ = false;
                    WriteLogMessage(MessagePriority.Error,Translator.Translate("There should be at least one stage defined."));
                }
            }

            public bool IsValid
            {
                get
                {
                    return isValid_;
                }
            }
            private bool isValid_;
            private SignalControl signalControl_;
            private Configuration configuration_;
            private UserConfiguration userConfiguration_;
        }

        /// <summary>
        /// Writes the PUA file. AskForFileName must succeed before Do, because Do needs the file
        /// name and start stages it stores.
        /// </summary>
        private class PUAExportImpl : AsyncTask
        {
            public PUAExportImpl(Form parent, SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration)
            {
                parent_      = parent;
                signalControl_     = signalControl;
                configuration_ = configuration;
                userConfiguration_ = userConfiguration;
            }

            /// <summary>
            /// Returns false on any result other than OK and leaves the stored file name and start
            /// stages unchanged.
            /// </summary>
            public bool AskForFileName()
            {
                PUAExportDialog  dlg = new PUAExportDialog();
                dlg.SignalControl    = signalControl_;
                if (dlg.ShowDialog(parent_)!=DialogResult.OK) return false;
                fileName_           = dlg.FileName;
                startStages_        = dlg.GetStartStages();
                return true;
            }

            public override void Do()
            {
                // Without a chosen file name there is nothing to write.
                if (fileName_ == null) return;

                try
                {
                    // The using block disposes the writer even when an exception leaves the file
                    // half written.
                    using ( StreamWriter writer = new StreamWriter(fileName_))
                    {

                        // Column width for group names. A name without a leading letter counts two
                        // more characters for the "SG" prefix, so for names "Main" and "123" the
                        // width is 5 before the increment below.
                        int maxNameLength = 0;
                        foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
                        {
                            if (maxNameLength < signalGroup.Name.Length) maxNameLength = signalGroup.Name.Length;
                            if (!Char.IsLetter(signalGroup.Name[0]) && maxNameLength < signalGroup.Name.Length + 2)
                                maxNameLength = signalGroup.Name.Length + 2;
                        }
                        int maxStageNameLength = 0;
                        foreach (Stage stage in signalControl_.Stages)
                        {
                            // Stage names come from ToStageName, so this is the length of "stage_"
                            // plus the digits of the longest Id.
                            int length = ToStageName(stage).Length;
                            if (maxStageNameLength < length)  maxStageNameLength = length;
                        }
                        
                        // One extra character keeps at least one space between a name column and
                        // the next value.
                        maxNameLength ++;
                        maxStageNameLength ++;

                        // add the signal groups
                        writer.WriteLine("$SIGNAL_GROUPS");
                        writer.WriteLine("$");
                        foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
                        {
                            // Each row is the padded name followed by the Id right-aligned in 10
                            // characters.
                            writer.WriteLine(String.Format("{0}{1}", AlignName(signalGroup.Name, maxNameLength, StringAlignment.Near), AlignString(signalGroup.Id.ToString(), 10, StringAlignment.Far)));
                        }
                        writer.WriteLine();


                        // add the igm-s

                        if (signalControl_.DefaultIntergreenMatrix != 0)
                        {

                            // Matrix columns hold both names and numbers, so they are at least 5
                            // wide even when all names are shorter.
                            int maxSGNameLength = Math.Max(5, maxNameLength);

                            writer.WriteLine("$IGM");
                            writer.WriteLine("$");
                            IntergreenMatrix igm = signalControl_.GetIntergreenMatrix(signalControl_.DefaultIntergreenMatrix);
                            // A blank corner cell keeps the header names above their columns.
                            writer.Write(AlignString(String.Empty, maxSGNameLength, StringAlignment.Center));

                            foreach (SignalGroup fromSignalGroup in signalControl_.SignalGroups)
                            {
                                writer.Write(AlignName(fromSignalGroup.Name, maxSGNameLength, StringAlignment.Center));
                            }

                            writer.WriteLine();
                            foreach (SignalGroup fromSignalGroup in signalControl_.SignalGroups)
                            {
                                writer.Write(AlignName(fromSignalGroup.Name, maxSGNameLength, StringAlignment.Near));
                                foreach (SignalGroup toSignalGroup in signalControl_.SignalGroups)
                                {
                                    IntergreenItem item = igm.GetItem(fromSignalGroup.Id, toSignalGroup.Id);
                                    // Row is the from group and column the to group. A missing
                                    // item writes -127; otherwise Time is divided by 1000 with
                                    // integer truncation, so 3500 becomes 3.
                                    writer.Write(AlignString((item == null ? -127 : item.Time / 1000).ToString(), maxSGNameLength, StringAlignment.Far));
                                }
                                writer.WriteLine();
                            }
                        }
                        // Written even when the matrix section is skipped, so the following
                        // section always has a blank line before it.
                        writer.WriteLine();

                        // add the stages

                        writer.WriteLine("$STAGES");
                        writer.WriteLine("$");

                        foreach (Stage stage in signalControl_.Stages)
                        {
                                // Each stage takes two lines: this one lists groups that are on,
                                // and the next, starting with "red", lists groups that are off.
                                writer.Write(AlignString(ToStageName(stage), maxStageNameLength, StringAlignment.Near));
                                string greenNames = String.Empty;
                                string redNames = String.Empty;

                                foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
                                {
                                    // Activations other than On and Off put the group in neither
                                    // list.
                                    switch (stage.GetSignalGroupActivation(signalGroup.Id))
                                    {
                                        case StageActivation.On:
                                            // Names are built here rather than with AlignName, so
                                            // each one gets a leading space and the same "SG"
                                            // prefix and underscore rules; a group named "1 a"
                                            // adds " SG1_a".
                                            greenNames = greenNames + (Char.IsLetter(signalGroup.Name[0]) ? " " : " SG") + signalGroup.Name.Replace(' ', '_');
                                            break;
                                        case StageActivation.Off:
                                            redNames = redNames + (Char.IsLetter(signalGroup.Name[0]) ? " " : " SG") + signalGroup.Name.Replace(' ', '_');
                                            break;
                                    }
                                }

                                writer.WriteLine(greenNames);
                                writer.WriteLine(AlignString("red", maxStageNameLength, StringAlignment.Near) + redNames);
                        }
                        writer.WriteLine();

                        writer.WriteLine("$STARTING_STAGE");
                        writer.WriteLine("$");
                        // Ids come from the export dialog in its order, and each is written as the
                        // stage name derived from the found stage's Id.
                        foreach (int stageId in startStages_)
                        {
                                Stage stage = signalControl_.GetStage(stageId);
                                writer.WriteLine(AlignString(ToStageName(stage), maxStageNameLength, StringAlignment.Near));
                        }
                        writer.WriteLine();

                        // add the interstage programs
                        foreach (InterstageProgram interPrg in signalControl_.InterstagePrograms)
                        {
                            // A stage that is not found is written as "0" and gives Unknown
                            // activations below, so the block then has no signal-group rows.
                            Stage  fromStage  = signalControl_.GetStage(interPrg.FromStage);
                            Stage  toStage    = signalControl_.GetStage(interPrg.ToStage);

                            writer.WriteLine("$INTERSTAGE");
                            writer.WriteLine("INTERSTAGE_number : " + AlignString(interPrg.Id.ToString() ,10, StringAlignment.Far));
                            // CycleTime divided by 1000, truncated, under a "[s]" label.
                            writer.WriteLine("length [s]        : " + AlignString((interPrg.CycleTime / 1000).ToString(), 10, StringAlignment.Far));
                            writer.WriteLine("from stage        : " + AlignString(fromStage == null ? "0" : fromStage.Id.ToString(), 10, StringAlignment.Far));
                            writer.WriteLine("to stage          : " + AlignString(toStage == null ? "0" : toStage.Id.ToString(), 10, StringAlignment.Far));
                            writer.WriteLine("$");

                            foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
                            {
                                StageActivation fromActivation  = fromStage == null ? StageActivation.Unknown : fromStage.GetSignalGroupActivation(signalGroup.Id);
                                StageActivation toActivation    = toStage == null   ? StageActivation.Unknown : toStage.GetSignalGroupActivation(signalGroup.Id);

                                // Only groups that change between the two stages get a row. A
                                // group that is on or off in both stages, or unknown in either, is
                                // skipped.
                                if (fromActivation != toActivation && fromActivation != StageActivation.Unknown && toActivation != StageActivation.Unknown)
                                {
                                    BaseSignalGroupProgram prg   = interPrg.GetSignalGroupProgram(signalGroup.Id);
                                    SignalStateSequence seq      = configuration_.GetSignalStateSequence(signalGroup.DefaultSignalSequence);
                                    // The program's commands are turned into a state list using
                                    // the group's default signal sequence from the configuration.
                                    SignalStateList list         = prg.ComputeStatesFromCommands(seq);

                                    int greenAtTime;
                                    int redAtTime;

                                    // With a zero-length program, the change is written at time 0.
                                    if (interPrg.CycleTime == 0)
                                    {
                                        greenAtTime = fromActivation == StageActivation.Off ? 0 : -127;
                                        redAtTime   = fromActivation == StageActivation.On  ? 0 : 127;
                                    }
                                    else
                                    {
                                        // A group switching from off to on gets a green time and
                                        // red 127; one switching from on to off gets a red time
                                        // and green -127. The time is the first state's time minus
                                        // the list offset, divided by 1000, so 4000 with offset
                                        // 1000 gives 3.
                                        greenAtTime = fromActivation == StageActivation.Off ? (list.FirstItem.State.Time - list.Offset) / 1000 : -127;
                                        redAtTime   = fromActivation == StageActivation.On  ? (list.FirstItem.State.Time - list.Offset) / 1000 : 127;
                                    }
                                    writer.WriteLine(String.Format("{0}{1}{2}", AlignName(signalGroup.Name, maxNameLength, StringAlignment.Near), AlignString(greenAtTime.ToString(), 10, StringAlignment.Far), AlignString(redAtTime.ToString(), 10, StringAlignment.Far)));
                                }

                            }
                            writer.WriteLine();

                        }


                        // add the END directive
                        writer.WriteLine("$END");
                    }
                    

                }
                catch(Exception exc)
                {
                    // Any failure while writing, including file access errors, is only logged, so
                    // Do returns normally and the file may be left partly written.
                    WriteLogMessage(MessagePriority.Error, Translator.Translate("An error occurred while exporting the PUA file: ") + exc.Message);
                }
            }

            /// <summary>
            /// Stage names depend only on the Id, so two stages can never share a name here.
            /// </summary>
            private string ToStageName(Stage stage)
            {
                return "stage_" +stage.Id.ToString();
            }

            /// <summary>
            /// Applies the same name rules as the stage lines: spaces become underscores, and a
            /// non-empty name that does not start with a letter gets "SG" in front before padding.
            /// </summary>
            private string AlignName(string name, int length, StringAlignment alignment)
            {
                string newName = name.Replace(' ', '_');
                if (newName.Length > 0 && !Char.IsLetter(newName[0]))
                    newName = "SG" + newName;
                return AlignString(newName, length, alignment);
            }
            /// <summary>
            /// Also turns spaces into underscores. Near pads on the right and Far on the left;
            /// PadRight and PadLeft never cut text, so a value longer than length runs past its
            /// column.
            /// </summary>
            private string AlignString(string name, int length, StringAlignment alignment)
            {
                string newName = name.Replace(' ', '_');
                switch (alignment)
                {
                    case StringAlignment.Near: newName = newName.PadRight(length, ' '); break;
                    case StringAlignment.Far: newName = newName.PadLeft(length, ' '); break;
                    default:
                        // Center splits the free space, with the extra character going left. For
                        // "ab" in 7: half is 2, PadRight(4) gives "ab  ", PadLeft(7) gives "   ab
                        // ". A value at or over length is left as it is.
                        int halfLength = Math.Max(0, length - name.Length) / 2;
                        newName = newName.PadRight(halfLength + name.Length).PadLeft(length);
                        break;
                }
                return newName;
            }

            /// <summary>
            /// Form used as owner of the file dialog and of both run dialogs.
            /// </summary>
            public Form Parent
            {
                get { return parent_; }
                set { parent_ = value; }
            }

            private string      fileName_;
            /// <summary>
            /// Stage Ids picked in the export dialog; only set once AskForFileName succeeds.
            /// </summary>
            private List<int>   startStages_;
            private Form        parent_;
            private SignalControl  signalControl_;
            private Configuration configuration_;
            private UserConfiguration userConfiguration_;
        }

        private PUAExportImpl exportImpl_;
        private PUAExportCheckImpl checkerImpl_;
        private UserConfiguration  userConfiguration_;
    }
}
