using System;

namespace ExcelCommunicator
{
	/// <summary>
	/// An exception thrown when the configuration file is runned with an excel model that doesn't have outputs
	/// </summary>
	public class ConfigurationOutputException : Exception
	{
		/// <summary>
		/// Thrown by Parser before Excel is started when Outputs is empty.
		/// </summary>
		public ConfigurationOutputException(string message) : base(message)
		{
		}
	}
}
