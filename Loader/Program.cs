/*
 * Starts CutLog. It checks the installed .NET Framework 4 release and offers the update dialog
 * when it is below 4.8, then loads the settings, runs the daily backup and launches CutLogMain.exe
 * from the loader's own folder. The backup result is not checked, so the main program starts
 * whether the backup succeeded or not. Any exception instead shows an error box, and the main
 * program is not started.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;

namespace Loader
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // Firstly check and update .net version if needed
                if (!checkFor48DotVersion(out string netVersion))
                {
                    if (MessageBox.Show($"CutLog needs .NET Framework 4.8. Your version is {netVersion}\nPress YES to install version 4.8, otherwise exit", "Missing .NET", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) != DialogResult.Yes)
                    {
                        return;
                    }
                    CutLogUpdateForm update = new CutLogUpdateForm();
                    update.ShowDialog();
                    // The dialog's outcome is judged only by reading the registry again, which
                    // also refreshes netVersion.
                    if (!(checkFor48DotVersion(out netVersion)))
                    {
                        MessageBox.Show(".NET Framework not installed, press OK to exit", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }
                }
                // Load config
                CutLogConfig cfg = new CutLogConfig();
                // Runs before the backup because the backup reads the connection server and alias
                // from SQLite, and this call moves any legacy values there.
                cfg.LoadConfig();

                string path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath),"CutLogMain.exe");

                CutLogAutoBackup backup = new CutLogAutoBackup();
                backup.DoBackup();

                Process.Start(path);
            }
            catch(Exception e)
            {
                MessageBox.Show("CutLog system error:" + e.ToString());
            }
        }

        /// <summary>
        /// Reads the Release value from the 32-bit registry view and returns true only for 528040
        /// or higher. For lower values, the out text names the highest band reached, checked from
        /// the top down. Example: Release 461808 fails the first test, passes 393295, sets "4.6 or
        /// newer" and returns false.
        /// </summary>
        private static bool checkFor48DotVersion(out string dotnetVersion)
        {
            dotnetVersion = "4.0 or older version detected";
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
            {
                object releaseKey = ndpKey.GetValue("Release");
                // A missing Release value keeps the default text.
                if (releaseKey == null)
                {
                    return false;
                }
                int intKey = Convert.ToInt32(releaseKey);
                if (intKey >= 528040)
                {
                    dotnetVersion = "4.8 or newer";
                    return true;
                }
                if (intKey >= 393295)
                {
                    dotnetVersion = "4.6 or newer";
                }
                else if (intKey >= 379893)
                {
                    dotnetVersion = "4.5.2 or later";
                }
                else if (intKey >= 378675)
                {
                    dotnetVersion = "4.5.1 or later";
                }
                else if (intKey >= 378389)
                {
                    dotnetVersion = "4.5 or later";
                }
                return false;
            }
        }
    }
}
