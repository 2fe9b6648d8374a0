/*
 * Shows a signal program in a grid whose signal state columns are built by AddSignalStateColumn.
 * The headers of these columns are painted by a SignalStateCellRenderer using the assigned style
 * instead of default header text. Clicking such a header sorts by that column, alternating between
 * ascending and descending. The sort arrow is drawn by hand because the custom header painting
 * covers the default glyph. Data errors raised when focus leaves the grid are swallowed, and the
 * base error handling is never asked for its default dialog.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Signal program style data grid view.
    /// </summary>
    public class SignalProgramStyleDataGridView : ContextMenuDataGridView
    {
        #region private variables
        /// <summary>
        /// Style used to paint state headers; while it is null, state headers get only their
        /// background and the sort arrow.
        /// </summary>
        private SignalProgramStyle style_;
        #endregion

        #region construction / destruction

        /// <summary>
        /// Constructor of signal program style data grid view.
        /// </summary>
        public SignalProgramStyleDataGridView()
            : base()
        {
            // Double buffering limits flicker from the custom header painting; rows alternate
            // between white and WhiteSmoke.
            DoubleBuffered = true;
            BackgroundColor = SystemColors.Control;
            BorderStyle = BorderStyle.None;

            RowsDefaultCellStyle.BackColor = Color.White;
            AlternatingRowsDefaultCellStyle.BackColor = Color.WhiteSmoke;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets and sets the signal program style.
        /// </summary>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SignalProgramStyle Style
        {
            get { return style_; }
            set { style_ = value; }
        }
        #endregion

        #region overrides

        /// <summary>
        /// On cell painting.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            // Only header cells are handled: row index -1 is the header row, and requiring a
            // column index of 0 or more excludes the top-left corner cell.
            if ((e.ColumnIndex >= 0) && (e.RowIndex < 0))
            {
                SignalStateColumn stateColumn = Columns[e.ColumnIndex] as SignalStateColumn;
                if (stateColumn != null)
                {
                    if ((e.PaintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
                    {
                        // The background is painted first, reflecting the selected state, so the
                        // renderer draws over it.
                        e.PaintBackground(e.ClipBounds, ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected));
                    }
                    // Antialiasing is turned on for the renderer and the arrow, and switched back
                    // to None once this cell is done.
                    e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

                    SignalStateCellRenderer renderer = new SignalStateCellRenderer();
                    if (style_ != null)
                    {
                        // Header content is drawn only when both a style and a header value exist.
                        if (stateColumn.HeaderValue != null)
                        {
                            ContentAlignment alignment;
                            // Maps the cell style alignment to the matching ContentAlignment;
                            // MiddleCenter and any unlisted value, such as NotSet, become
                            // MiddleCenter.
                            switch(e.CellStyle.Alignment)
                            {
                                case DataGridViewContentAlignment.TopLeft:
                                    alignment = ContentAlignment.TopLeft;
                                    break;
                                case DataGridViewContentAlignment.TopCenter:
                                    alignment = ContentAlignment.TopCenter;
                                    break;
                                case DataGridViewContentAlignment.TopRight:
                                    alignment = ContentAlignment.TopRight;
                                    break;
                                case DataGridViewContentAlignment.MiddleLeft:
                                    alignment = ContentAlignment.MiddleLeft;
                                    break;
                                case DataGridViewContentAlignment.MiddleRight:
                                    alignment = ContentAlignment.MiddleRight;
                                    break;
                                case DataGridViewContentAlignment.BottomLeft:
                                    alignment = ContentAlignment.BottomLeft;
                                    break;
                                case DataGridViewContentAlignment.BottomCenter:
                                    alignment = ContentAlignment.BottomCenter;
                                    break;
                                case DataGridViewContentAlignment.BottomRight:
                                    alignment = ContentAlignment.BottomRight;
                                    break;
                                default:
                                    alignment = ContentAlignment.MiddleCenter;
                                    break;
                            }
                            // The renderer receives the clip and cell bounds, the column's state
                            // definition held in HeaderValue, and the column's display type.
                            renderer.Paint(e.Graphics, e.ClipBounds, e.CellBounds, alignment, stateColumn.HeaderValue, stateColumn.SignalStateDisplayType, style_);
                        }
                    }

                    // Draw sort gylph manually to not get squashed by our own renderer
                    if (stateColumn == SortedColumn)
                    {
                        // The arrow needs more than 10 pixels of width; narrower cells, such as a
                        // column that is being hidden, get no arrow.
                        if (e.CellBounds.Left < e.CellBounds.Right - 10) // esp. to avoid error in case of hiding is on the way
                        {
                            // The triangle is 9 pixels wide and 4 high, sits in the rightmost 10
                            // pixels and is centred vertically; e.g. a cell with right 100, top 0
                            // and height 20 gives cy 10 and ascending points (90,8), (99,8),
                            // (95,12), flipped vertically for descending.
                            int cy = e.CellBounds.Top + e.CellBounds.Height / 2;
                            Point[] arrow;
                            if (stateColumn.HeaderCell.SortGlyphDirection == SortOrder.Ascending)
                            {
                                arrow = new Point[] { new Point(e.CellBounds.Right - 10, cy - 2), new Point(e.CellBounds.Right - 1, cy - 2), new Point(e.CellBounds.Right - 5, cy + 2) };
                            }
                            else
                            {
                                arrow = new Point[] { new Point(e.CellBounds.Right - 10, cy + 2), new Point(e.CellBounds.Right - 1, cy + 2), new Point(e.CellBounds.Right - 5, cy - 2) };
                            }          

                            // The arrow colour is the cell background darkened by 100, with alpha
                            // 180.
                            Color trans = Color.FromArgb(180, ColorUtils.Darker(e.CellStyle.BackColor, 100));
                            e.Graphics.FillPolygon(new SolidBrush(trans), arrow);
                        }
                    }

                    e.Graphics.SmoothingMode = SmoothingMode.None;
                    // Handled stops the default header painting; the base call that follows still
                    // raises the CellPainting event.
                    e.Handled = true;
                }
            }
            base.OnCellPainting(e);
        }

        /// <summary>
        /// On cell click. Engine to trigger dynamic sorting of now state fields.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            if ((e.ColumnIndex >= 0) && (e.RowIndex < 0))
            {
                SignalStateColumn column = Columns[e.ColumnIndex] as SignalStateColumn;
                if (column != null)
                {
                    // Ascending unless this column is already sorted ascending: the first click
                    // sorts ascending, the second descending, the third ascending again.
                    ListSortDirection direction = (column != SortedColumn || SortOrder != SortOrder.Ascending) ? ListSortDirection.Ascending : ListSortDirection.Descending;                    
                    // The glyph direction is set before sorting so that the hand-drawn arrow
                    // matches the new order.
                    column.HeaderCell.SortGlyphDirection = (direction == ListSortDirection.Ascending) ? SortOrder.Ascending : SortOrder.Descending;
                    Sort(column, direction);
                }
            }
            
            base.OnCellMouseClick(e);
        }

        /// <summary>
        /// Data error caused by user entering something, which doesn't fit. Hide any exceptions rising.
        /// </summary>
        /// <param name="displayErrorDialogIfNoHandler"></param>
        /// <param name="e"></param>
        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            // Only errors raised while leaving the control are cancelled without throwing. The
            // base is always called with displayErrorDialogIfNoHandler false, so it is not asked
            // to show its default dialog.
            if (e.Context == DataGridViewDataErrorContexts.LeaveControl)
            {
                // problems occurred using our style grids
                e.ThrowException = false;
                e.Cancel = true;
            }

            base.OnDataError (false, e);
        }
        #endregion

        #region methods

        /// <summary>
        /// Method to add new column with all necessary display parameters.
        /// </summary>
        /// <param name="state">Signal state.</param>
        /// <param name="number">Column number.</param>
        /// <param name="signalStateDisplayType">Column state display type.</param>
        /// <param name="style">Current style.</param>
        /// <returns>New signal state column.</returns>
        public SignalStateColumn AddSignalStateColumn(
            SignalState state, 
            int run,
            int number, 
            SignalStateDisplayTypeFlags signalStateDisplayType,
            SignalProgramStyle style,
            UserConfiguration userConfiguration)
        {
            // Columns are appended, so the order of calls gives the display order.
            SignalStateColumn column = new SignalStateColumn();
            
            column.Name = "colSignalState" + number.ToString() + "_";
            column.HeaderText = "";
            column.HeaderValue = style.Configuration.GetSignalStateDefinition(state.Display);
            column.SignalStateDisplayType = signalStateDisplayType;
            // Binds to the data column named state followed by the number, the form
            // SignalProgramDataTable.CreateColumns uses for non-verbose names, so number must
            // equal that column's index there.
            column.DataPropertyName = "state" + number.ToString();
            // Fixed-duration columns become read-only only when the user configuration asks for
            // it.
            column.ReadOnly = userConfiguration.SignalProgramViewFixedTimeReadOnly && state.IsFixedDuration;
            // Starts at a width of 50 with a minimum of 15; FillWeight 5 only matters when the
            // grid uses fill sizing.
            column.FillWeight = 5;
            column.MinimumWidth = 15;
            column.Width = 50;
            column.Run = run;
            // Cells are formatted with the configuration's time format.
            column.DefaultCellStyle.Format = style.Configuration.GetTimeFormat();

            string tooltip = Translator.Translate(style.Configuration.GetSignalStateDefinition(state.Display).Name);

            // Variable states with a run of 0 or more get a one-based run suffix, so run 0 shows 1
            // and run 1 shows 2; fixed states and negative runs get none. A resulting tooltip
            // reads like the state name, 2, then begin in parentheses.
            if ((0 <= run) && (!state.IsFixedDuration))
            {
                tooltip = tooltip + " " + (run + 1).ToString();
            }
            tooltip = tooltip + " (";
            switch(signalStateDisplayType)
            {
                case SignalStateDisplayTypeFlags.Begin:
				    tooltip = tooltip + Translator.Translate("begin");
                    break;
                case SignalStateDisplayTypeFlags.End:
				    tooltip = tooltip + Translator.Translate("end");
                    break;
                // Any other display type, such as length or fixed, reads duration, or minimum
                // duration for a variable state when the style has no signal program.
                default:
                    if (style.SignalProgram == null && !state.IsFixedDuration)
                    {
				        tooltip = tooltip + Translator.Translate("minimum duration");
                    }
                    else
                    {
				        tooltip = tooltip + Translator.Translate("duration");
                    }
                    break;
            }
            tooltip = tooltip + ")";

            column.ToolTipText = tooltip;
			
            Columns.Add(column);

            return column;
        }
        #endregion
    }
}
