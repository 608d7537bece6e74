using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Globalization;
using Fenrobex.CutLog.Config;
using Microsoft.Win32;
using System.Diagnostics;
using System.Configuration;

namespace Loader
{
    /// <summary>
    /// Settings are stored in ConfigSQLite. The XML attribute and serializer are kept only to read
    /// a legacy CutLogAutoBackup.config file once and move it into the database.
    /// </summary>
    [Serializable]
    public sealed class CutLogAutoBackup : IDisposable
    {
        private const string backupFnm = "CutLogAutoBackup.config";
        public string backupPath;
        private ConfigSQLite configSQLite = new ConfigSQLite();
        private string databaseFnm;

        public bool AutoBackup { get; set; }
        public string BackupFolder { get; set; }
        public int BackupCount { get; set; }
        public DateTime LastBackup { get; set; }
        public string DBServer { get; set; }
        public string DBAlias { get; set; }

        public void LoadConfig()
        {
            backupPath = getConfigFullFileName(backupFnm);
            bool convertXML = false;
            try
            {
                if (backupPath != null && File.Exists(backupPath))
                {
                    XmlSerializer serializer =
                        new XmlSerializer(this.GetType());
                    using(StreamReader reader = new StreamReader(backupPath))
                    {
                        // The deserializer builds a separate instance. Only the four persisted
                        // settings are copied from it, so DBServer and DBAlias always come from
                        // SQLite.
                        var b = (CutLogAutoBackup)serializer.Deserialize(reader);
                        this.AutoBackup = b.AutoBackup;
                        this.BackupFolder = b.BackupFolder;
                        this.BackupCount = b.BackupCount;
                        this.LastBackup = b.LastBackup;
                    }
                    convertXML = true;
                }
                else
                {
                    this.AutoBackup = false;
                }

                // Read to database
                if(convertXML)
                {
                    // The legacy values are saved to SQLite and the file is then deleted. The reads
                    // below take everything from SQLite, which makes SQLite the only source from
                    // here on.
                    saveConfig();
                    File.Delete(backupPath);
                }

                AutoBackup = (configSQLite[ConfigValues.AutoBackup] == "1");
                BackupFolder = configSQLite[ConfigValues.BackupFolder];
                DBServer = configSQLite[ConfigValues.ConnectionServer];
                DBAlias = configSQLite[ConfigValues.ConnectionDbAlias];
                // Defaults to 1 when the key is missing. A stored value that does not parse gives
                // 0, because TryParse writes 0 on failure.
                int count = 1;
                if (configSQLite[ConfigValues.BackupLastCount] != null)
                {
                    int.TryParse(configSQLite[ConfigValues.BackupLastCount], out count);
                }
                BackupCount = count;
                if (DateTime.TryParse(configSQLite[ConfigValues.LastBackup], DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out var lb))
                {
                    // Stored as UTC without a kind. The parsed value is Unspecified, so
                    // ToLocalTime treats it as UTC. At UTC+2, 12:00 stored comes back as 14:00.
                    LastBackup = lb.ToLocalTime();
                }
            }
            catch (InvalidOperationException)
            {
                // A legacy file that cannot be read is dropped so the same bad XML is not read
                // again on the next start. The delete error is swallowed as well.
                try
                {
                    File.Delete(backupPath);
                }
                catch
                {
                }
            }
            catch (Exception)
            {
                // Any other failure (SQLite unavailable, no database) keeps the legacy file, so
                // the next load converts it.
            }
        }

        private void saveConfig()
        {
            configSQLite[ConfigValues.AutoBackup] = this.AutoBackup ? "1" : "0";
            configSQLite[ConfigValues.BackupFolder] = this.BackupFolder;
            configSQLite[ConfigValues.BackupLastCount] = this.BackupCount.ToString();
            // Written as UTC with the invariant format so that LoadConfig can parse it on any
            // machine culture.
            configSQLite[ConfigValues.LastBackup] = this.LastBackup.ToUniversalTime().ToString(DateTimeFormatInfo.InvariantInfo);
        }

        public void Dispose()
        {
            // Disposing writes the current property values back to SQLite.
            saveConfig();
        }

        /// <summary>
        /// Full path
        /// </summary>
        private string getConfigFullFileName(string fileName)
        {
            // Side effect: sets databaseFnm, which BackupLocalDB copies. LoadConfig must run
            // first. The machine-wide folder is tried before the per-user one, and null is
            // returned when the database is in neither.
            // Try in local machine shell folder
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders"))
            {
                databaseFnm = (string)registryKey.GetValue("Common AppData") + @"\Fenrobex\CutLog\quarotix.fdb";
                if (File.Exists(databaseFnm))
                {
                    return (string)registryKey.GetValue("Common AppData") + @"\Fenrobex\CutLog\" + fileName;
                }
            }


            // Try in local user folder, the user's application data ("AppData")
            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders"))
            {
                databaseFnm = (string)registryKey.GetValue("AppData") + @"\Fenrobex\CutLog\quarotix.fdb";
                if (File.Exists(databaseFnm))
                {
                    return (string)registryKey.GetValue("AppData") + @"\Fenrobex\CutLog\" + fileName;
                }
            }

            return null;
        }

        public bool DoBackup()
        {
            try
            {
                // Get values from SQLite
                LoadConfig();
                if (this.AutoBackup)
                {
                    if(string.IsNullOrEmpty(DBServer))
                    {
                        // An empty server name means a local database file. Otherwise the database
                        // is reached through the server backup tool.
                        return this.BackupLocalDB();
                    }
                    else
                    {
                        return this.BackupNetworkDB();
                    }
                }
                // The backup methods catch their own errors and return false on failure; with
                // AutoBackup off there is nothing to do.
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool BackupLocalDB()
        {
            try
            {
                // yyyyMMdd gives one name per day. An existing file means today's backup is
                // already done, so there is at most one backup a day.
                string backupFnm = "CutLog" + DateTime.Now.ToString("yyyyMMdd") + ".cbk";
                string backupFullPath = Path.Combine(this.BackupFolder, backupFnm);

                // If backup file already exists, do nothing. Otherwise copy and "cleanup"
                if (File.Exists(backupFullPath))
                {
                    return true;
                }
                else
                {
                    File.Copy(databaseFnm, backupFullPath);

                    // Backup files count limit
                    DirectoryInfo backupDir = new DirectoryInfo(this.BackupFolder);
                    // Descending name order puts the newest first, because yyyyMMdd names sort by
                    // date as text. Every *.cbk file in the folder takes part, whatever its name.
                    List<FileInfo> backupFiles = backupDir.GetFiles("*.cbk").OrderByDescending(f => f.Name).ToList();

                    // A negative count turns pruning off. With 7 files and a count of 5,
                    // GetRange(5, 2) deletes the two oldest.
                    if (BackupCount >= 0 &&
                        backupFiles.Count() > BackupCount)
                    {
                        backupFiles.GetRange(BackupCount, backupFiles.Count() - BackupCount).ForEach(a => File.Delete(a.FullName));
                    }

                    // Updated only after a new backup has been written.
                    this.LastBackup = DateTime.Now;
                    saveConfig();
                    return true;
                }
            }
            catch (Exception )
            {
                return false;
            }
        }
        public bool BackupNetworkDB()
        {
            try
            {
                string backupFnm = "CutLog" + DateTime.Now.ToString("yyyyMMdd") + ".cbk";
                string backupFullPath = Path.Combine(this.BackupFolder, backupFnm);

                // If backup file already exists, do nothing. Otherwise back up and make cleanup
                if(File.Exists(backupFullPath))
                {
                    return true;
                }
                else
                {
                    // Backup process
                    using (Process proc = new Process())
                    {
                        // Quotes are stripped so that values cannot break the argument quoting. A
                        // server given as host:port becomes host/port, the Firebird form that comes
                        // before :alias.
                        proc.StartInfo.Arguments = "-b \"" + (DBServer.Replace(":","/") + ":" + DBAlias).Replace("\"", "") + "\" \"" + backupFullPath.Replace("\"", "") + "\"";
                        proc.StartInfo.FileName = "gbak.exe";
                        // Points the tool at the Firebird files in the launcher's own directory.
                        proc.StartInfo.EnvironmentVariables["FIREBIRD"] = AppDomain.CurrentDomain.BaseDirectory;
                        // The Firebird account is the DBUser and DBPassword settings
                        // (Loader.exe.config). gbak reads it from its environment, so it is not
                        // on the command line.
                        proc.StartInfo.EnvironmentVariables["ISC_USER"] = ConfigurationManager.AppSettings["DBUser"];
                        proc.StartInfo.EnvironmentVariables["ISC_PASSWORD"] = ConfigurationManager.AppSettings["DBPassword"];
                        // Must be false for EnvironmentVariables to be applied to the started process.
                        proc.StartInfo.UseShellExecute = false;
                        proc.StartInfo.CreateNoWindow = false;
                        proc.Start();
                        // Blocks until the backup finishes, so the main program starts only
                        // afterwards.
                        proc.WaitForExit();
                        // On failure, old backups are not pruned and LastBackup is not updated.
                        if(proc.ExitCode != 0)
                        {
                            System.Windows.Forms.MessageBox.Show("Database backup error!", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop );
                            return false;
                        }
                    }

                    // Backup files count limit
                    DirectoryInfo backupDir = new DirectoryInfo(this.BackupFolder);
                    List<FileInfo> backupFiles = backupDir.GetFiles("*.cbk").OrderByDescending(f => f.Name).ToList();

                    if (BackupCount >= 0 &&
                        backupFiles.Count() > BackupCount)
                    {
                        backupFiles.GetRange(BackupCount, backupFiles.Count() - BackupCount).ForEach(a => File.Delete(a.FullName));
                    }

                    this.LastBackup = DateTime.Now;
                    saveConfig();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
