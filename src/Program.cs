/*
 * Runs a single-instance Windows Forms tray application. A second launch notifies the running
 * instance with a registered window message and exits. The first instance installs an
 * unhandled-exception collector and a trace logger, runs TrayApplication until its message loop
 * ends, and then detaches and disposes both.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Belnevo.Diagnostic;

namespace UsbTranslator
{
    class Program
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern uint RegisterWindowMessage(string lpString);
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool SendNotifyMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        [STAThread]
        static void Main(string[] args)
        {
            // RealMain is a separate method so the assemblies it references load when it is
            // JIT-compiled inside this try. A missing DLL then surfaces here as a
            // FileNotFoundException.
            try {
                RealMain(args);
            }
            catch (System.IO.FileNotFoundException e)
            {
                MessageBox.Show("Required assembly \"" + e.FileName.Split(',')[0] + ".dll\" was not found.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        static void RealMain(string[] args)
        {
            uint msg = RegisterWindowMessage("{E0EBC91B-2663-42E6-960A-D0A6F1AEFCF6}");
            // A count above one means another process with the same name is running. That process
            // is notified with the registered message, and this launch ends before any handler is
            // installed.
            if (1 < Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length)
            {
                SendNotifyMessage((System.IntPtr)(-1), msg, 0, 0);

                return;
            }

            UnhandledExceptionEventHandler handler = ExceptionCollector.Instance.UnhandledExceptionEventHandler;
            AppDomain.CurrentDomain.UnhandledException += handler;
            System.Diagnostics.Debug.Listeners.Add(TraceLogger.Instance);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new TrayApplication(args, msg));

            Trace.Listeners.Remove(TraceLogger.Instance);
            TraceLogger.Instance.Dispose();

            AppDomain.CurrentDomain.UnhandledException -= handler;
            ExceptionCollector.Instance.Dispose();
        }
    }
}
