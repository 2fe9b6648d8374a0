/*
 * Shows a signal control's signal programs in an editable grid and turns each grid edit into a
 * command on the CommandProcessor. Entering the view rebuilds the rows from
 * SignalControl.SignalPrograms. Leaving it stores the id of the selected row and empties the grid,
 * so the next entry can select that program again. The create, copy, change and remove handlers
 * each add a command, fill any derived cells and raise the matching item event. The undo and redo
 * handlers rebuild the grid after a signal-program command.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
	/// Summary description for SignalProgramView.
	/// </summary>
	[RequiredPackage(PackageType.Simple | PackageType.Full | PackageType.Epics)]
	public class SignalProgramView : CommonView
	{
        /// <summary>
        /// Id of the program that was selected when the view was last left; 0 means no selection is
        /// restored on entry.
        /// </summary>
        private int lastSelectedObject_ = 0;

        #region Fields

        private System.ComponentModel.IContainer components;
        #endregion Fields

        #region Initialisation

        public SignalProgramView()
        {
            InitializeComponent();

            // Matches the rule in dataSignalPrograms_ValidatingObjectId, which rejects an id that
            // is used by a signal program or by a daily signal program list.
            dataSignalPrograms_.ErrorMessage = "The id should be unique for signal programs and daily signal program lists.";
        }

        void commandProcessor_CommandRedone(object sender, CommandEventArgs commandEventArgs)
        {
            // Other command types leave the grid untouched; a refill rebuilds every row from
            // SignalControl, so the grid reflects the model after the undo or redo.
            if (commandEventArgs.Command is AddSignalProgramCommand ||
                commandEventArgs.Command is ChangeSignalProgramCommand ||
                commandEventArgs.Command is RemoveSignalProgramCommand)
            {
                FillSignalProgramDataGrid();
            }
        }

        private void commandProcessor_CommandUndone(object sender, CommandEventArgs commandEventArgs)
        {
            // Same filter as the redo handler, so undo and redo refresh the grid for the same
            // command types.
            if (commandEventArgs.Command is AddSignalProgramCommand ||
                commandEventArgs.Command is ChangeSignalProgramCommand ||
                commandEventArgs.Command is RemoveSignalProgramCommand)
            {
                FillSignalProgramDataGrid();
            }
        }
        #endregion Initialisation


		#region Methods of CommonView
        public override void Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, CommandProcessor commandProcessor)
        {
            base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);
            // The base width of 41 is scaled through the user configuration.
            dataSignalPrograms_.RowHeadersWidth = userConfiguration.GetScaledWidth(41);
            // Adds the columns and subscribes the grid handlers; running this a second time would
            // subscribe every handler again, so each grid event would produce its commands twice.
            InitializeSignalProgramDataGrid();
        }

        public override void EnterView(int id)
        {
            base.EnterView(id);
            FillSignalProgramDataGrid();
            
            // Restores the selection saved by LeaveView.
            if (this.lastSelectedObject_ != 0)
            {
                dataSignalPrograms_.SelectRowForObject(lastSelectedObject_);
            }
        }

        public override void LeaveView(bool saveConfiguration)
        {
            base.LeaveView(saveConfiguration);

            if (dataSignalPrograms_.SelectedRows != null && 0 < dataSignalPrograms_.SelectedRows.Count)
            {
                // Cells[1] holds the program id, following the column order used in
                // FillSignalProgramDataGrid.
                lastSelectedObject_ = (int)dataSignalPrograms_.SelectedRows[0].Cells[1].Value;
            }

            dataSignalPrograms_.BeginUpdate();
            // The rows are dropped on leaving, because EnterView rebuilds them from the model
            // anyway.
            dataSignalPrograms_.Data.Clear();
            dataSignalPrograms_.EndUpdate();
        }

        public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
        {
            return dataSignalPrograms_.GetAdditionalToolbarItems();
        }

        public override void TranslateView()
        {
            base.TranslateView();
            // Translate signalprogram data grid context stuff
            dataSignalPrograms_.Translate();
        }
        #endregion Methods of CommonView

        #region Methods for signal program dataset
        /// <summary>
        /// Fills the datagridview for signalprograms.
        /// </summary>
        private void FillSignalProgramDataGrid()
        {
            dataSignalPrograms_.BeginUpdate();
            dataSignalPrograms_.Data.Clear();

            foreach (SignalGroupBasedSignalProgram signalProgram in SignalControl.SignalPrograms)
            {
                // Stage programs get no row when the license is the Simple package.
                if (signalProgram is StageProgram && UserConfiguration.License.IsPackageType(PackageType.Simple))
                    continue;
                
                // A program whose intergreen matrix is not found gets an empty cell.
                IntergreenMatrix intergreenMatrix = SignalControl.GetIntergreenMatrix(signalProgram.Intergreens);
                // The times are divided by 1000 and formatted with the configured number of
                // digits: CycleTime 90500 with 2 digits gives "90.50" (the separators follow the
                // current culture).
                string format = "N" + Configuration.GetFractionalDigits();
                string cycletime = (signalProgram.CycleTime / 1000.0).ToString(format);
                string offset = (signalProgram.Offset / 1000.0).ToString(format);
                string switchPoint = (signalProgram.SwitchPoint / 1000.0).ToString(format);

                // Row layout: cell 0 holds the program object, which the export reads back; cell 1
                // is the id, cell 2 the name, cell 3 the intergreens, and cells 4 to 6 are cycle
                // time, offset and switching time.
                dataSignalPrograms_.Data.Rows.Add(signalProgram,
                                                  signalProgram.Id,
                                                  signalProgram.Name,
                                                  (intergreenMatrix == null) ? string.Empty : intergreenMatrix.Name,
                                                  cycletime,
                                                  offset,
                                                  switchPoint);
            }

            dataSignalPrograms_.EndUpdate();
        }

        /// <summary>
        /// Initializes the datagridview for signal programs.
        /// </summary>
		private void InitializeSignalProgramDataGrid()
        {
            dataSignalPrograms_.BeginUpdate();
            dataSignalPrograms_.AllowCreatingObjects = true;

            // Initialize columns
			dataSignalPrograms_.AddColumn("intergreenMatrix", "Intergreens", Translate("Intergreens"), 30, typeof(string), true);
			dataSignalPrograms_.AddColumn("cycleTime", "Cycle time", Translate("Cycle time"), 10, typeof(string), true);
			dataSignalPrograms_.AddColumn("offset", "Offset", Translate("Offset"), 10, typeof(string), true);
			dataSignalPrograms_.AddColumn("switchPoint", "Switching time", Translate("Switching time"), 10, typeof(string), true);
			// The Export menu entry exists only outside the Simple package.
			if (UserConfiguration.License.IsPackageType(PackageType.Simple) == false)
			{
				dataSignalPrograms_.AddContextMenu("export", "Export...", dataSignalProgramsExport_Clicked, true, false);
			}

            // Initialize events
            dataSignalPrograms_.CreatingObject += dataSignalPrograms_CreatingObject;
            // Each handler below turns a grid action into a command, so every edit goes through
            // the CommandProcessor.
            dataSignalPrograms_.ObjectCreated += dataSignalPrograms_ObjectCreated;
            dataSignalPrograms_.ObjectHasChanged += dataSignalPrograms_ObjectHasChanged;
            dataSignalPrograms_.ObjectRemoved += dataSignalPrograms_ObjectRemoved;
            dataSignalPrograms_.ValidatingObjectId += dataSignalPrograms_ValidatingObjectId;
            dataSignalPrograms_.CreatingOrCopyingObject += dataSignalPrograms_CreatingOrCopyingObject;
            dataSignalPrograms_.ObjectCopied += dataSignalPrograms_ObjectCopied;
            dataSignalPrograms_.GotoObject += dataSignalPrograms_GotoObject;

            dataSignalPrograms_.EndUpdate();
		}

        void dataSignalPrograms_CreatingObject(object sender, CreateObjectEventArgs<SignalGroupBasedSignalProgram> e, int id)
        {
            // For id 5 the name becomes the translated "Signal program" followed by " 5".
            string newName = Translate("Signal program") + " " + id;
            AddSignalProgramCommand command = new AddSignalProgramCommand(SignalControl, Configuration, id, newName, 60 * 1000);
            // The lookup below needs a program with this id to exist once the command has been
            // added.
            CommandProcessor.AddCommand(this, command);

            // Create new signalprogram
            SignalProgram newSignalProgram = (SignalProgram)(object)SignalControl.GetSignalProgram(id);
            // Hands the program back to the grid so that it becomes the object of the new row.
            e.Object = newSignalProgram;
        }

        private void dataSignalPrograms_ObjectCreated(object sender, ObjectRowEventArgs<SignalGroupBasedSignalProgram> e)
        {
            SignalGroupBasedSignalProgram signalProgram = e.Object;

            DataGridViewRow row = dataSignalPrograms_.Rows[e.RowIndex];
            IntergreenMatrix intergreenMatrix = SignalControl.GetIntergreenMatrix(signalProgram.Intergreens);
            // Cells 3 to 6 are filled with decimal arithmetic: Offset 2500 * 0.001m gives 2.5,
            // which is shown as "2.50" with 2 digits.
            row.Cells[3].Value = (intergreenMatrix == null) ? string.Empty : intergreenMatrix.Name;
            string format = "N" + Configuration.GetFractionalDigits();
            row.Cells[4].Value = ((decimal) signalProgram.CycleTime * 0.001m).ToString(format);
            row.Cells[5].Value = ((decimal)signalProgram.Offset * 0.001m).ToString(format);
            row.Cells[6].Value = ((decimal)signalProgram.SwitchPoint * 0.001m).ToString(format);

            // Raised only after the row cells are filled.
            OnItemAdded(new ItemEventArgs(signalProgram));
        }

        private void dataSignalPrograms_ObjectRemoved(object sender, ObjectRowEventArgs<SignalGroupBasedSignalProgram> e)
        {
            // The command removes the program by the id it had when the row was removed.
            RemoveSignalProgramCommand command = new RemoveSignalProgramCommand(SignalControl, e.Object.Id);
            CommandProcessor.AddCommand(this,command);

            OnItemRemoved(new ItemEventArgs(e.Object));
        }

        private void dataSignalPrograms_ObjectHasChanged(object sender, ObjectRowEventArgs<SignalGroupBasedSignalProgram> e)
        {
            DataGridViewRow row = dataSignalPrograms_.Rows[e.RowIndex];

            // The new id and name come from the edited row, while e.Object.Id still holds the old
            // id, so the command can find the program that is being changed.
            int id = GetId(row);
            string name = GetName(row);
            ChangeSignalProgramCommand command = new ChangeSignalProgramCommand(SignalControl, e.Object.Id, id, name);
            CommandProcessor.AddCommand(this, command);
            OnItemChanged(new ItemEventArgs(e.Object));
        }

        private void dataSignalPrograms_ValidatingObjectId(object sender, ObjectIdValidatingEventArgs<SignalGroupBasedSignalProgram> e)
        {
            var daysignallist = SignalControl.GetDailySignalProgramList(e.Id);
            // The id is rejected if ObjectIdForbidden says so for the signal program with that id,
            // or if any daily signal program list already uses it; for example, id 3 held by a
            // daily list cancels the edit.
            e.Cancel = this.ObjectIdForbidden(e.Object, SignalControl.GetSignalProgram(e.Id)) || daysignallist != null;
        }

        /// <summary>
        /// Return a new id for the signal program.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataSignalPrograms_CreatingOrCopyingObject(object sender, GetIdEventArgs e)
        {
			// Creation and copying both take their id from this call.
			e.Id = SignalControl.GetUnusedSignalProgramNumber(1);
        }

        private void dataSignalPrograms_ObjectCopied(object sender, CopyObjectRowEventArgs<SignalGroupBasedSignalProgram> e)
        {
            DataGridViewRow row = dataSignalPrograms_.Rows[e.RowIndex];

            // Copies the program with the original id into the new id e.Id.
            CopySignalProgramCommand command = new CopySignalProgramCommand(SignalControl, Configuration, e.Id, e.OriginalObject.Id);
            CommandProcessor.AddCommand(this, command);

            // The copy is read back after the command and handed to the grid so the row refers to
            // the model object.
            SignalGroupBasedSignalProgram copiedSignalProgram = SignalControl.GetSignalProgram(e.Id);
            e.CopiedObject = copiedSignalProgram;

            string format = "N" + Configuration.GetFractionalDigits();
            IntergreenMatrix intergreenMatrix = SignalControl.GetIntergreenMatrix(copiedSignalProgram.Intergreens);
            row.Cells[3].Value = (intergreenMatrix == null) ? string.Empty : intergreenMatrix.Name;
            row.Cells[4].Value = ((decimal)copiedSignalProgram.CycleTime * 0.001m).ToString(format);
            row.Cells[5].Value = ((decimal)copiedSignalProgram.Offset * 0.001m).ToString(format);
            row.Cells[6].Value = ((decimal)copiedSignalProgram.SwitchPoint * 0.001m).ToString(format);

            OnItemAdded(new ItemEventArgs(copiedSignalProgram));
        }

        private void dataSignalPrograms_GotoObject(object sender, ObjectRowEventArgs<SignalGroupBasedSignalProgram> e)
        {
            // Stage programs are passed as StageProgram, and every other program as SignalProgram.
            var type = e.Object is StageProgram ? typeof (StageProgram) : typeof (SignalProgram);

            SelectItem(type, e.Object.Id);
        }

		private void dataSignalProgramsExport_Clicked(object sender, ObjectIndexEventArgs e)
		{
		    // e.Id is used as a row index here; cell 0 holds the program object placed there by
		    // FillSignalProgramDataGrid.
		    var signalProgram =
                dataSignalPrograms_.Rows[e.Id].Cells[0].Value as SignalGroupBasedSignalProgram;

			if (signalProgram != null)
			{
                // The program is initialized against the current control and configuration before
                // it is rendered.
                signalProgram.Initialize(SignalControl, Configuration, UserConfiguration);

                SignalProgramStyle style = new SignalProgramStyle();
                style.SignalProgram = signalProgram;
                style.UserConfiguration = UserConfiguration;
                style.Configuration = Configuration;
                style.SignalControl = SignalControl;

			    style.Look = UserConfiguration.SignalProgramVisualizationMode;

			    SignalGroupProgramRenderer renderer;
			    // A stage program needs the stage renderer, and every other program uses the
			    // signal-group renderer.
			    if (signalProgram is StageProgram)
			        renderer = new SignalGroupStageProgramRenderer();
			    else
			        renderer = new SignalGroupSignalProgramRenderer();

			    // In fixed mode the configured pixels per second is used; otherwise the cycle is
			    // stretched to the export width, so width 600 and CycleTime 60000 give 600 * 1000
			    // / 60000 = 10 pixels per second.
			    float pixelPerSeconds = UserConfiguration.ExportRenderMode == RenderMode.FixedPixelPerSecond ? UserConfiguration.ExportSignalProgramPixelPerSeconds : (UserConfiguration.ExportSignalProgramWidth * 1000.0f / signalProgram.CycleTime);

				// The form that contains this view is passed as the owner of the export.
				var export = new SignalGroupBasedSignalProgramExport(FindForm(), style, UserConfiguration, signalProgram, renderer, pixelPerSeconds);
				export.Export();
			}
		}
        #endregion Methods for signal programs

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			// Only managed components are disposed, and only when disposing is true.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
        
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		    this.dataSignalPrograms_ = new DRAVOLIA.Vision.Vissig.ObjectsDataGridView<DRAVOLIA.Vision.Vissig.SignalGroupBasedSignalProgram>();
		    ((System.ComponentModel.ISupportInitialize)(this.dataSignalPrograms_)).BeginInit();
		    this.SuspendLayout();
		    // 
		    // dataSignalPrograms_
		    // 
		    this.dataSignalPrograms_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
		    this.dataSignalPrograms_.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		    this.dataSignalPrograms_.Location = new System.Drawing.Point(3, 3);
		    this.dataSignalPrograms_.Name = "dataSignalPrograms_";
		    this.dataSignalPrograms_.Size = new System.Drawing.Size(633, 535);
		    this.dataSignalPrograms_.TabIndex = 1;
		    // 
		    // SignalProgramView
		    // 
		    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		    this.Controls.Add(this.dataSignalPrograms_);
		    this.Name = "SignalProgramView";
		    this.Size = new System.Drawing.Size(639, 541);
		    ((System.ComponentModel.ISupportInitialize)(this.dataSignalPrograms_)).EndInit();
		    this.ResumeLayout(false);

		}
		#endregion Windows Form Designer generated code

        #region Fields
        ObjectsDataGridView<SignalGroupBasedSignalProgram> dataSignalPrograms_;
        #endregion Fields
    }
}
