/*
 * Shows a fixed About dialog whose version line is filled when the form is built, from the running
 * assembly's version.
 */
using System.Reflection;
using System.Windows.Forms;

namespace UsbTranslator
{
    public partial class AboutForm : Form
    {
        public AboutForm()
        {
            InitializeComponent();

            VersionLabel.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
