/*
 * Exports a signal control to a single .xlsx workbook. Export first asks for the target file on
 * the calling thread through ExcelExportImpl.AskForFileName, then passes the same impl, an
 * AsyncTask, to RunExportDlg. The impl's Do override builds the workbook by adding and filling
 * worksheets in a fixed order: signal control, signal groups, one sheet per group, detector
 * sheets, intergreen matrices, stages, interstages, programs and daily lists. It then saves the
 * workbook. Sheets for the Epics package are added only when the user's license includes that
 * package, and any exception during the build is logged instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    public class ExcelExport
    {
        /// <summary>
        /// Holds everything Do needs, taken at construction. fileName_ is set only by a successful
        /// AskForFileName, so Do does nothing unless that call came first.
        /// </summary>
        private class ExcelExportImpl: AsyncTask
        {
            /// <summary>
            /// Null until the save dialog returns OK; it then keeps the last chosen path.
            /// </summary>
            private string fileName_;

            /// <summary>
            /// Owner window for the save dialog; it is also exposed through Parent so Export can
            /// use it as owner of the run dialog.
            /// </summary>
            private Form parent_;

            private SignalControl signalControl_;

            private Configuration configuration_;

            private UserConfiguration userConfiguration_;

            public ExcelExportImpl(Form parent, SignalControl signalControl, Configuration configuration,
                UserConfiguration userConfiguration)
            {
                parent_ = parent;
                signalControl_ = signalControl;
                configuration_ = configuration;
                userConfiguration_ = userConfiguration;
            }

            public bool AskForFileName()
            {
                SaveFileDialog fileDlg = new SaveFileDialog();
                // The filter text goes through the translator, and the dialog offers only .xlsx
                // files.
                fileDlg.Filter = Translator.Translate("Excel 2007 workbook|*.xlsx");
                if (fileDlg.ShowDialog(parent_) != DialogResult.OK)
                {
                    // On cancel, fileName_ keeps its previous value.
                    return false;
                }
                fileName_ = fileDlg.FileName;
                return true;
            }

            private bool IsEpicsMode()
            {
                // Asks the license again on each call, so every Epics-only branch below rechecks
                // it.
                return userConfiguration_.License.IsPackageType(PackageType.Epics);
            }

            #region AsyncTask overrides

            public override void Do()
            {
                // With no chosen file, Do returns without creating a workbook.
                if (fileName_ == null)
                {
                    return;
                }
                try
                {
                    // The using block disposes the workbook even when a sheet throws. Save is the
                    // block's last statement, so it is reached only if every sheet was built
                    // without an exception.
                    using (ExcelWorkbook workbook = new ExcelWorkbook())
                    {
                        // Each sheet is added to the workbook before its Create runs, and Create
                        // reads the sheet's Workbook property when it registers cell styles; every
                        // sheet below keeps this add-then-Create order.
                        SignalControlExcelWorksheet signalControlWorksheet = new SignalControlExcelWorksheet(Translator.Translate("Signal control"));
                        workbook.AddWorksheet(signalControlWorksheet);
                        signalControlWorksheet.Create(signalControl_, IsEpicsMode());

                        SignalGroupsExcelWorksheet signalGroupsWorksheet = new SignalGroupsExcelWorksheet(Translator.Translate("Signal groups"));
                        workbook.AddWorksheet(signalGroupsWorksheet);
                        signalGroupsWorksheet.Create(signalControl_.SignalGroups, signalControl_, IsEpicsMode());

                        // One sheet per signal group, named with the translated label and the
                        // group id.
                        foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
                        {
                            SignalGroupExcelWorksheet expWorksheet = new SignalGroupExcelWorksheet(
                                Translator.Translate("Signal group") + " " + signalGroup.Id.ToString());

                            workbook.AddWorksheet(expWorksheet);
                            expWorksheet.Create(signalGroup, configuration_);

                            // Demand sheets are numbered from 1, separately for IT, PuT and Ped
                            // demands within each group. For example, group 3's second PuT demand
                            // gets "Sgr 3 PuT demand 2" before translation.
                            if (IsEpicsMode())
                            {
                                // Reset before each demand kind so every kind starts counting at
                                // 1.
                                int demandCount = 0;
                                foreach (EpicsITDemand itDemand in signalGroup.EpicsITDemands)
                                {
                                    demandCount++;
                                    EpicsITDemandExcelWorksheet exItDemand = new EpicsITDemandExcelWorksheet(
                                        Translator.DoBalanceTranslation("Sgr") + " " + signalGroup.Id.ToString() + 
                                        Translator.DoBalanceTranslation(" IT demand ") + demandCount.ToString());
                                    workbook.AddWorksheet(exItDemand);
                                    exItDemand.Create(itDemand);
                                }

                                demandCount = 0;
                                foreach (EpicsPTDemand putDemand in signalGroup.EpicsPTDemands)
                                {
                                    demandCount++;
                                    EpicsPTDemandExcelWorksheet exPutDemand = new EpicsPTDemandExcelWorksheet(
                                        Translator.DoBalanceTranslation("Sgr") + " " + signalGroup.Id.ToString() + 
                                        Translator.DoBalanceTranslation(" PuT demand ") + demandCount.ToString());
                                    workbook.AddWorksheet(exPutDemand);
                                    exPutDemand.Create(putDemand);
                                }

                                demandCount = 0;
                                foreach (EpicsPedDemand pedDemand in signalGroup.EpicsPedDemands)
                                {
                                    demandCount++;
                                    EpicsPedDemandExcelWorksheet exPedDemand = new EpicsPedDemandExcelWorksheet(
                                        Translator.DoBalanceTranslation("Sgr") + " " + signalGroup.Id.ToString() + 
                                        Translator.DoBalanceTranslation(" Ped demand ") + demandCount.ToString());
                                    workbook.AddWorksheet(exPedDemand);
                                    exPedDemand.Create(pedDemand);
                                }
                            }
                        }

                        if (IsEpicsMode())
                        {
                            DetectorsExcelWorksheet detectorsWorksheet = new DetectorsExcelWorksheet(
                                Translator.DoBalanceTranslation("Detectors"));
                            workbook.AddWorksheet(detectorsWorksheet);
                            // Detectors and, below, calling points are copied into a
                            // List<BaseObject> so the same sheet class can list both.
                            List<BaseObject> allDetectors = new List<BaseObject>(signalControl_.Detectors);
                            detectorsWorksheet.Create(allDetectors);

                            DetectorsExcelWorksheet callingPointsWorksheet = new DetectorsExcelWorksheet(
                                Translator.DoBalanceTranslation("PT calling points"));
                            workbook.AddWorksheet(callingPointsWorksheet);
                            List<BaseObject> allCallingPoints = new List<BaseObject>(signalControl_.CallingPoints);
                            callingPointsWorksheet.Create(allCallingPoints);

                            CallingPointPairsExcelWorksheet callingPointPairsWorksheet = new CallingPointPairsExcelWorksheet(
                                Translator.DoBalanceTranslation("Calling-point pairs"));
                            workbook.AddWorksheet(callingPointPairsWorksheet);
                            callingPointPairsWorksheet.Create(signalControl_.CallingPointPairs);
                        }

                        // If Name is empty, the sheet name falls back to the translated label plus
                        // the id. Any ':' is replaced by '|' because Excel does not allow ':' in
                        // sheet names.
                        foreach (IntergreenMatrix intergreenMatrix in signalControl_.Intergreens)
                        {
                            IntergreenMatrixExcelWorksheet expWorksheet = new IntergreenMatrixExcelWorksheet(
                                (intergreenMatrix.Name == string.Empty ? Translator.Translate("Intergreen matrix") + " " +
                                intergreenMatrix.Id.ToString() : intergreenMatrix.Name).Replace(':', '|'));
                            workbook.AddWorksheet(expWorksheet);
                            expWorksheet.Create(signalControl_, intergreenMatrix);
                        }

                        // A single sheet covers all stages.
                        StageMatrixExcelWorksheet stageMatrixWorksheet = new StageMatrixExcelWorksheet(Translator.Translate("Stages"));
                        workbook.AddWorksheet(stageMatrixWorksheet);
                        stageMatrixWorksheet.Create(signalControl_, signalControl_.Stages);

                        foreach (InterstageProgram interstageProgram in signalControl_.InterstagePrograms)
                        {
                            InterstageProgramExcelWorksheet expWorksheet = new InterstageProgramExcelWorksheet(
                                (interstageProgram.Name == string.Empty ? Translator.Translate("Interstage") + " " +
                                interstageProgram.Id.ToString() : interstageProgram.Name).Replace(':', '|'));
                            workbook.AddWorksheet(expWorksheet);
                            expWorksheet.Create(signalControl_, configuration_, userConfiguration_, interstageProgram);
                        }

                        // Programs are handled by runtime type with two separate checks. A
                        // SignalProgram and a StageProgram each get their own sheet, and a program
                        // of any other type gets none.
                        foreach (SignalGroupBasedSignalProgram signalGroupBasedSignalProgram in signalControl_.SignalPrograms)
                        {
                            if (signalGroupBasedSignalProgram is SignalProgram)
                            {
                                SignalProgramExcelWorksheet expWorksheet = new SignalProgramExcelWorksheet(
                                    (signalGroupBasedSignalProgram.Name == string.Empty
                                    ? Translator.Translate("Signal program") + " " + signalGroupBasedSignalProgram.Id.ToString()
                                    : signalGroupBasedSignalProgram.Name).Replace(':', '|'));
                                workbook.AddWorksheet(expWorksheet);
                                expWorksheet.Create(signalControl_, configuration_, userConfiguration_, (SignalProgram)signalGroupBasedSignalProgram);
                            }
                            if (signalGroupBasedSignalProgram is StageProgram)
                            {
                                StageProgramExcelWorksheet expWorksheet = new StageProgramExcelWorksheet(
                                    (signalGroupBasedSignalProgram.Name == string.Empty
                                    ? Translator.Translate("Stage based signal program") + " " + signalGroupBasedSignalProgram.Id.ToString()
                                    : signalGroupBasedSignalProgram.Name).Replace(':', '|'));
                                workbook.AddWorksheet(expWorksheet);
                                expWorksheet.Create(signalControl_, configuration_, userConfiguration_, (StageProgram)signalGroupBasedSignalProgram);

                                // In Epics mode, stage programs get two extra sheets named "P"
                                // plus the program id, for example "P4 EPICS parameters" and "P4
                                // BALANCE parameters" before translation.
                                if (IsEpicsMode())
                                {
                                    StageProgramEpicsExcelWorksheet stageProgEpicsWorksheet = new StageProgramEpicsExcelWorksheet(
                                        "P" + signalGroupBasedSignalProgram.Id.ToString() + 
                                        Translator.DoBalanceTranslation(" EPICS parameters"));
                                    workbook.AddWorksheet(stageProgEpicsWorksheet);
                                    stageProgEpicsWorksheet.Create(signalControl_, (StageProgram)signalGroupBasedSignalProgram);

                                    StageProgramBalanceExcelWorksheet stageProgBalanceWorksheet = new StageProgramBalanceExcelWorksheet(
                                        "P" + signalGroupBasedSignalProgram.Id.ToString() + 
                                        Translator.DoBalanceTranslation(" BALANCE parameters"));
                                    workbook.AddWorksheet(stageProgBalanceWorksheet);
                                    stageProgBalanceWorksheet.Create((StageProgram)signalGroupBasedSignalProgram);
                                }
                            }
                        }

                        // One sheet per daily signal program list, named with the same empty-name
                        // fallback and ':' replacement as above.
                        foreach (DailySignalProgramList dailySignalProgramList in signalControl_.DailySignalProgramLists)
                        {
                            DailySignalProgramListExcelWorksheet expWorksheet = new DailySignalProgramListExcelWorksheet(
                                (dailySignalProgramList.Name == string.Empty ? Translator.Translate("Daily signal program list") + " " +
                                dailySignalProgramList.Id.ToString() : dailySignalProgramList.Name).Replace(':', '|'));
                            workbook.AddWorksheet(expWorksheet);
                            expWorksheet.Create(signalControl_, configuration_, dailySignalProgramList);
                        }

                        // The file is written only here, after all sheets exist.
                        workbook.Save(fileName_);
                    }
                }
                catch (Exception e)
                {
                    // Errors from any sheet or from Save go to the task log with the exception
                    // message. Do then returns normally, and no partial file is saved by this
                    // method.
                    base.WriteLogMessage(MessagePriority.Error,
                        Translator.Translate("An error occurred while exporting the Excel workbook: ") + e.Message);
                }
            }

            #endregion

            #region Public properties

            /// <summary>
            /// Settable so the owner window can change after construction; AskForFileName reads
            /// parent_ each time it shows the dialog.
            /// </summary>
            public Form Parent
            {
                get { return parent_; }
                set { parent_ = value; }
            }
            
            #endregion
        }

        /// <summary>
        /// Created once per ExcelExport and reused by every Export call, so it keeps the last
        /// chosen file name between calls.
        /// </summary>
        private ExcelExportImpl impl_;

        public ExcelExport(Form parent, SignalControl signalControl, Configuration configuration,
            UserConfiguration userConfiguration)
        {
            impl_ = new ExcelExportImpl(parent, signalControl, configuration, userConfiguration);
        }

        /// <summary>
        /// If the user cancels the file choice, Export returns without showing the run dialog.
        /// Otherwise it shows RunExportDlg over the parent, passing the impl as the task to run.
        /// </summary>
        public void Export()
        {
            if (!impl_.AskForFileName())
            {
                return;
            }
            
            RunExportDlg dlg = new RunExportDlg(impl_);
            dlg.ShowDialog(impl_.Parent);
        }
    }
}
