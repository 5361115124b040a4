// A replacement for the maker's class library, which is not to be had here: only the members that the clock calls.
using GarvaTo.ClassLibrary.IO;
using System;
using System.IO;

namespace GarvaTo.ClassLibrary.Runtime
{
	/// <summary>Writes the program's errors to its log file.</summary>
	public class LogHelper
	{
		public static LogHelper Current { get; } = new LogHelper();

		/// <summary>The log file, in the user's application data folder (company and product).</summary>
		public string LogFile { get; set; } = Path.Combine(AssemblyInfo.DataFolder(Environment.SpecialFolder.ApplicationData), "Log.txt");

		/// <summary>Raised before an exception is written; a handler that sets Cancel keeps it out of the log.</summary>
		public event EventHandler<LogHelperEventArgs> WritingException;

		/// <summary>Appends the time, subject, body and the exception with its stack to the log file.</summary>
		public void WriteException(Exception ex, string subject, string body)
		{
			var e = new LogHelperEventArgs { Exception = ex };
			WritingException?.Invoke(this, e);
			if (e.Cancel) return;
			Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
			File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + subject + " " + body + Environment.NewLine + ex + Environment.NewLine);
		}
	}
}
