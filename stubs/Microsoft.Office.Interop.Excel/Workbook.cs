// A stand-in for Excel's automation interface (Microsoft.Office.Interop.Excel), backed by NPOI.
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// An open workbook.
    /// </summary>
    public class Workbook
    {
        private IWorkbook _xlWorkbook;

        internal Workbook(IWorkbook xlWorkbook)
        {
            _xlWorkbook = xlWorkbook;
        }

        /// <summary>
        /// The workbook's sheets, one-based.
        /// </summary>
        public Sheets Worksheets
        {
            get { return new Sheets(_xlWorkbook); }
        }

        /// <summary>
        /// Drops the workbook; the file on disk is never written, whatever saveChanges says.
        /// </summary>
        public void Close(object saveChanges, object filename, object routeWorkbook)
        {
            _xlWorkbook = null;
        }
    }

    /// <summary>
    /// The sheets of a workbook.
    /// </summary>
    public class Sheets
    {
        private IWorkbook _xlWorkbook;

        internal Sheets(IWorkbook xlWorkbook)
        {
            _xlWorkbook = xlWorkbook;
        }

        /// <summary>
        /// The sheet at a one-based index, as an object to cast to Worksheet.
        /// </summary>
        public object this[int index]
        {
            get { return new Worksheet(_xlWorkbook.GetSheetAt(index - 1)); }
        }
    }

    /// <summary>
    /// One sheet of a workbook.
    /// </summary>
    public class Worksheet
    {
        private ISheet _xlSheet;

        internal Worksheet(ISheet xlSheet)
        {
            _xlSheet = xlSheet;
        }

        /// <summary>
        /// The rectangle between two A1 addresses.
        /// </summary>
        public Range get_Range(object cell1, object cell2)
        {
            return new Range(_xlSheet, (string)cell1, (string)cell2);
        }

        /// <summary>
        /// The sheet's charts: those of its drawing in an .xlsx file, those NPOI finds in an .xls file.
        /// </summary>
        public object ChartObjects(object index)
        {
            int count;
            if (_xlSheet is HSSFSheet)
            {
                count = HSSFChart.GetSheetCharts((HSSFSheet)_xlSheet).Length;
            }
            else
            {
                XSSFDrawing xlDrawing = ((XSSFSheet)_xlSheet).GetDrawingPatriarch();
                count = xlDrawing == null ? 0 : xlDrawing.GetCharts().Count;
            }
            return new ChartObjects(count);
        }
    }
}
