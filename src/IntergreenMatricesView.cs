/*
 * Shows the intergreen matrices held by SignalControl in a grid and turns the user's edits there
 * into commands. Initialize adds the Default column and attaches the grid event handlers.
 * EnterView rebuilds the rows and restores the earlier selection. LeaveView records the selected
 * id in lastSelectedObject_ and then empties the grid. Each create, copy, change or remove event
 * builds a command and passes it to CommandProcessor, then raises the matching item notification
 * so other views can follow.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// View that presents a list of all defined intergreen matrices.
    /// </summary>
    [RequiredPackage(PackageType.Simple | PackageType.Full | PackageType.Epics)]    
    public class IntergreenMatricesView : CommonView
    {
        /// <summary>
        /// Id of the row that was selected when the view was last left. The value 0 is treated as
        /// no selection, so EnterView then leaves the selection alone.
        /// </summary>
        private int lastSelectedObject_;
        private System.ComponentModel.IContainer components;
        private ObjectsDataGridView<IntergreenMatrix> dataIntergreenMatrices_;

        /// <summary>
        /// Default constructor
        /// </summary>
        public IntergreenMatricesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the view.
        /// </summary>
        /// <param name="signalControl">Signal control.</param>
        /// <param name="configuration">Configuration file.</param>
        /// <param name="userConfiguration">User configuration file.</param>
        /// <param name="commandProcessor">Command executer.</param>
        public override void Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration, CommandProcessor commandProcessor)
        {
            base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);
            // The row header width starts at 41 and is scaled through the user configuration, so
            // it follows the user's display scaling.
            dataIntergreenMatrices_.RowHeadersWidth = userConfiguration.GetScaledWidth(41f);
            // Adds the Default column and the event handlers once the base class has stored
            // SignalControl, Configuration and CommandProcessor, which the handlers read.
            InitializeIntergreenMatrixDataGrid();
        }

        /// <summary>
        /// Enter the view.
        /// </summary>
        /// <param name="id">Item id to bring into focus.</param>
        public override void EnterView(int id)
        {
            base.EnterView(id);
            // The rows are rebuilt on every entry, because LeaveView empties the grid and the
            // matrices may have changed while the view was hidden.
            FillIntergreenMatrixDataGrid();
            // The saved selection is applied only after the refill, since the row for that id
            // exists only from then on.
            if (0 != lastSelectedObject_)
            {
                dataIntergreenMatrices_.SelectRowForObject(lastSelectedObject_);
            }
        }

        /// <summary>
        /// Leave the view.
        /// </summary>
        /// <param name="saveConfiguration">True if the data is saved in the user configuration.</param>
        public override void LeaveView(bool saveConfiguration)
        {
            base.LeaveView(saveConfiguration);

            // The id is read before the rows are cleared further down. Cell 1 is the Id cell in
            // the row layout built by FillIntergreenMatrixDataGrid.
            if (dataIntergreenMatrices_.SelectedRows != null && 0 < dataIntergreenMatrices_.SelectedRows.Count)
            {
                lastSelectedObject_ = (int)dataIntergreenMatrices_.SelectedRows[0].Cells[1].Value; // Id
            }
            dataIntergreenMatrices_.BeginUpdate();
            dataIntergreenMatrices_.Data.Clear();
            dataIntergreenMatrices_.EndUpdate();
        }

        /// <summary>
        /// Return the toolbar items that should be added to the view.
        /// </summary>
        /// <returns>Collection of toolbar items.</returns>
        public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
        {
            return dataIntergreenMatrices_.GetAdditionalToolbarItems();
        }

        /// <inheritdoc/>
        public override void TranslateView()
        {
            base.TranslateView();
            dataIntergreenMatrices_.Translate();
        }

        /// <summary>
        /// Fill the data grid with the intergreen matrices.
        /// </summary>
        private void FillIntergreenMatrixDataGrid()
        {          
            dataIntergreenMatrices_.BeginUpdate();
            dataIntergreenMatrices_.Data.Clear();
            foreach (IntergreenMatrix intergreenMatrix in SignalControl.Intergreens)
            {
                // Only the matrix whose Id equals SignalControl.DefaultIntergreenMatrix gets "x"
                // in the Default column. Every other row gets an empty string.
                string defaultIntergreenMatrix = intergreenMatrix.Id == SignalControl.DefaultIntergreenMatrix ? "x" : string.Empty;
                // Cell order is object, Id, Name, default marker. LeaveView depends on Id being at
                // index 1.
                dataIntergreenMatrices_.Data.Rows.Add(new object[] { intergreenMatrix, intergreenMatrix.Id, intergreenMatrix.Name, defaultIntergreenMatrix });
            }
            dataIntergreenMatrices_.EndUpdate();
        }

        /// <summary>
        /// Initialize the intergreen matrix data grid.
        /// </summary>
        private void InitializeIntergreenMatrixDataGrid()
        {
            dataIntergreenMatrices_.BeginUpdate();
            dataIntergreenMatrices_.AllowCreatingObjects = true;
            // The Default column is added here in code, after the grid's own columns, so it
            // matches the fourth value of each row added in FillIntergreenMatrixDataGrid.
            dataIntergreenMatrices_.AddColumn("defaultIntergreenMatrix", "Default", Translate("Default"), 10f, typeof(string), true);
            dataIntergreenMatrices_.CreatingObject += dataIntergreenMatrices_CreatingObject;
            dataIntergreenMatrices_.ObjectCreated += dataIntergreenMatrices_ObjectCreated;
            dataIntergreenMatrices_.ObjectHasChanged += dataIntergreenMatrices_ObjectHasChanged;
            dataIntergreenMatrices_.ObjectRemoved += dataIntergreenMatrices_ObjectRemoved;
            dataIntergreenMatrices_.ValidatingObjectId += dataIntergreenMatrices_ValidatingObjectId;
            dataIntergreenMatrices_.CreatingOrCopyingObject += dataIntergreenMatrices_CreatingOrCopyingObject;
            dataIntergreenMatrices_.ObjectCopied += dataIntergreenMatrices_ObjectCopied;
            dataIntergreenMatrices_.GotoObject += dataIntergreenMatrices_GotoObject;
            dataIntergreenMatrices_.EndUpdate();
        }

        /// <summary>
        /// Builds the default name from the translated prefix and the id, for example id 3 gives
        /// "Intergreen matrix 3". After the add command runs, the new matrix is looked up by that
        /// id and handed back to the grid as its row object.
        /// </summary>
        private void dataIntergreenMatrices_CreatingObject(object sender, CreateObjectEventArgs<IntergreenMatrix> e, int id)
        {
            string name = Translate("Intergreen matrix") + " " + id;
            AddIntergreenMatrixCommand addIntergreenMatrixCommand = new AddIntergreenMatrixCommand(SignalControl, Configuration, id, name);
            CommandProcessor.AddCommand(this, addIntergreenMatrixCommand);
            IntergreenMatrix intergreenMatrix = SignalControl.GetIntergreenMatrix(id);
            e.Object = intergreenMatrix;
        }

        private void dataIntergreenMatrices_ObjectCreated(object sender, ObjectRowEventArgs<IntergreenMatrix> e)
        {
            OnItemAdded(new ItemEventArgs(e.Object));
        }

        private void dataIntergreenMatrices_ObjectRemoved(object sender, ObjectRowEventArgs<IntergreenMatrix> e)
        {
            // Removes the matrix by its id through a command, then raises the removal notification
            // with the removed object.
            RemoveIntergreenMatrixCommand removeIntergreenMatrixCommand = new RemoveIntergreenMatrixCommand(SignalControl, e.Object.Id);
            CommandProcessor.AddCommand(this, removeIntergreenMatrixCommand);
            OnItemRemoved(new ItemEventArgs(e.Object));
        }

        private void dataIntergreenMatrices_ObjectHasChanged(object sender, ObjectRowEventArgs<IntergreenMatrix> e)
        {
            // The row's cells already hold the edited values. The command gets the previous id
            // from e.Object and the new id and name from the row, so a single command covers both
            // a renumbering and a renaming.
            DataGridViewRow row = dataIntergreenMatrices_.Rows[e.RowIndex];
            int id = GetId(row);
            string name = GetName(row);
            ChangeIntergreenMatrixCommand changeIntergreenMatrixCommand = new ChangeIntergreenMatrixCommand(SignalControl, e.Object.Id, id, name);
            CommandProcessor.AddCommand(this, changeIntergreenMatrixCommand);
            OnItemChanged(new ItemEventArgs(e.Object));
        }

        private void dataIntergreenMatrices_ValidatingObjectId(object sender, ObjectIdValidatingEventArgs<IntergreenMatrix> e)
        {
            // Cancels the id edit when ObjectIdForbidden rejects the edited object together with
            // the matrix that already has the requested id, if there is one.
            e.Cancel = ObjectIdForbidden(e.Object, SignalControl.GetIntergreenMatrix(e.Id));
        }

        private void dataIntergreenMatrices_CreatingOrCopyingObject(object sender, GetIdEventArgs e)
        {
            // Provides the id for a new or copied row. GetUnusedNumber is given the current
            // matrices and 1 as its starting number.
            e.Id = SignalControl.GetUnusedNumber(new List<BaseObject>(SignalControl.Intergreens), 1);
        }

        private void dataIntergreenMatrices_ObjectCopied(object sender, CopyObjectRowEventArgs<IntergreenMatrix> e)
        {
            // Get the row containing the intergreen matrix to be copied.
            DataGridViewRow row = dataIntergreenMatrices_.Rows[e.RowIndex];

            // Create the new intergreen matrix.
            CopyIntergreenMatrixCommand copyIntergreenMatrixCommand = new CopyIntergreenMatrixCommand(SignalControl, Configuration, e.Id, e.OriginalObject.Id);
            // The copy command creates the matrix under e.Id from the source matrix
            // e.OriginalObject.Id. The copy is then looked up by e.Id and returned to the grid as
            // its new row object.
            CommandProcessor.AddCommand(this, copyIntergreenMatrixCommand);
            IntergreenMatrix intergreenMatrix = SignalControl.GetIntergreenMatrix(e.Id);
            e.CopiedObject = intergreenMatrix;
            OnItemAdded(new ItemEventArgs(intergreenMatrix));
        }

        private void dataIntergreenMatrices_GotoObject(object sender, ObjectRowEventArgs<IntergreenMatrix> e)
        {
            // Asks the view to navigate to the detail item for this matrix's id.
            SelectItem(typeof(IntergreenMatrix), e.Object.Id);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are disposed only on an explicit Dispose call, not during
            // finalization.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout setup. The grid is anchored on all four sides so it resizes with the view, and
        /// its header and cell styles share one font.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle columnHeadersCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowHeadersCellStyle = new DataGridViewCellStyle();
            this.dataIntergreenMatrices_ = new ObjectsDataGridView<IntergreenMatrix>();
            ((System.ComponentModel.ISupportInitialize)(this.dataIntergreenMatrices_)).BeginInit();
            this.SuspendLayout();
            // 
            // dataIntergreenMatrices_
            // 
            this.dataIntergreenMatrices_.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            columnHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersCellStyle.BackColor = SystemColors.Control;
            columnHeadersCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            columnHeadersCellStyle.ForeColor = SystemColors.WindowText;
            columnHeadersCellStyle.SelectionBackColor = SystemColors.Highlight;
            columnHeadersCellStyle.SelectionForeColor = SystemColors.HighlightText;
            columnHeadersCellStyle.WrapMode = DataGridViewTriState.True;
            this.dataIntergreenMatrices_.ColumnHeadersDefaultCellStyle = columnHeadersCellStyle;
            this.dataIntergreenMatrices_.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = SystemColors.Window;
            defaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            defaultCellStyle.ForeColor = SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            defaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            this.dataIntergreenMatrices_.DefaultCellStyle = defaultCellStyle;
            this.dataIntergreenMatrices_.Location = new Point(0, 0);
            this.dataIntergreenMatrices_.Name = "dataIntergreenMatrices_";
            rowHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeadersCellStyle.BackColor = SystemColors.Control;
            rowHeadersCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            rowHeadersCellStyle.ForeColor = SystemColors.WindowText;
            rowHeadersCellStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeadersCellStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeadersCellStyle.WrapMode = DataGridViewTriState.True;
            this.dataIntergreenMatrices_.RowHeadersDefaultCellStyle = rowHeadersCellStyle;
            this.dataIntergreenMatrices_.Size = new Size(575, 490);
            this.dataIntergreenMatrices_.TabIndex = 1;
            // 
            // IntergreenMatricesView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.Controls.Add(this.dataIntergreenMatrices_);
            this.Name = "IntergreenMatricesView";
            this.Size = new Size(578, 493);
            ((System.ComponentModel.ISupportInitialize)(this.dataIntergreenMatrices_)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
