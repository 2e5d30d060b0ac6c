// A stand-in for Excel's automation interface (Microsoft.Office.Interop.Excel), backed by NPOI.
using System;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// A rectangle of cells on one sheet.
    /// </summary>
    public class Range
    {
        /// <summary>
        /// Excel gives an error value as this number plus NPOI's error code, so #N/A is -2146826246.
        /// </summary>
        private const int ErrorBase = -2146826288;

        private ISheet _xlSheet;
        private int _firstRow, _lastRow, _firstColumn, _lastColumn;

        internal Range(ISheet xlSheet, string cell1, string cell2)
        {
            CellReference first = new CellReference(cell1);
            CellReference last = new CellReference(cell2);
            _xlSheet = xlSheet;
            _firstRow = Math.Min(first.Row, last.Row);
            _lastRow = Math.Max(first.Row, last.Row);
            _firstColumn = Math.Min(first.Col, last.Col);
            _lastColumn = Math.Max(first.Col, last.Col);
        }

        /// <summary>
        /// Writes the value into every cell of the range as Excel takes a typed entry: numbers and
        /// text that reads as a number as numbers, booleans as booleans, other text as text.
        /// </summary>
        public void set_Value(object rangeValueDataType, object value)
        {
            for (int i = _firstRow; i <= _lastRow; i++)
            {
                IRow xlRow = _xlSheet.GetRow(i) ?? _xlSheet.CreateRow(i);
                for (int j = _firstColumn; j <= _lastColumn; j++)
                {
                    ICell xlCell = xlRow.GetCell(j, MissingCellPolicy.CREATE_NULL_AS_BLANK);
                    double number;
                    if (value == null)
                    {
                        xlCell.SetBlank();
                    }
                    else if (value is bool)
                    {
                        xlCell.SetCellValue((bool)value);
                    }
                    else if (value is string && !double.TryParse((string)value, out number))
                    {
                        xlCell.SetCellValue((string)value);
                    }
                    else
                    {
                        xlCell.SetCellValue(Convert.ToDouble(value));
                    }
                }
            }
        }

        /// <summary>
        /// The values after the formulas are recalculated: one cell gives its value, a larger range
        /// an object[,] with lower bounds 1.
        /// </summary>
        public object Value2
        {
            get
            {
                // A new evaluator keeps no results from before the last inputs were written.
                IFormulaEvaluator xlEvaluator = _xlSheet.Workbook.GetCreationHelper().CreateFormulaEvaluator();
                if (_firstRow == _lastRow && _firstColumn == _lastColumn)
                {
                    return Read(xlEvaluator, _firstRow, _firstColumn);
                }
                object[,] values = (object[,])Array.CreateInstance(typeof(object),
                    new int[] { _lastRow - _firstRow + 1, _lastColumn - _firstColumn + 1 }, new int[] { 1, 1 });
                for (int i = _firstRow; i <= _lastRow; i++)
                {
                    for (int j = _firstColumn; j <= _lastColumn; j++)
                    {
                        values[i - _firstRow + 1, j - _firstColumn + 1] = Read(xlEvaluator, i, j);
                    }
                }
                return values;
            }
        }

        /// <summary>
        /// A cell's value: double, string, bool, an Int32 error code, or null for a blank cell.
        /// </summary>
        private object Read(IFormulaEvaluator xlEvaluator, int row, int column)
        {
            IRow xlRow = _xlSheet.GetRow(row);
            ICell xlCell = xlRow == null ? null : xlRow.GetCell(column);
            CellValue value = xlCell == null ? null : xlEvaluator.Evaluate(xlCell);
            if (value == null)
            {
                return null;
            }
            switch (value.CellType)
            {
                case CellType.Numeric:
                    return value.NumberValue;
                case CellType.String:
                    return value.StringValue;
                case CellType.Boolean:
                    return value.BooleanValue;
                case CellType.Error:
                    return ErrorBase + value.ErrorValue;
                default:
                    return null;
            }
        }
    }
}
