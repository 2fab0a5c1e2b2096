using System;
using System.Linq;
using System.Windows.Forms;

namespace UsbTranslator
{
  /// <summary>
  /// Represents the entry point of the application (the main form)
  /// </summary>
  public class TrayApplication : Form
  {
    private NotifyIcon notifyIcon = new NotifyIcon();
    private ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
    private MainForm mainForm;
    private readonly uint showAsTopMostWindowMessage;

    /// <constructor>
    /// Initializes a new instance of the TrayApplication class.
    /// </constructor>
    public TrayApplication(string[] args, uint showAsTopMostWindowMessage)
    {
      this.showAsTopMostWindowMessage = showAsTopMostWindowMessage;
      // Out of the task bar before the form has a handle, so that OnLoad's change makes no new one.
      ShowInTaskbar = false;

      // MainForm's resources supply the tray icon.
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));

      try
      {
        mainForm = new MainForm();
      }
      catch (System.Runtime.InteropServices.COMException)
      {
        // mainForm stays null here, so Exit skips saving settings.
        MessageBox.Show("One of the virtual serial port components was not found. Make sure they are installed.", "Error while starting application", MessageBoxButtons.OK, MessageBoxIcon.Error);
        Exit();
        return;
      }

      // listen to exit request from the main form
      mainForm.ExitRequest += new Action(Exit);

      // context menu for the tray icon
      contextMenuStrip.Items.Add("Show/Hide", null, contextMenu_ShowOrHide);
      contextMenuStrip.Items.Add(new ToolStripSeparator());
      contextMenuStrip.Items.Add("Exit", null, contextMenu_Exit);

      // tray icon
      notifyIcon.Text = "Belnevo USB Com Adapter";
      notifyIcon.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
      notifyIcon.MouseClick += notifyIcon_MouseClick;
      notifyIcon.ContextMenuStrip = contextMenuStrip;
      notifyIcon.Visible = true;

      // Starts hidden only when a "minimized" argument is given. Null arguments count as none.
      if (null == args || !args.Contains("minimized"))
        ShowOrHideMainForm();
    }

    #region Overriden methods

    protected override void OnLoad(EventArgs args)
    {
      // This form only hosts the tray icon and is never shown. Only mainForm and the icon are
      // visible.
      this.Visible = false;
      ShowInTaskbar = false;
      base.OnLoad(args);
    }

    protected override void OnShown(EventArgs args)
    {
      // Mono shows the form after OnLoad whatever Visible says, so it is hidden again here.
      Hide();
      base.OnShown(args);
    }

    #endregion

    #region Event handler

    void notifyIcon_MouseClick(object sender, EventArgs args)
    {
      // Subscribed to MouseClick, which passes MouseEventArgs. A right click is left to open the
      // context menu.
      if (MouseButtons.Left == ((MouseEventArgs)args).Button)
        ShowOrHideMainForm();
    }

    void contextMenu_ShowOrHide(object sender, EventArgs args)
    {
      ShowOrHideMainForm();
    }

    void contextMenu_Exit(object sender, EventArgs args)
    {
      Exit();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Quits the application.
    /// </summary>
    private void Exit()
    {
      // save the settings of the primary form
      if (mainForm != null && !mainForm.IsDisposed)
        mainForm.SaveSettings();

      // dispose all elements
      if (notifyIcon != null)
        notifyIcon.Dispose();
      if (contextMenuStrip != null)
        contextMenuStrip.Dispose();

      Application.Exit();
    }

    /// <summary>
    /// Shows or hides the main application window.
    /// </summary>
    private void ShowOrHideMainForm()
    {
      if (!mainForm.Visible)
        mainForm.ShowAsTopMost();
      else
        mainForm.Hide();
    }

    #endregion


    protected override void WndProc(ref Message message)
    {
      // A message matching showAsTopMostWindowMessage brings mainForm to the front. It is consumed
      // here and not passed on to the base handler.
      if (showAsTopMostWindowMessage == message.Msg)
      {
        this.mainForm.ShowAsTopMost();
        return;
      }

      base.WndProc(ref message);
    }
  }
}
