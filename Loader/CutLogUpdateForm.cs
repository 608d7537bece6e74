using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Loader
{
    /// <summary>
    /// Runs the .NET Framework 4.8 installer from the loader's folder and closes when it ends. A
    /// missing or failed installer just closes the form: Program then checks the release again.
    /// </summary>
    public class CutLogUpdateForm : Form
    {
        private const string installerFnm = "ndp48-x86-x64-allos-enu.exe";

        public CutLogUpdateForm()
        {
            Text = "CutLog update";
            Controls.Add(new Label { Text = "Installing .NET Framework 4.8, please wait...", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
            Shown += runInstaller;
        }

        private void runInstaller(object sender, EventArgs e)
        {
            try
            {
                using (Process proc = Process.Start(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), installerFnm)))
                {
                    proc.WaitForExit();
                }
            }
            catch (Exception)
            {
                // The release stays low, so Program reports it.
            }
            Close();
        }
    }
}
