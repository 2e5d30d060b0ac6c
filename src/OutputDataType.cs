namespace ExcelCommunicator
{
    /// <summary>
    /// The format in which the output will be received
    /// </summary>
    public enum OutputDataType
    {
        /// <summary>
        /// Values reads a cell range into an array; Chart exports a chart as GIF bytes.
        /// </summary>
        Values,
        Chart
    }
}
