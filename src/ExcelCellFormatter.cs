using System;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Formats the cells of an <see cref="ExcelWorksheet"/>: decides the cell format (the index of a
    /// format added with <see cref="ExcelWorkbook.AddCellFormat"/>, 0 for the workbook's default format)
    /// and the text written for a value. Derive from it and override <see cref="FormatCell"/> to change
    /// how the cells of a worksheet are exported.
    /// </summary>
    public class ExcelCellFormatter
    {
        /// <summary>
        /// Formats a cell. Numbers are written as numeric cell values (invariant notation),
        /// any other value as its text, which the worksheet puts into the shared string table.
        /// </summary>
        /// <param name="workbook">The workbook the cell belongs to.</param>
        /// <param name="row">The row of the cell (1-based).</param>
        /// <param name="column">The column of the cell (1-based).</param>
        /// <param name="unformattedValue">The value of the cell, can be <c>null</c>.</param>
        /// <param name="cellFormat">Receives the index of the cell format (0: default format).</param>
        /// <param name="formattedValue">Receives the text of the cell value.</param>
        /// <returns><c>true</c> if <paramref name="formattedValue"/> is a numeric cell value to be written
        /// as is, <c>false</c> if it is a text for the shared string table.</returns>
        public virtual bool FormatCell(ExcelWorkbook workbook, int row, int column, object unformattedValue, out int cellFormat, out string formattedValue)
        {
            cellFormat = 0;
            if (unformattedValue == null)
            {
                formattedValue = null;
                return false;
            }
            if (IsNumericType(unformattedValue))
            {
                formattedValue = Convert.ToString(unformattedValue, workbook.NumberFormat);
                return true;
            }
            formattedValue = unformattedValue.ToString();
            return false;
        }

        /// <summary>
        /// Determines whether the value is of a numeric type (integer, floating point or decimal).
        /// </summary>
        /// <param name="value">The value to test, can be <c>null</c>.</param>
        /// <returns><c>true</c> if the value is a number, otherwise <c>false</c>.</returns>
        protected static bool IsNumericType(object value)
        {
            if (value == null || value is Enum)
            {
                return false;
            }
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
