/*
 * Checks two start-up paths. The first is TraceLogger and ExceptionCollector writing into the log
 * file under the local application data folder. The second is a TrayApplication started minimized
 * on its own STA thread, which shows its main window on a left click of the tray icon or on a
 * registered window message. The tray test reaches private fields and the NotifyIcon's protected
 * click method by reflection, and calls into the copy's thread through Invoke.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Belnevo.Diagnostic;
using Xunit;

namespace UsbTranslator.Tests
{
    public class StartUpTests
    {
        public StartUpTests()
        {
            TestEnvironment.Init();
        }

        /// <summary>
        /// RegisterWindowMessage returns the same number to every caller passing the same string,
        /// and that number is handed to the tray copy so both sides use one message.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern uint RegisterWindowMessage(string lpString);
        /// <summary>
        /// For a window owned by another thread, SendNotifyMessage returns without waiting for the
        /// message to be handled, which is why the test then polls for its effect.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool SendNotifyMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        /// <summary>
        /// FileShare.ReadWrite lets this open succeed while another handle is still writing to the
        /// log.
        /// </summary>
        private static string Log()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UsbTranslator", "UsbTranslator.log");
            using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) return reader.ReadToEnd();
        }

        [Fact]
        public void TraceLinesAndUnhandledExceptionsReachTheLog()
        {
            // A fresh GUID makes the line unique, so a match cannot come from an earlier run's
            // log.
            string line = "INFO: " + Guid.NewGuid();
            // Removed after use so the logger does not stay in the process-wide Trace.Listeners
            // collection for later tests.
            Trace.Listeners.Add(TraceLogger.Instance);
            Trace.WriteLine(line);
            Exception exception;
            // Thrown and caught so the exception carries a stack trace naming this method, which
            // the last assert looks for.
            try { throw new InvalidOperationException("unhandled " + line); }
            catch (Exception e) { exception = e; }
            // The handler is called directly, because a truly unhandled exception would end the
            // test process; false says the runtime is not terminating.
            ExceptionCollector.Instance.UnhandledExceptionEventHandler(this, new UnhandledExceptionEventArgs(exception, false));
            Trace.Listeners.Remove(TraceLogger.Instance);

            Assert.Contains(line, Log());
            Assert.Contains("ERROR: Unhandled exception: System.InvalidOperationException: unhandled " + line, Log());
            Assert.Contains("at UsbTranslator.Tests.StartUpTests.TraceLinesAndUnhandledExceptionsReachTheLog", Log());
        }

        [Fact]
        public void TheRegisteredMessageAndALeftClickOnTheTrayIconShowTheWindowOfAMinimizedCopy()
        {
            uint message = RegisterWindowMessage("{E0EBC91B-2663-42E6-960A-D0A6F1AEFCF6}");
            TrayApplication tray = null;
            bool running = false;
            // The copy's message loop goes on for the rest of the run, as its window takes part in it.
            Thread thread = new Thread(() =>
            {
                // The minimized argument starts the copy with its main window hidden, as the
                // assert below checks.
                tray = new TrayApplication(new[] { "minimized" }, message);
                tray.Shown += (sender, e) => running = true;
                Application.Run(tray);
            }) { IsBackground = true };
            // Windows Forms windows need a single-threaded apartment thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // running is set by Shown, which fires when the tray form is first displayed inside
            // Application.Run.
            Assert.True(TestEnvironment.WaitUntil(() => running));
            Form mainForm = (Form)TestEnvironment.Private(tray, "mainForm");
            Assert.False(mainForm.Visible);

            // A left click on the tray icon shows the window, and the next hides it again.
            NotifyIcon notifyIcon = (NotifyIcon)TestEnvironment.Private(tray, "notifyIcon");
            MouseEventArgs leftClick = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
            // Invoke runs the click on the copy's thread, which owns the window, and waits for it,
            // so Visible is checked only after the click is handled.
            tray.Invoke(new Action(() => TestEnvironment.Private(notifyIcon, "OnMouseClick", leftClick)));
            Assert.True(mainForm.Visible);
            tray.Invoke(new Action(() => TestEnvironment.Private(notifyIcon, "OnMouseClick", leftClick)));
            Assert.False(mainForm.Visible);

            // The message reaches each of the copy's windows, and shows the window of the copy.
            Assert.True(SendNotifyMessage((IntPtr)(-1), message, 0, 0));
            // Polls because the message is handled later on the copy's thread.
            Assert.True(TestEnvironment.WaitUntil(() => mainForm.Visible));
        }
    }
}
