/*
 * Event data pairing an exception with a settable cancel flag.
 */
using System;
using System.ComponentModel;

namespace GarvaTo.ClassLibrary.Runtime
{
	public class LogHelperEventArgs : CancelEventArgs
	{
		public Exception Exception { get; set; }
	}
}
