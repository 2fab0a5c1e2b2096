/*
 * Writes trace output to an append-only log file through one shared listener. WriteLine prefixes
 * each line with a millisecond timestamp, and Write passes text through unchanged; both lock the
 * writer so that concurrent calls don't interleave.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Belnevo.Diagnostic
{
	/// <summary> Trace and Debug lines, each with its time, to a log file in the user's local application data. </summary>
	public class TraceLogger : TraceListener
	{
		public static readonly TraceLogger Instance = new TraceLogger();

		private readonly StreamWriter writer;

		private TraceLogger()
		{
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UsbTranslator");
			Directory.CreateDirectory(folder);
			// Append mode keeps lines from earlier runs, and ReadWrite sharing lets the log be
			// read while it is open.
			writer = new StreamWriter(new FileStream(Path.Combine(folder, "UsbTranslator.log"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
			writer.AutoFlush = true;
		}

		public override void Write(string message)
		{
			lock (writer) writer.Write(message);
		}

		public override void WriteLine(string message)
		{
			lock (writer) writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) lock (writer) writer.Dispose();
			base.Dispose(disposing);
		}
	}
}
