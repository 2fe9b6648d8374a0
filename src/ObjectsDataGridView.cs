/*
 * Lists objects of a BaseObject subtype in a private DataTable whose first three columns hold the
 * object itself (hidden), its integer id and its name, and lets subclasses append further bound
 * columns through the AddColumn family. Add, duplicate, edit and delete are offered in a context
 * menu and as toolbar buttons, and each entry carries a MenuItemTag whose handler runs against the
 * selected row. The grid never builds objects itself. It asks subscribers of its public delegate
 * fields for a new id, for the new or copied object and for id validation, and it reports edits,
 * removals and navigation back the same way. The isInitializing_ flag marks rows changed by code,
 * so key handling and row deletion ignore those changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Raised with one object and its row index; both removal paths pass -1 as the index because
    /// the row is already gone.
    /// </summary>
    public delegate void ObjectEventHandler<T>(Object sender, ObjectRowEventArgs<T> args);
    
    /// <summary>
    /// Handlers get the original object and the new id and must set CopiedObject; leaving it null
    /// makes the grid drop the copied row again.
    /// </summary>
    public delegate void CopyObjectEventHandler<T>(Object sender, CopyObjectRowEventArgs<T> args);

    /// <summary>
    /// Handlers must put the object built for newBid into args.Object; a null Object means no row
    /// is added.
    /// </summary>
    public delegate void CreateObjectEventHandler<T>(Object sender, CreateObjectEventArgs<T> args, int newBid);

    /// <summary>
    /// Asked before add and duplicate; the Id left in the args decides whether they go on, and any
    /// value of 0 or below stops them.
    /// </summary>
    public delegate void CreatingOrCopyingObjectEventHandler(Object sender, GetIdEventArgs args);

    /// <summary>
    /// Setting Cancel refuses the typed id and shows ErrorMessage on the row.
    /// </summary>
    public delegate void ObjectIdValidatingEventHandler<T>(Object sender, ObjectIdValidatingEventArgs<T> args);

    /// <summary>
    /// The first three grid columns are fixed at indices 0 (hidden object), 1 (id) and 2 (name),
    /// and most methods address cells by these numbers, so columns added by subclasses start at
    /// index 3.
    /// </summary>
    public class ObjectsDataGridView<T> : ContextMenuDataGridView
        where T : BaseObject
    {
        #region private members

        /// <summary>
        /// Bound as DataSource; its column order object, id, name matches the grid column indices
        /// used throughout.
        /// </summary>
        private DataTable table_ = new DataTable();

        /// <summary>
        /// True while rows are changed by code; OnKeyDown returns at once and OnUserDeletingRow
        /// raises no event while it is set.
        /// </summary>
        private bool isInitializing_;

        /// <summary>
        /// The toolbar buttons stay null until GetAdditionalToolbarItems builds them, which is why
        /// Translate and the Allow setters check for null.
        /// </summary>
        private ToolStripButton addElement_;
        private ToolStripButton duplicateElement_;
        private ToolStripButton removeElement_;
        private ToolStripButton editElement_;

        /// <summary>
        /// Each Allow flag sets its toolbar button's Visible and, whenever the menu opens, the
        /// matching context-menu entry.
        /// </summary>
        private bool allowCreatingObjects_ = true;

        private bool allowDuplicatingObjects_ = true;

        private bool allowEditingObjects_ = true;

        private bool allowRemovingObjects_ = true;

        /// <summary>
        /// Kept untranslated; OnCellValidating translates it only when a ValidatingObjectId handler
        /// cancels an id.
        /// </summary>
        private string errorMessage_ = "The id should be unique.";

        /// <summary>
        /// Set only by RefuseNonIntegers and read by IsIntegerTextColumn.
        /// </summary>
        private bool refusesNonIntegers_;

        #endregion

        #region constructor
        public ObjectsDataGridView()
        {
            DoubleBuffered = true;
            // all columns are made by hand (AddColumn...), each bound to its data column
            AutoGenerateColumns = false;

            // Fill mode splits the width by FillWeight, so with only the id (10) and name (30)
            // columns visible the id column takes a quarter of the width.
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // Rows come and go only through the menu, toolbar and Delete key paths, which raise
            // the object events.
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            BackgroundColor = SystemColors.Control;
            BorderStyle = BorderStyle.None;
            SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
            // With single selection a menu action works on one row; the Delete key path still
            // loops over SelectedCells.
            MultiSelect = false;
            RowsDefaultCellStyle.BackColor = Color.White;
            AlternatingRowsDefaultCellStyle.BackColor = Color.WhiteSmoke;

            // Columns and menu must exist before anything is bound or shown.
            Initialize();
        }
        #endregion

        #region private methods
        private void Initialize()
        {
            // initialize table and columns
            DataColumn objectColumn = new DataColumn("object", typeof (T));
            // The data column names "object", "id" and "name" are the DataPropertyName values the
            // grid columns bind to below.
            DataColumn idColumn = new DataColumn("id", typeof (Int32));
            DataColumn nameColumn = new DataColumn("name", typeof (String));
            table_.Columns.AddRange(new DataColumn[] {objectColumn, idColumn, nameColumn});

            DataGridViewTextBoxColumn objectGridColumn = new DataGridViewTextBoxColumn();
            objectGridColumn.Name = "object_";
            objectGridColumn.DataPropertyName = "object";
            objectGridColumn.Visible = false;
            DataGridViewTextBoxColumn idGridColumn = new DataGridViewTextBoxColumn();
            idGridColumn.Name = "id_";
            // The Tag keeps the untranslated key so Translate can rebuild the header; the hidden
            // object column has no Tag and is skipped there.
            idGridColumn.HeaderText = Translator.Translate("No");
            idGridColumn.Tag = "No";
            idGridColumn.DataPropertyName = "id";
            idGridColumn.FillWeight = 10;
            // Only this fixed column follows the "col…_" naming of the AddColumn family, so
            // GetColumn("name") finds it while GetColumn("id") returns null, as the id column is
            // named "id_".
            DataGridViewTextBoxColumn nameGridColumn = new DataGridViewTextBoxColumn();
            nameGridColumn.Name = "colName_";
            nameGridColumn.HeaderText = Translator.Translate("Name");
            nameGridColumn.Tag = "Name";
            nameGridColumn.DataPropertyName = "name";
            nameGridColumn.FillWeight = 30;
            Columns.AddRange(new DataGridViewColumn[] {objectGridColumn, idGridColumn, nameGridColumn});

            // bind data source
            DataSource = table_;

            // initialize context menu
            var contextMenu = new ContextMenuStrip();
            // Registered before the base entries and items are added, so the visibility of the
            // four entries is recomputed from the Allow properties each time the menu opens.
            contextMenu.Opened += ContextMenu_Opened;
            ContextMenuStrip = contextMenu;
            InitializeCustomContextMenuEntries();
            // after the base's handler, which enables the entries
            contextMenu.Opened += ContextMenu_OpenedRaise;

            var imageAdd = EmilIcons.GetIcon(EmilIconType.Add);
            var itemAdd = new ToolStripMenuItem(
                Translator.Translate("Add"),
                imageAdd,
                ContextMenuItem_Clicked,
                "ctxMenuAdd");
            // MenuItemTag holds the untranslated name, whether a selected row is required, and the
            // handler; only Add works without a selection. The item names such as "ctxMenuAdd" are
            // looked up in ContextMenu_Opened.
            itemAdd.Tag = new MenuItemTag("Add", false, ContextMenuAdd_Click);
            contextMenu.Items.Add(itemAdd);

            var imageCopy = EmilIcons.GetIcon(EmilIconType.Duplicate);
            var itemDuplicate = new ToolStripMenuItem(
                Translator.Translate("Duplicate"),
                imageCopy,
                ContextMenuItem_Clicked,
                "ctxMenuCopy");
            itemDuplicate.Tag = new MenuItemTag("Duplicate", true, ContextMenuCopy_Click);
            contextMenu.Items.Add(itemDuplicate);

            var imageEdit = EmilIcons.GetIcon(EmilIconType.Edit);
            var itemEdit = new ToolStripMenuItem(
                Translator.Translate("Edit"),
                imageEdit,
                ContextMenuItem_Clicked,
                "ctxMenuEdit");
            itemEdit.Tag = new MenuItemTag("Edit", true, ContextMenuEdit_Click);
            contextMenu.Items.Add(itemEdit);

            var imageRemove = EmilIcons.GetIcon(EmilIconType.Remove);
            var itemRemove = new ToolStripMenuItem(
                Translator.Translate("Delete"),
                imageRemove,
                ContextMenuItem_Clicked,
                "ctxMenuDelete");
            itemRemove.Tag = new MenuItemTag("Delete", true, ContextMenuDelete_Click);
            contextMenu.Items.Add(itemRemove);
        }

        /// <summary>
        /// Builds a new set of buttons on every call and overwrites the fields, so the Allow
        /// setters and Translate reach only the latest set; each button starts with the visibility
        /// of its current Allow flag.
        /// </summary>
        public ICollection<ToolStripItem> GetAdditionalToolbarItems()
        {
            var items = new List<ToolStripItem>();

            // only for a dummy line used by Translation Tool

            Translator.Translate("New");
            Translator.DoBalanceTranslation("New BALANCE interstage");
            Translator.DoBalanceTranslation("New detector");
            Translator.DoBalanceTranslation("New detection point");

            var imageAdd = EmilIcons.GetIcon(EmilIconType.Add);
            // The text stays as the tooltip, since DisplayStyle shows only the image.
            addElement_ = new ToolStripButton(Translator.Translate("Add"), imageAdd, ToolBarButton_Clicked);
            addElement_.DisplayStyle = ToolStripItemDisplayStyle.Image;
            addElement_.Tag = new MenuItemTag("Add", false, ContextMenuAdd_Click);
            addElement_.Visible = allowCreatingObjects_;
            items.Add(addElement_);

            var imageCopy = EmilIcons.GetIcon(EmilIconType.Duplicate);
            duplicateElement_ = new ToolStripButton(Translator.Translate("Duplicate"), imageCopy, ToolBarButton_Clicked);
            duplicateElement_.DisplayStyle = ToolStripItemDisplayStyle.Image;
            duplicateElement_.Tag = new MenuItemTag("Duplicate", true, ContextMenuCopy_Click);
            duplicateElement_.Visible = allowDuplicatingObjects_;
            items.Add(duplicateElement_);

            var imageEdit = EmilIcons.GetIcon(EmilIconType.Edit);
            editElement_ = new ToolStripButton(Translator.Translate("Edit"), imageEdit, ToolBarButton_Clicked);
            editElement_.DisplayStyle = ToolStripItemDisplayStyle.Image;
            editElement_.Tag = new MenuItemTag("Edit", true, ContextMenuEdit_Click);
            editElement_.Visible = allowEditingObjects_;
            items.Add(editElement_);

            var imageRemove = EmilIcons.GetIcon(EmilIconType.Remove);
            removeElement_ = new ToolStripButton(Translator.Translate("Delete"), imageRemove, ToolBarButton_Clicked);
            removeElement_.DisplayStyle = ToolStripItemDisplayStyle.Image;
            removeElement_.Tag = new MenuItemTag("Delete", true, ContextMenuDelete_Click);
            removeElement_.Visible = allowRemovingObjects_;
            items.Add(removeElement_);

            return items;
        }

        /// <summary>
        /// Ignores items without a MenuItemTag, and skips tags that need a selection when no row is
        /// selected.
        /// </summary>
        protected virtual void InvokeMenuItemEventHandler(MenuItemTag menuItemTag, object sender)
        {
            if (menuItemTag != null)
            {
                var selectedRow = GetRowOfSelectedCell();
                if (!menuItemTag.OnlyForSelection || selectedRow != null)
                {
                    InvokeMenuItemTagEventHandler(menuItemTag, sender, selectedRow);
                }
            }
        }

        /// <summary>
        /// Toolbar clicks run through the same MenuItemTag handlers as the context menu.
        /// </summary>
        private void ToolBarButton_Clicked(Object sender, EventArgs e)
        {
            var toolItem = (ToolStripItem) sender;
            InvokeMenuItemEventHandler(toolItem.Tag as MenuItemTag, sender);
        }

        private void ContextMenu_Opened(Object sender, EventArgs e)
        {
            // Looked up by the names given in Initialize; an item renamed there would not be found
            // here.
            ContextMenuStrip.Items["ctxMenuAdd"].Visible = AllowCreatingObjects;
            ContextMenuStrip.Items["ctxMenuCopy"].Visible = AllowDuplicatingObjects;
            ContextMenuStrip.Items["ctxMenuEdit"].Visible = AllowEditingObjects;
            ContextMenuStrip.Items["ctxMenuDelete"].Visible = AllowRemovingObjects;
        }

        private void ContextMenu_OpenedRaise(Object sender, EventArgs e)
        {
            // Raised after the base's Opened handler has run, as registered in Initialize; nothing
            // happens without subscribers.
            if (ContextMenuOpened != null)
            {
                ContextMenuOpened(sender, e);
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Re-translates after a language change: menu entries through the base, toolbar texts from
        /// the untranslated names in their tags, and headers from the keys in the column Tags.
        /// </summary>
        public void Translate()
        {
            TranslateContextMenu(true);

            if (addElement_ != null)
            {
                addElement_.Text = Translator.Translate(((MenuItemTag) addElement_.Tag).OrigMenuItemName);
            }
            if (editElement_ != null)
            {
                editElement_.Text = Translator.Translate(((MenuItemTag) editElement_.Tag).OrigMenuItemName);
            }
            if (duplicateElement_ != null)
            {
                duplicateElement_.Text = Translator.Translate(((MenuItemTag) duplicateElement_.Tag).OrigMenuItemName);
            }
            if (removeElement_ != null)
            {
                removeElement_.Text = Translator.Translate(((MenuItemTag) removeElement_.Tag).OrigMenuItemName);
            }

            foreach (DataGridViewColumn col in Columns)
            {
                if (col.Tag != null)
                {
                    col.HeaderText = Translator.Translate(col.Tag.ToString());
                }
            }
        }

        public string ErrorMessage
        {
            get { return errorMessage_; }
            set { errorMessage_ = value; }
        }

        public bool AllowCreatingObjects
        {
            get { return allowCreatingObjects_; }
            set
            {
                allowCreatingObjects_ = value;
                if (addElement_ != null)
                {
                    addElement_.Visible = allowCreatingObjects_;
                }
            }
        }

        public bool AllowDuplicatingObjects
        {
            get { return allowDuplicatingObjects_; }
            set
            {
                allowDuplicatingObjects_ = value;
                if (duplicateElement_ != null)
                {
                    duplicateElement_.Visible = allowDuplicatingObjects_;
                }
            }
        }

        public bool AllowEditingObjects
        {
            get { return allowEditingObjects_; }
            set
            {
                allowEditingObjects_ = value;
                if (editElement_ != null)
                {
                    editElement_.Visible = allowEditingObjects_;
                }
            }
        }

        public bool AllowRemovingObjects
        {
            get { return allowRemovingObjects_; }
            set
            {
                allowRemovingObjects_ = value;
                if (removeElement_ != null)
                {
                    removeElement_.Visible = allowRemovingObjects_;
                }
            }
        }

        /// <summary>
        /// Linear scan that compares the hidden object's Id, not the id cell, and returns the first
        /// match or null. After an id edit that no handler has pushed into the object, the row is
        /// still found by the old id.
        /// </summary>
        private DataGridViewRow GetRowForObject(int id)
        {
            foreach (DataGridViewRow row in Rows)
            {
                var obj = row.Cells[0].Value as T;
                if (obj != null && obj.Id == id)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// During a duplicate, the freshly added copy is the row whose object cell is still empty.
        /// </summary>
        private DataGridViewRow GetRowWithoutObject()
        {
            foreach (DataGridViewRow row in Rows)
            {
                if (row.Cells[0].Value is DBNull)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the row to the selection; an unknown id does nothing.
        /// </summary>
        public void SelectRowForObject(int id)
        {
            var row = GetRowForObject(id);
            if (row != null)
            {
                row.Selected = true;
            }
        }

        /// <summary>
        /// With no CreatingOrCopyingObject subscriber this returns 1.
        /// </summary>
        private int GetNewId()
        {
            var args = new GetIdEventArgs();
            OnCreatingOrCopyingObject(args);
            return args.Id;
        }

        /// <summary>
        /// Order: get an id, ask CreatingObject for the object, add the row under the update flag,
        /// focus it, then raise ObjectCreated.
        /// </summary>
        private void ContextMenuAdd_Click(object sender, ObjectIndexEventArgs e)
        {
            var newId = GetNewId();
            if (newId <= 0)
            {
                return;
            }

            var args = new CreateObjectEventArgs<T>();
            OnCreatingObject(args, newId);
            if (args.Object != null)
            {
                // The row is added under the update flag so the key and deletion handlers ignore
                // the programmatic change.
                isInitializing_ = true;
                DataRow row = table_.NewRow();
                // The id and name cells are copied from the object once; later changes to the
                // object do not reach the row by themselves.
                row[0] = args.Object;
                row[1] = args.Object.Id;
                row[2] = args.Object.Name;
                table_.Rows.Add(row);
                isInitializing_ = false;

                // Looked up by id, because the grid's order may differ from the table's, for
                // example after sorting.
                var gridRow = GetRowForObject(args.Object.Id);
                try
                {
                    // For this subclass the focus goes to column 3 instead of the id column.
                    if (this is EpicsBalanceParametersGridView<BalanceInterstageParameter>)
                    {
                        CurrentCell = gridRow.Cells[3];
                    }
                    else
                    {
                        CurrentCell = gridRow.Cells[1];
                    }
                    gridRow.Selected = true;
                }
                catch (InvalidOperationException)
                {
                }

                OnObjectCreated(new ObjectRowEventArgs<T>(args.Object, gridRow.Index));
            }
        }

        private void ContextMenuEdit_Click(object sender, ObjectIndexEventArgs e)
        {
            // The event's Id is used as a grid row index here, not as an object id.
            DataGridViewRow current = Rows[e.Id];
            T obj = (T) current.Cells[0].Value;
            OnGotoObject(new ObjectRowEventArgs<T>(obj, current.Index));
        }

        private void ContextMenuDelete_Click(object sender, ObjectIndexEventArgs e)
        {
            // The update flag keeps OnKeyDown and OnUserDeletingRow from reacting while the row is
            // removed; ObjectRemoved is raised once, with row index -1.
            isInitializing_ = true;

            DataGridViewRow current = Rows[e.Id];
            T obj = (T) current.Cells[0].Value;
            RemoveRow(current);
            OnObjectRemoved(new ObjectRowEventArgs<T>(obj, -1));
            isInitializing_ = false;
        }

        /// <summary>
        /// Flow: get an id, add a placeholder row with the new id, the original's name and no
        /// object, let ObjectCopied fill in the copy, then remove the placeholder or store the copy
        /// and focus it.
        /// </summary>
        private void ContextMenuCopy_Click(object sender, ObjectIndexEventArgs e)
        {
            int newId = GetNewId();
            if (newId <= 0)
            {
                return;
            }

            DataGridViewRow origRow = Rows[e.Id];
            T obj = origRow.Cells[0].Value as T;

            BeginUpdate();
            // Other added columns stay at their defaults; only the id and name are copied into the
            // new row.
            DataRow copiedRow = table_.Rows.Add(new object[] {null, newId, origRow.Cells[2].Value});
            // Stays 0 when no row without an object is found.
            var rowIndex = 0;
            var noObjectRow = GetRowWithoutObject();
            if (noObjectRow != null)
            {
                rowIndex = noObjectRow.Index;
            }
            EndUpdate();

            var args = new CopyObjectRowEventArgs<T>(obj, newId, rowIndex);
            OnObjectCopied(args);
            // The handler declined, so the placeholder row is removed and no copy remains.
            if (args.CopiedObject == null)
            {
                BeginUpdate();
                table_.Rows.Remove(copiedRow);
                EndUpdate();
                return;
            }
            // The copy is stored only after the handler returns, which is why GetRowWithoutObject
            // could find the placeholder before.
            copiedRow[0] = args.CopiedObject;

            DataGridViewRow copiedGridRow = GetRowForObject(args.CopiedObject.Id); // args.RowIndex might be invalid because receiver might have changed the row order
            try
            {
                CurrentCell = copiedGridRow.Cells[1];
                copiedGridRow.Selected = true;
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Not nested: one bool backs both calls, so any EndUpdate, including the ones inside
        /// OnCellValidated, ends an outer update too.
        /// </summary>
        public void BeginUpdate()
        {
            isInitializing_ = true;
        }

        /// <summary>
        /// Ends a previously started update.
        /// </summary>
        public void EndUpdate()
        {
            isInitializing_ = false;
        }

        /// <summary>
        /// Returns true, when table is currently initializing.
        /// </summary>
        public bool IsInitializing
        {
            get { return isInitializing_; }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Same naming and length rule as AddColumn, e.g. id "active" gives grid column
        /// "colActive_" bound to a Boolean data column; the check box is editable.
        /// </summary>
        public DataColumn AddCheckboxColumn(String id, String tag, String initialHeaderText, float width)
        {
            if (id.Length < 2)
            {
                throw new ArgumentException(Translator.Translate("Id should be two characters at least."));
            }

            DataColumn column = new DataColumn(id, typeof (Boolean));
            table_.Columns.Add(column);

            // E.g. "speed" becomes "colSpeed_"; GetColumn uses the same rule to find the column
            // again.
            String boundColumnId = "col" + id.Substring(0, 1).ToUpper() + id.Substring(1) + "_";

            var gridColumn = new DataGridViewCheckBoxColumn();
            gridColumn.Name = boundColumnId;
            gridColumn.HeaderText = initialHeaderText;
            gridColumn.DataPropertyName = id;
            gridColumn.FillWeight = width;
            gridColumn.ReadOnly = false;
            gridColumn.Tag = tag;
            Columns.Add(gridColumn);

            return column;
        }

        /// <summary>
        /// Adds the column.
        /// </summary>
        /// <param name="id">the id of the column</param>
        /// <param name="tag">the tag used for translation</param>
        /// <param name="initialHeaderText">The initial header text like "Id"</param>
        /// <param name="width">The width in percent</param>
        /// <param name="type">The type like String</param>
        /// <returns>The newly added column</returns>
        public DataColumn AddColumn(String id, String tag, String initialHeaderText, float width, Type type,
                                    bool readOnly = true)
        {
            if (id.Length < 2)
            {
                throw new ArgumentException(Translator.Translate("Id should be two characters at least."));
            }

            String boundColumnId = "col" + id.Substring(0, 1).ToUpper() + id.Substring(1) + "_";

            var gridColumn = new DataGridViewTextBoxColumn();
            gridColumn.Name = boundColumnId;
            gridColumn.HeaderText = initialHeaderText;
            gridColumn.DataPropertyName = id;
            gridColumn.FillWeight = width;
            // Text columns are read-only unless the caller passes false.
            gridColumn.ReadOnly = readOnly;            
            gridColumn.Tag = tag;

            // the data column first: Mono binds a grid column added later to no data column
            DataColumn column = new DataColumn(id, type);
            table_.Columns.Add(column);
            Columns.Add(gridColumn);

            return column;
        }

        /// <summary>
        /// Shorthand that leaves the supplied column read-only.
        /// </summary>
        public DataColumn AddColumn(String id, String tag, String initialHeaderText, float width, Type type,
                                    DataGridViewColumn column)
        {
            return AddColumn(id, tag, initialHeaderText, width, type, column, true);
        }

        /// <summary>
        /// Lets subclasses bind any kind of grid column; it is renamed, bound and tagged the same
        /// way as a built text column.
        /// </summary>
        public DataColumn AddColumn(String id, String tag, String initialHeaderText, float width, Type type,
                                    DataGridViewColumn column, bool readOnly)
        {
            if (id.Length < 2)
            {
                throw new ArgumentException(Translator.Translate("Id should be two characters at least."));
            }

            String boundColumnId = "col" + id.Substring(0, 1).ToUpper() + id.Substring(1) + "_";

            column.Name = boundColumnId;
            column.HeaderText = initialHeaderText;
            column.DataPropertyName = id;
            column.FillWeight = width;
            column.ReadOnly = readOnly;
            column.Tag = tag;

            // the data column first: Mono binds a grid column added later to no data column
            DataColumn tableColumn = new DataColumn(id, type);
            table_.Columns.Add(tableColumn);
            Columns.Add(column);

            return tableColumn;
        }

        /// <summary>
        /// Builds a state column with the deactivated and activated states, bound to
        /// StageActivation data; unlike text columns it is editable by default.
        /// </summary>
        public DataColumn AddEpicsActivationColumn(String id, String tag, String initialHeaderText, float width,
                                                   bool readOnly = false)
        {
            var states = new States<StageActivation>();
            states.AddState(new DeactivatedStageState());
            states.AddState(new ActivatedStageState());

            var column = new StateDataGridViewColumn<StageActivation>();
            column.States = states;
            column.SortMode = DataGridViewColumnSortMode.Automatic;

            return AddColumn(id, tag, initialHeaderText, width, typeof (StageActivation), column, readOnly);
        }

        /// <summary>
        /// The cell value stored in the data table is the chosen object's id; the list is filled
        /// before the column is added as editable.
        /// </summary>
        protected void AddComboBoxColumn(String id, String tag, String initialHeaderText, float width,
                                         DataGridViewComboBoxColumn column, ICollection<BaseObject> objects, Type type)
        {
            column.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            column.FlatStyle = FlatStyle.Flat;
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            AddComboBoxColumnDataSource(column, objects);
            AddColumn(id, tag, initialHeaderText, width, type, column, false);
        }

        /// <summary>
        /// Builds the lookup table of ids (colId) and display texts (colName); the leading 0 " - "
        /// entry lets a cell point to no object, but this subclass gets none. The display text
        /// comes from ToString, not Name.
        /// </summary>
        public virtual void AddComboBoxColumnDataSource(DataGridViewComboBoxColumn column, ICollection<BaseObject> objects)
        {
            DataTable combobox = new DataTable();
            DataColumn itSignalGroupIdColumn = new DataColumn("colId", typeof (Int32));
            DataColumn itSignalGroupNameColumn = new DataColumn("colName", typeof (String));
            combobox.Columns.AddRange(new[] {itSignalGroupIdColumn, itSignalGroupNameColumn});
            if (!(this is EpicsBalanceParametersGridView<BalanceInterstageParameter>))
            {
                combobox.Rows.Add(new object[] {0, " - "});
            }

            foreach (var signalGroup in objects)
            {
                combobox.Rows.Add(new object[] {signalGroup.Id, signalGroup.ToString()});
            }

            column.DataSource = combobox;
            column.ValueMember = "colId";
            column.DisplayMember = "colName";
        }

        /// <summary>
        /// Returns null when no column of that id was added.
        /// </summary>
        public DataGridViewColumn GetColumn(String id)
        {
            String boundColumnId = "col" + id.Substring(0, 1).ToUpper() + id.Substring(1) + "_";
            if (!Columns.Contains(boundColumnId))
            {
                return null;
            }

            return Columns[boundColumnId];
        }

        public DataGridViewColumn GetLastColumn()
        {
            // Columns are appended, so this is the most recently added one.
            return Columns[Columns.Count - 1];
        }

        public static StageActivation BoolToStageActivation(bool value)
        {
            // true gives On, false gives Off.
            return value ? StageActivation.On : StageActivation.Off;
        }

        /// <summary>
        /// Shows the error text of the data rows on the grid rows (Mono shows no DataRow.RowError by itself).
        /// </summary>
        protected void ShowRowErrors()
        {
            foreach (DataGridViewRow row in Rows)
            {
                DataRowView dataRowView = row.DataBoundItem as DataRowView;
                row.ErrorText = (dataRowView == null) ? null : dataRowView.Row.RowError;
            }
        }

        /// <summary>
        /// From now on, removing a data column from <see cref="Data"/> removes the grid columns bound to it (Mono keeps them).
        /// </summary>
        /// <param name="firstColumn">The index of the first grid column that may be removed.</param>
        protected void RemoveGridColumnsWithDataColumns(int firstColumn)
        {
            // Each call registers one more handler; it runs on every later removal of a data
            // column.
            table_.Columns.CollectionChanged += delegate(object sender, CollectionChangeEventArgs e)
            {
                DataColumn column = e.Element as DataColumn;
                if ((e.Action == CollectionChangeAction.Remove) && (column != null))
                {
                    // Runs from the last index down to firstColumn so RemoveAt does not shift
                    // columns not yet visited; with firstColumn 3 the object, id and name columns
                    // are kept.
                    for (int i = Columns.Count - 1; i >= firstColumn; i--)
                    {
                        if (Columns[i].DataPropertyName == column.ColumnName)
                        {
                            Columns.RemoveAt(i);
                        }
                    }
                }
            };
        }

        /// <summary>
        /// From now on, a text that is no integer in a text column of integers (besides the id) is refused with the column's name.
        /// </summary>
        protected void RefuseNonIntegers()
        {
            refusesNonIntegers_ = true;
        }

        private bool IsIntegerTextColumn(int columnIndex)
        {
            DataGridViewColumn column = Columns[columnIndex];
            // Only when RefuseNonIntegers was called, never for the id column (which has its own
            // checks), and only for text columns bound to an existing data column of type int.
            return refusesNonIntegers_ && columnIndex != 1 && column is DataGridViewTextBoxColumn && table_.Columns.Contains(column.DataPropertyName)
                && table_.Columns[column.DataPropertyName].DataType == typeof(int);
        }

        private string GetNotAnIntegerErrorText(int columnIndex)
        {
            // E.g. for header "Length" this gives "Length must be an integer." through the
            // translated template.
            return string.Format(Translator.Translate("{0} must be an integer."), Columns[columnIndex].HeaderText);
        }

        #endregion

        #region properties

        /// <summary>
        /// Returns the Data stored to this grid view as DataTable.
        /// </summary>
        public DataTable Data
        {
            get { return table_; }
        }

        #endregion

        #region event handling

        /// <summary>
        /// Order: clear the old error, require an id before other cells are edited, check the id
        /// (number, at least 1, accepted by subscribers), run the base, then check integer columns.
        /// </summary>
        protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
        {
            var row = Rows[e.RowIndex];
            // Cleared first so an earlier failure's message does not stay on the row.
            row.ErrorText = null;

            // check if id was set if the user wants to change other cells
            if (e.ColumnIndex != 1 && row.Cells[e.ColumnIndex].IsInEditMode)
            {
                // Both null and DBNull count as no id yet.
                if (row.Cells[1].Value is DBNull || row.Cells[1].Value == null)
                {
                    e.Cancel = true;
                    row.ErrorText = Translator.Translate("You should specify an id at first.");
                    return;
                }
            }
            if (e.ColumnIndex == 1)
            {
                // the id column
                int id;
                // E.g. "abc" fails here, while "0" parses but fails the next check.
                if (!Int32.TryParse(e.FormattedValue.ToString(), out id))
                {
                    e.Cancel = true;
                    row.ErrorText = Translator.Translate("The id should be a number.");
                    return;
                }
                if (id < 1)
                {
                    e.Cancel = true;
                    row.ErrorText = Translator.Translate("The id should be greater than 0.");
                    return;
                }
                // Uniqueness is left to subscribers; the object is null for a row without one.
                var args = new ObjectIdValidatingEventArgs<T>(row.Cells[0].Value as T, id);
                OnValidatingObjectId(args); // triggering id validation
                if (args.Cancel)
                {
                    e.Cancel = true;
                    row.ErrorText = Translator.Translate(errorMessage_);
                    return;
                }
            }
            base.OnCellValidating(e);

            int value;
            // Skipped once an earlier check cancelled, so its message stays; only cells in edit
            // mode are checked, not values set by code.
            if (!e.Cancel && row.Cells[e.ColumnIndex].IsInEditMode && IsIntegerTextColumn(e.ColumnIndex)
                && !Int32.TryParse(Convert.ToString(e.FormattedValue), out value))
            {
                e.Cancel = true;
                row.ErrorText = GetNotAnIntegerErrorText(e.ColumnIndex);
            }
        }

        // Mono parses an edited value before CellValidating and reports a non-number as a data error: give the validation's message
        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            // Only commit errors get a message: the id column gets the id message, other integer
            // text columns the column's message; the base still runs its own handling.
            if (e.ColumnIndex == 1 && e.RowIndex >= 0 && (e.Context & DataGridViewDataErrorContexts.Commit) != 0)
            {
                Rows[e.RowIndex].ErrorText = Translator.Translate("The id should be a number.");
            }
            else if (e.RowIndex >= 0 && (e.Context & DataGridViewDataErrorContexts.Commit) != 0 && IsIntegerTextColumn(e.ColumnIndex))
            {
                Rows[e.RowIndex].ErrorText = GetNotAnIntegerErrorText(e.ColumnIndex);
            }
            base.OnDataError(displayErrorDialogIfNoHandler, e);
        }

        protected override void OnCellValidated(DataGridViewCellEventArgs e)
        {
            // Works after the base; the update flag is held while the row is compared with its
            // object.
            base.OnCellValidated(e);

            BeginUpdate();
            var row = Rows[e.RowIndex];
            var column = Columns[e.ColumnIndex];
            // Early return still ends the update so the flag is not left set.
            if (row.Cells[1].Value == null || row.Cells[1].Value is DBNull)
            {
                // OnCellValidated is also triggered when new row is created but not yet filled
                EndUpdate();
                return;
            }
            var obj = row.Cells[0].Value as T;
            // The id cell holds an int here because validation refused anything else.
            var id = (int) row.Cells[1].Value;
            var name = row.Cells[2].Value.ToString();
            // trigger event if any cell has changed: id, name, or other editable columns
            if (id != obj.Id || name != obj.Name || column.Index > 2 && !column.ReadOnly)
            {
                OnObjectHasChanged(new ObjectRowEventArgs<T>(obj, e.RowIndex));
            }
            if (id != obj.Id)
            {
                row.Selected = true;
            }

            EndUpdate();
        }

        protected override void OnDefaultValuesNeeded(DataGridViewRowEventArgs e)
        {
            foreach (DataGridViewCell cell in e.Row.Cells)
            {
                // Every cell starts as DBNull so OnCellValidated returns early for the unfilled
                // row.
                cell.Value = DBNull.Value;
            }
            base.OnDefaultValuesNeeded(e);
        }

        /// <summary>
        /// While an update runs, keys are not handled here at all.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (isInitializing_)
            {
                return;
            }
            // Removes each distinct row of the selected cells, raising ObjectRemoved per row with
            // index -1, and marks the key handled.
            if (e.KeyCode == Keys.Delete && allowRemovingObjects_)
            {
                isInitializing_ = true;

                var rows = new List<DataGridViewRow>();
                foreach (DataGridViewCell cell in SelectedCells)
                {
                    DataGridViewRow row = cell.OwningRow;
                    // The list stops a row from being removed twice when several of its cells are
                    // selected.
                    if (!rows.Contains(row))
                    {
                        var obj = (row.Cells[0].Value as T);
                        RemoveRow(row);
                        rows.Add(row);
                        OnObjectRemoved(new ObjectRowEventArgs<T>(obj, -1));
                    }
                }

                isInitializing_ = false;
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnUserDeletingRow(DataGridViewRowCancelEventArgs e)
        {
            base.OnUserDeletingRow(e);

            // Skipped under the update flag, which the Delete key and delete menu paths set, so no
            // second ObjectRemoved is raised.
            if (isInitializing_)
            {
                return;
            }
            var obj = (e.Row.Cells[0].Value as T);
            OnObjectRemoved(new ObjectRowEventArgs<T>(obj, -1));
        }

        protected override void OnRowHeaderMouseDoubleClick(DataGridViewCellMouseEventArgs e)
        {
            // The header row (index -1) is ignored.
            if (e.RowIndex >= 0)
            {
                var row = Rows[e.RowIndex];
                GotoObjectFromRow(row);
            }

            base.OnRowHeaderMouseDoubleClick(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            var cell = GetCellAtPosition(PointToClient(MousePosition));
            bool cellExists;
            // This subclass navigates only from column 3; others from any added column beyond the
            // name.
            if (this is SignalGroupsDataGridView)
            {
                cellExists = cell != null && (cell.ColumnIndex > 2) && (cell.ColumnIndex < 4);
            }
            else
            {
                cellExists = cell != null && (cell.ColumnIndex > 2);
            }
            if (cellExists)
            {
                var row = cell.OwningRow;
                GotoObjectFromRow(row);
            }

            base.OnDoubleClick(e);
        }

        private void GotoObjectFromRow(DataGridViewRow row)
        {
            // Rows without an object do not navigate.
            var obj = row.Cells[0].Value as T;
            if (obj != null)
            {
                OnGotoObject(new ObjectRowEventArgs<T>(obj, row.Index));
            }
        }

        protected virtual void OnObjectCreated(ObjectRowEventArgs<T> args)
        {
            if (ObjectCreated != null)
            {
                ObjectCreated(this, args);
            }
        }

        protected virtual void OnCreatingObject(CreateObjectEventArgs<T> args, int newId)
        {
            if (CreatingObject != null)
            {
                CreatingObject(this, args, newId);
            }
        }

        protected virtual void OnObjectHasChanged(ObjectRowEventArgs<T> args)
        {
            if (ObjectHasChanged != null)
            {
                ObjectHasChanged(this, args);
            }
        }

        protected virtual void OnObjectRemoved(ObjectRowEventArgs<T> args)
        {
            if (ObjectRemoved != null)
            {
                ObjectRemoved(this, args);
            }
        }

        protected virtual void OnValidatingObjectId(ObjectIdValidatingEventArgs<T> args)
        {
            if (ValidatingObjectId != null)
            {
                ValidatingObjectId(this, args);
            }
        }

        protected virtual void OnCreatingOrCopyingObject(GetIdEventArgs args)
        {
            if (CreatingOrCopyingObject != null)
            {
                CreatingOrCopyingObject(this, args);
            }
            else
            {
                // Without a subscriber every new or copied object gets id 1.
                args.Id = 1;
            }
        }

        protected virtual void OnObjectCopied(CopyObjectRowEventArgs<T> args)
        {
            if (ObjectCopied != null)
            {
                ObjectCopied(this, args);
            }
        }

        protected virtual void OnGotoObject(ObjectRowEventArgs<T> args)
        {
            if (GotoObject != null)
            {
                GotoObject(this, args);
            }
        }

        /// <summary>
        /// Public delegate fields, not events: assigning one replaces all earlier subscribers, and
        /// any holder can invoke it.
        /// </summary>
        public CreateObjectEventHandler<T> CreatingObject;
        public ObjectEventHandler<T> ObjectCreated;
        public CopyObjectEventHandler<T> ObjectCopied;
        public ObjectEventHandler<T> ObjectHasChanged;
        public ObjectEventHandler<T> ObjectRemoved;
        public ObjectIdValidatingEventHandler<T> ValidatingObjectId;
        public CreatingOrCopyingObjectEventHandler CreatingOrCopyingObject;
        public CreateObjectEventHandler<T> CopyObject;
        public ObjectEventHandler<T> GotoObject;
        public ObjectColEventHandler<T> BoolValueHasChanged;

        /// <summary>
        /// The context menu of the grid has been opened (sender: the <see cref="ContextMenuStrip"/>).
        /// </summary>
        public event EventHandler ContextMenuOpened;

        #endregion
    }

    /// <summary>
    /// RowIndex is -1 when the object's row has been removed.
    /// </summary>
    public class ObjectRowEventArgs<T> : EventArgs
    {
        public ObjectRowEventArgs(T objectValue, int rowIndex)
        {
            object_ = objectValue;
            rowIndex_ = rowIndex;
        }

        public T Object
        {
            get { return object_; }
        }

        public int RowIndex
        {
            get { return rowIndex_; }
        }

        private T object_;
        private int rowIndex_;
    }

    /// <summary>
    /// Not an EventArgs; Object stays null unless a handler sets it, and null means nothing is
    /// created.
    /// </summary>
    public class CreateObjectEventArgs<T>
    {
        public CreateObjectEventArgs()
        {
        }

        /// <summary>
        /// The created object. Value has to be set by event handler.
        /// </summary>
        public T Object
        {
            get { return object_; }
            set { object_ = value; }
        }

        private T object_;
    }

    /// <summary>
    /// The event arguments used for copying an existing entry of the gridview.
    /// </summary>
    public class CopyObjectRowEventArgs<T> : ObjectIndexEventArgs
    {
        /// <summary>
        /// The base keeps the new id as Id; RowIndex is where the copied row sat when the event was
        /// raised, or 0 if it was not found.
        /// </summary>
        public CopyObjectRowEventArgs(T origObject, int newId, int rowIndex) : base(newId)
        {
            origObject_ = origObject;
            rowIndex_ = rowIndex;
        }

        public T OriginalObject
        {
            get { return origObject_; }
            set { origObject_ = value; }
        }

        public T CopiedObject
        {
            get { return copiedObject_; }
            set { copiedObject_ = value; }
        }

        public int RowIndex
        {
            get { return rowIndex_; }
        }

        private T origObject_;
        private T copiedObject_;
        private int rowIndex_;
    }

    /// <summary>
    /// Args used for validating the id of an object. Is set to "canceled" when id is already in use.
    /// </summary>
    public class ObjectIdValidatingEventArgs<T> : ObjectIndexEventArgs
    {
        /// <summary>
        /// The base keeps the candidate id that the handler checks.
        /// </summary>
        public ObjectIdValidatingEventArgs(T objectValue, int id) : base(id)
        {
            object_ = objectValue;
        }

        public bool Cancel
        {
            get { return cancel_; }
            set { cancel_ = value; }
        }

        public T Object
        {
            get { return object_; }
        }

        private T object_;
        private bool cancel_;
    }
}
