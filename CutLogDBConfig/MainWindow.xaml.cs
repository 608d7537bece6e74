/*
 * Drives the database setup window: it chooses local or remote mode from the loaded configuration,
 * saves the connection settings, tests a remote connection, and backs up or restores the database.
 * Local mode works on the file path shown in dbPath, zipping or copying it for a backup and
 * copying a file back over it only after DBTools has opened that file as an embedded database.
 * Remote mode builds connection strings from the server and alias boxes and the DBUser and
 * DBPassword app settings, and runs the external gbak tool for backup and restore, blocking the
 * window until the tool exits. The config object is loaded once in the constructor and reused by
 * Window_Loaded and saveConfig.
 */
using System;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Services;
using CutLogDBConfig.Properties;
using Loader;

namespace CutLogDBConfig
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // The configuration is loaded before the window is shown, because Window_Loaded reads
            // its values to pick the mode and fill the fields.
            InitializeComponent();
            config = new CutLogConfig();
            config.LoadConfig();
        }

        public CutLogConfig config
        {
            get;
            set;
        }

        /// <summary>
        /// This tries the machine-wide Common AppData folder first, then the per-user AppData
        /// folder. The last fallback under WINDIR is returned without checking that it exists.
        /// </summary>
        public String DBPathDefault
        {
            get
            {
                //check database file in HKEY_LOCAL_MACHINE
                string fnm = (string)Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders").GetValue("Common AppData");
                fnm += "\\Fenrobex\\CutLog\\quarotix.fdb";
                if (System.IO.File.Exists(fnm)) {
                    return fnm;
                }
                //check database file in HKEY_CURRENT_USER
                fnm = (string)Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders").GetValue("AppData");
                fnm += "\\Fenrobex\\CutLog\\quarotix.fdb";
                if (System.IO.File.Exists(fnm)) {
                    return fnm;
                }
                // If WINDIR is unset, the null concatenates as empty text, which gives a path that
                // starts with a backslash.
                fnm = Environment.GetEnvironmentVariable("WINDIR") + "\\Fenrobex\\CutLog\\quarotix.fdb";
                return fnm;
            }
        }

        /// <summary>
        /// Backs up the local file named in dbPath: a .zip target, in any letter case, gets a new
        /// archive that holds the file under its own name, and any other extension gets a plain
        /// copy that overwrites an existing target.
        /// </summary>
        private void backupDB(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog
            {
                DefaultExt = "*.zip",                
                FileName = "cutlogDB.zip",
                Filter = "compressed backup|*.zip|Backups|*.cbk|All files|*.*"
            };
            // Replaces the initial name with one stamped with today's date, as a four-digit year
            // followed by a two-digit month and day, with no extension.
            dlg.FileName = $"CutLogDatabase-{DateTime.Now.Year:D4}{DateTime.Now.Month:D2}{DateTime.Now.Day:D2}";
            bool? result = dlg.ShowDialog();
            if (true == result)
            {
                try
                {
                    
                    if (System.IO.Path.GetExtension(dlg.FileName).ToUpper() == ".ZIP")
                    {
                        // create zip
                        using (FileStream zipToOpen = new FileStream(dlg.FileName, FileMode.Create))
                        {
                            // FileMode.Create truncates an existing archive, so the zip holds only
                            // this one entry.
                            using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Create))
                            {
                                archive.CreateEntryFromFile(dbPath.Text, System.IO.Path.GetFileName(dbPath.Text));
                            }
                        } // zip completed
                    }
                    else
                    {
                        // if not zip extesion copy file
                        System.IO.File.Copy(this.dbPath.Text, dlg.FileName, true);
                    }
                    MessageBox.Show("Backup completed", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch
                {
                    // Every exception, including a locked or missing database file, ends in this
                    // one message with no detail.
                    MessageBox.Show("Backup error", "Info", MessageBoxButton.OK, MessageBoxImage.Error);
                }                
            }
        }

        /// <summary>
        /// Restores the local database by copying the chosen file over the dbPath file, but only
        /// after the chosen file itself opens as a database.
        /// </summary>
        private void restoreDB(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = "*.cbk";
            dlg.FileName = "cutlog.cbk";
            dlg.Filter = "Backups|*.cbk|Database|*.fdb|All files|*.*";

            bool? result = dlg.ShowDialog();

            if (true == result)
            {
                // check file is proper database
                if (!CheckDatabase(dlg.FileName))
                {
                    MessageBox.Show("Incorrect file format", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // restore file
                try
                {
                    // Overwriting is allowed; the check above opened the source file, not this
                    // target, so a target that is in use still fails here and lands in the catch.
                    System.IO.File.Copy(dlg.FileName, dbPath.Text, true);
                    MessageBox.Show("Database Restored");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Restore error:" + ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// The parameter hides the dbPath text box inside this method, so the check uses the path
        /// passed in. An empty path is rejected before any connection attempt, and an exception
        /// from the check counts as a failed check.
        /// </summary>
        private bool CheckDatabase(string dbPath)
        {
            if (dbPath == "")
                return false;
            try
            {
                return new DBTools().CheckLocalDB(dbPath);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Local mode is chosen when either the server or the alias is blank, and remote mode only
        /// when both are set; tab 0 holds the local controls and tab 1 the remote ones.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(config.ConnectionServer) || String.IsNullOrWhiteSpace(config.ConnectionDbAlias))
            { 
                btnLocal.IsChecked = true;
            }
            else
            {
                btnRemote.IsChecked = true;
            }
            tabControl.SelectedIndex = btnLocal.IsChecked.Value ? 0 : 1;
            // The local path always comes from DBPathDefault, never from the saved configuration.
            dbPath.Text = DBPathDefault;
            serverAddr.Text = config.ConnectionServer;
            dbAlias.Text = config.ConnectionDbAlias;
            btnModernUi.IsChecked = config.ModernUI;
            // With both tab headers collapsed, the radio buttons, through remoteClick, are the
            // only way to switch tabs.
            tabItem1.Visibility = Visibility.Collapsed;
            tabItem2.Visibility = Visibility.Collapsed;
        }

        private void saveConfig(object sender, RoutedEventArgs e)
        {           
            config.ConnectionServer = serverAddr.Text;
            config.ConnectionDbAlias = dbAlias.Text;
            // Comparing with true treats an unset check state as false.
            config.ModernUI = btnModernUi.IsChecked == true;
            if (btnLocal.IsChecked == true)
            {
                // Clearing both values makes Window_Loaded choose local mode on the next start,
                // whatever the remote boxes held.
                config.ConnectionServer = null;
                config.ConnectionDbAlias = null;
            }
            
            // The values go into the store that LoadConfig reads from; the XML file is not
            // written.
            config.SaveConfig();

            MessageBox.Show("Configuration saved", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Tests the remote settings: the server and alias boxes turn green on success and red on a
        /// failed check or an exception, and a success also disables btnRestore.
        /// </summary>
        private void testConnection(object sender, RoutedEventArgs e)
        {
            try
            {
                string connStr = getConnectionString();

                if (new DBTools().DBCheck(connStr))
                {
                    serverAddr.Background = dbAlias.Background = Brushes.Green;
                    MessageBox.Show("Database connection SUCCESS", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                    btnRestore.IsEnabled = false;
                }
                else
                {
                    serverAddr.Background = dbAlias.Background = Brushes.Red;
                    MessageBox.Show("DB Connection error", "Error", MessageBoxButton.OK, MessageBoxImage.Error);                    
                }
            }
            catch (Exception)
            {                
                serverAddr.Background = dbAlias.Background = Brushes.Red;
                MessageBox.Show("Connection error", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private string getConnectionString()
        {
            // "srv:3050" gives DataSource=srv;Port=3050. Without a colon no Port is set, and text
            // after a second colon is dropped. The account is the DBUser and DBPassword settings
            // (CutLogDBConfig.exe.config).
            var serAddr = serverAddr.Text.Split(':').ToList();

            // ServerType=Default connects to a running server, unlike the embedded mode DBTools
            // uses for local files; an app setting that is missing is concatenated as empty text.
            string connStr = "XpoProvider=Firebird;DataSource=" + serAddr[0] + ";User=" + ConfigurationManager.AppSettings["DBUser"] + ";Password=" + ConfigurationManager.AppSettings["DBPassword"] + ";Database=" + dbAlias.Text + ";ServerType=Default;Charset=NONE";
            if (serAddr.Count > 1) connStr += ";Port=" + serAddr[1];

            return connStr;
        }

        private void remoteClick(object sender, RoutedEventArgs e)
        {
            // Shows tab 0 when local mode is checked and tab 1 otherwise.
            tabControl.SelectedIndex = btnLocal.IsChecked.Value ? 0 : 1;
        }

        /// <summary>
        /// Wraps a value in double quotes so that the Windows command-line parser passes it to the
        /// child process unchanged. A run of backslashes before a quote is doubled, plus one more
        /// to escape the quote. A run at the end is doubled so that the closing quote still ends
        /// the argument. Other backslashes are kept as they are.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value)
            {
                // Backslashes are only counted here; how many are written depends on the character
                // that follows them.
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                // For a\"b, the one counted backslash before the quote becomes three, which gives
                // "a\\\"b" in total.
                if (ch == '"')
                    sb.Append('\\', backslashes * 2 + 1);
                else
                    sb.Append('\\', backslashes);
                backslashes = 0;
                sb.Append(ch);
            }
            // For C:\dir\ the trailing backslash is doubled, which gives "C:\dir\\", so the
            // closing quote is not read as escaped.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Backs up the remote database with gbak, but only after a connection check with the same
        /// settings succeeds; a failed check shows a message without opening the save dialog.
        /// </summary>
        private void backupDBNet(object sender, RoutedEventArgs e)
        {
            try
            {
                string connStr = getConnectionString();
                if (new DBTools().DBCheck(connStr))
                {
                    btnRestore.IsEnabled = false;

                    SaveFileDialog dlg = new SaveFileDialog
                    {
                        DefaultExt = "*.cbk",                        
                        FileName = "cutlogDB.cbk",
                        Filter = "File backup|*.cbk|All files|*.*"
                    };
                    dlg.FileName = $"CutLogDatabase-{DateTime.Now.Year:D4}{DateTime.Now.Month:D2}{DateTime.Now.Day:D2}";
                    bool? result = dlg.ShowDialog();
                    if (true == result)
                    {
                        using (System.Diagnostics.Process process = new System.Diagnostics.Process())
                        {
                            // The -b switch makes a backup. A server text of srv:3050 with alias
                            // db becomes srv/3050:db, Firebird's host/port:database form, followed
                            // by the quoted target file.
                            process.StartInfo.Arguments = "-b " + QuoteArgument(serverAddr.Text.Replace(":", "/") + ":" + dbAlias.Text) + " " + QuoteArgument(dlg.FileName);
                            process.StartInfo.FileName = "gbak.exe";                        
                            // Points the tool's Firebird root directory at this program's
                            // directory.
                            process.StartInfo.EnvironmentVariables["FIREBIRD"] = System.AppDomain.CurrentDomain.BaseDirectory;
                            // gbak reads the account from its environment, not the command line.
                            process.StartInfo.EnvironmentVariables["ISC_USER"] = ConfigurationManager.AppSettings["DBUser"];
                            process.StartInfo.EnvironmentVariables["ISC_PASSWORD"] = ConfigurationManager.AppSettings["DBPassword"];
                            // Shell execution has to be off for the environment variables set
                            // above to reach the child process.
                            process.StartInfo.UseShellExecute = false;
                            process.StartInfo.CreateNoWindow = false;
                            process.Start();
                            // The wait runs on the UI thread, so the window does not respond until
                            // gbak exits; the exit code alone decides which message appears.
                            process.WaitForExit();                        
                            if (process.ExitCode != 0)
                            {                            
                                System.Windows.Forms.MessageBox.Show("Database backup error!", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show("Database backup successfully", "Info", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                            }
                        }
                        // Focus goes back to this window once the tool and its message box have
                        // closed.
                        this.Focus();
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Bad database connection", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("Database backup error!", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        private void ServiceOutput(object sender, ServiceOutputEventArgs e)
        {
            Console.WriteLine(e.Message);
        }

        /// <summary>
        /// Builds a FirebirdSql client connection string: with a colon, the text before the first
        /// one is the data source and the text after it is the port; without a colon, the whole
        /// server text is the data source.
        /// </summary>
        private string getConnectionStringFBClient()
        {
            string connStr = null;

            if (!serverAddr.Text.Contains(':'))
            {
                connStr = @"user id=" + ConfigurationManager.AppSettings["DBUser"] + ";password=" + ConfigurationManager.AppSettings["DBPassword"] + ";initial catalog=" + dbAlias.Text + @";character set=NONE;dialect=3;pooling=True;packet size=8192;server type=Default;data source=" + serverAddr.Text;
            }
            else
            {
                var serAddr = serverAddr.Text.Split(':');
                connStr = @"user id=" + ConfigurationManager.AppSettings["DBUser"] + ";password=" + ConfigurationManager.AppSettings["DBPassword"] + ";initial catalog=" + dbAlias.Text + @";character set=NONE;dialect=3;pooling=True;packet size=8192;server type=Default;data source=" + serAddr[0] + @";port=" + serAddr[1];
            }

            return connStr;
        }

        /// <summary>
        /// Restores the remote database from a chosen backup with gbak; unlike backupDBNet, it runs
        /// no connection check first.
        /// </summary>
        private void restoreDBNet(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog
                {
                    DefaultExt = "*.cbk",                    
                    FileName = "cutlog.cbk",
                    Filter = "Backups|*.cbk|All files|*.*"
                };
                bool? result = dlg.ShowDialog();

                if (true == result)
                {                    
                    using (System.Diagnostics.Process process = new System.Diagnostics.Process())
                    {
                        // The -rep switch replaces the existing database named by the
                        // host/port:alias target, and -V makes gbak report each step.
                        process.StartInfo.Arguments = "-rep " + QuoteArgument(dlg.FileName) + " " + QuoteArgument(serverAddr.Text.Replace(":", "/") + ":" + dbAlias.Text) + " -V" ;
                        process.StartInfo.FileName = "gbak.exe";
                        process.StartInfo.EnvironmentVariables["FIREBIRD"] = System.AppDomain.CurrentDomain.BaseDirectory;
                        // gbak reads the account from its environment, not the command line.
                        process.StartInfo.EnvironmentVariables["ISC_USER"] = ConfigurationManager.AppSettings["DBUser"];
                        process.StartInfo.EnvironmentVariables["ISC_PASSWORD"] = ConfigurationManager.AppSettings["DBPassword"];
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.CreateNoWindow = false;
                        process.Start();
                        process.WaitForExit();
                        // A non-zero exit is reported with locking as the likely cause; gbak's own
                        // output is not captured, because no redirection is set.
                        if (process.ExitCode != 0)
                        {
                            System.Windows.Forms.MessageBox.Show("Database restore error!" + System.Environment.NewLine + "Probably CutLog is running and DB is locked" + System.Environment.NewLine + System.Environment.NewLine  , 
                                "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("Database restored successfully", "Info", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        }
                    }

                    this.Focus();
                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("Restore Error, probably CutLog is running and DB is locked", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
    }
}
