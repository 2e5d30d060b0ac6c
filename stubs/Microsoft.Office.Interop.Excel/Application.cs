// A stand-in for Excel's automation interface (Microsoft.Office.Interop.Excel): no Excel process
// is started; NPOI reads the workbook file and recalculates its formulas.
using System.IO;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// The Excel application that opens workbooks.
    /// </summary>
    public class Application
    {
        private Workbooks _workbooks = new Workbooks();

        /// <summary>
        /// The workbooks this application opens.
        /// </summary>
        public Workbooks Workbooks
        {
            get { return _workbooks; }
        }

        /// <summary>
        /// Ends the application; there is no process to end.
        /// </summary>
        public void Quit()
        {
        }
    }

    /// <summary>
    /// The class that creates the application.
    /// </summary>
    public class ApplicationClass : Application
    {
    }

    /// <summary>
    /// Opens workbook files.
    /// </summary>
    public class Workbooks
    {
        /// <summary>
        /// Opens an .xls or .xlsx file. The file is read into memory, so nothing done to the
        /// workbook is ever written back to it; the other arguments are Excel's options, unused.
        /// </summary>
        public Workbook Open(string filename, object updateLinks, object readOnly, object format, object password,
            object writeResPassword, object ignoreReadOnlyRecommended, object origin, object delimiter, object editable,
            object notify, object converter, object addToMru, object local, object corruptLoad)
        {
            using (MemoryStream xlStream = new MemoryStream(File.ReadAllBytes(filename)))
            {
                return new Workbook(WorkbookFactory.Create(xlStream));
            }
        }
    }
}
