namespace ExcelCommunicator
{
    /// <summary>
    /// An input cell for excel model.
    /// </summary>
    public class Input
    {
        private string _cell;

        /// <summary>
        /// The cell where the input will be placed
        /// </summary>
        public string Cell
        {
            get { return _cell; }
            set { _cell = value; }
        }

        private int _sheetIndex;
        /// <summary>
        /// The index of the worksheet where the cell is going to be put
        /// </summary>
        public int SheetIndex
        {
            get { return _sheetIndex; }
            set { _sheetIndex = value; }
        }
    }
}
