/*
 * Describes one result to fetch from a workbook: DataType chooses between the cell range Start to
 * End and the chart at ChartIndex, both on the sheet at SheetIndex.
 */
using System;

namespace ExcelCommunicator
{
    [Serializable()]
    public class Output
    {
        private string _start;

        public string Start
        {
            get { return _start; }
            set { _start = value; }
        }

        private string _end;

        public string End
        {
            get { return _end; }
            set { _end = value; }
        }

        private int _sheetIndex;

        public int SheetIndex
        {
            get { return _sheetIndex; }
            set { _sheetIndex = value; }
        }

        private OutputDataType _dataType;

        public OutputDataType DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        private int _chartIndex;

        public int ChartIndex
        {
            get { return _chartIndex; }
            set { _chartIndex = value; }
        }

        private string _fullName;

        /// <summary>
        /// Results are stored under this key with Hashtable.Add, so a duplicate or null name
        /// throws.
        /// </summary>
        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }
    }
}
