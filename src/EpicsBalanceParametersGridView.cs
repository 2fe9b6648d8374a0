using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Base of the grids of the EPICS and BALANCE parameters of a stage program: an objects grid whose
    /// entries the user may reset to their default values.
    /// </summary>
    public class EpicsBalanceParametersGridView<T> : ObjectsDataGridView<T>
        where T : BaseObject
    {
        /// <summary>
        /// The user asks to reset the entries of one column (its index) or all entries (a negative index)
        /// to their default values.
        /// </summary>
        public event ResetTableEventHandler ResetTable;

        /// <summary>
        /// Raises <see cref="ResetTable"/>.
        /// </summary>
        /// <param name="columnIndex">The index of the column to reset; negative for all entries.</param>
        protected virtual void OnResetTable(int columnIndex)
        {
            if (ResetTable != null)
            {
                ResetTable(this, EventArgs.Empty, columnIndex);
            }
        }
    }
}
