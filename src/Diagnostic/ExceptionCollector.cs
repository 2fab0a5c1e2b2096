using System;
using System.Diagnostics;

namespace Belnevo.Diagnostic
{
	/// <summary> Records unhandled exceptions, with their stack traces, through Trace. </summary>
	public class ExceptionCollector : IDisposable
	{
		public static readonly ExceptionCollector Instance = new ExceptionCollector();

		public void UnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs e)
		{
			// Exception.ToString holds the type, the message and the stack trace.
			Trace.WriteLine("ERROR: Unhandled exception: " + e.ExceptionObject);
		}

		public void Dispose()
		{
			Trace.Flush();
		}
	}
}
