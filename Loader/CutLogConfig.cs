/*
 * Loads the CutLog connection and UI settings, moving any legacy XML config file and key file into
 * the SQLite store before reading the values back from SQLite. Both legacy files are looked up in
 * the folder that holds the database file, first in the machine-wide and then in the per-user
 * application data folder. LoadConfig must run before the properties hold stored values.
 * SaveConfig, which Dispose also calls, writes the three properties back to SQLite with ModernUI
 * stored as "1" or "0".
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Win32;
using Fenrobex.CutLog.Config;

namespace Loader
{
    [Serializable]
    public class CutLogConfig : IDisposable
    {
        private const string configFnm = "CutLog.config";
        private const string keyFnm = "cutlog.clky";
        public string configPath;
        private ConfigSQLite configSql = new ConfigSQLite();
        private string databaseFnm;
        /// <summary>
        /// Set to true when a legacy XML file is found and never reset, so later LoadConfig calls
        /// on the same object still run the conversion step.
        /// </summary>
        public bool configFileExists = false;
        public string ConnectionServer { get; set; }
        public string ConnectionDbAlias { get; set; }
        public bool ModernUI { get; set; }

        public void LoadConfig()
        {
            // Both lookups run before the try, so errors from them are not caught by this method.
            // Each call also rewrites databaseFnm.
            configPath = getConfigFullFileName(configFnm);
            var keyPath = getConfigFullFileName(keyFnm);
            try
            {
                // A null configPath means no database was found, and the properties are then
                // cleared rather than kept.
                if (configPath != null && File.Exists(configPath))
                {
                    configFileExists = true;
                    XmlSerializer serializer =
                        new XmlSerializer(this.GetType());
                    using (StreamReader reader = new StreamReader(configPath))
                    {
                        // XmlSerializer builds a separate instance, so only the three settings are
                        // copied from it into this one.
                        var cfg = (CutLogConfig)serializer.Deserialize(reader);
                        this.ConnectionServer = cfg.ConnectionServer;
                        this.ConnectionDbAlias = cfg.ConnectionDbAlias;
                        this.ModernUI = cfg.ModernUI;
                    }
                }
                else
                {
                    this.ConnectionServer = null;
                    this.ConnectionDbAlias = null;
                    this.ModernUI = false;
                }

                // Convert to SQLite
                if (configFileExists)
                {
                    // Runs only after a legacy file was read, and hands its three values and its
                    // path to the SQLite store.
                    this.configSql.Convert(this.ConnectionServer, this.ConnectionDbAlias, this.ModernUI, configPath);
                }

                // Convert key to SQLite
                if (File.Exists(keyPath))
                {
                    // The key file's raw bytes are stored as Base64 text. The file is deleted only
                    // after that write succeeds, and any failure leaves it in place for the next
                    // load. A null keyPath makes File.Exists false, so nothing happens when no
                    // database was found.
                    try
                    {
                        configSql[ConfigValues.Key] = Convert.ToBase64String(File.ReadAllBytes(keyPath));
                        File.Delete(keyPath);
                    }
                    catch
                    {
                    }
                }

                // Get values from SQLite
                this.ConnectionServer = configSql[ConfigValues.ConnectionServer];
                this.ConnectionDbAlias = configSql[ConfigValues.ConnectionDbAlias];
                // Any stored value other than "1", including null, reads as false.
                this.ModernUI = configSql[ConfigValues.ModernUI] == "1";
            }
            catch (InvalidOperationException)
            {
                // A legacy XML that cannot be read is dropped so it is not parsed again on every
                // start. Errors from the delete are swallowed.
                try
                {
                    File.Delete(configPath);
                }
                catch
                {
                }
            }
            catch
            {
                // Any other failure (SQLite unavailable, no database) keeps the legacy XML, so the
                // next load converts it.
            }
        }

        public void SaveConfig()
        {
            // ModernUI is written in the same "1"/"0" form that LoadConfig tests for.
            configSql[ConfigValues.ConnectionServer] = this.ConnectionServer;
            configSql[ConfigValues.ConnectionDbAlias] = this.ConnectionDbAlias;
            configSql[ConfigValues.ModernUI] = this.ModernUI ? "1" : "0";
        }

        public void Dispose()
        {
            // Disposing stores whatever the properties hold at that moment, so disposing before
            // LoadConfig would store the unloaded defaults.
            SaveConfig();
        }

        /// <summary>
        /// Full path
        /// </summary>
        private string getConfigFullFileName(string fnm)
        {
            // Side effect: sets databaseFnm. Machine-wide folder first, then per-user. Returns
            // null when the database is in neither.
            // Try in local machine shell folder
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders"))
            {
                // Example: with Common AppData at C:\ProgramData, the probe is
                // C:\ProgramData\Fenrobex\CutLog\quarotix.fdb, and a hit returns that same folder
                // plus fnm.
                databaseFnm = (string)registryKey.GetValue("Common AppData") + @"\Fenrobex\CutLog\quarotix.fdb";
                if (File.Exists(databaseFnm))
                {
                    return (string)registryKey.GetValue("Common AppData") + @"\Fenrobex\CutLog\" + fnm;
                }
            }


            // Try in local user folder, the user's application data ("AppData")
            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders"))
            {
                // If this probe also misses, databaseFnm keeps this per-user path even though null
                // is returned.
                databaseFnm = (string)registryKey.GetValue("AppData") + @"\Fenrobex\CutLog\quarotix.fdb";
                if (File.Exists(databaseFnm))
                {
                    return (string)registryKey.GetValue("AppData") + @"\Fenrobex\CutLog\" + fnm;
                }
            }

            return null;
        }
    }
}
