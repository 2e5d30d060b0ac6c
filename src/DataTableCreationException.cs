using System;

namespace ExcelCommunicator
{
	/// <summary>
	/// An exception thrown when the table of an output range could not be created
	/// </summary>
	public class DataTableCreationException : System.Exception
	{
		/// <summary>
		/// Thrown by GetTable when the range gave no columns.
		/// </summary>
		public DataTableCreationException(string message) : base(message)
		{
		}
	}
}
