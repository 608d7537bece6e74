/*
 * Loads the connection server, the database alias and the UI-style flag at startup, and writes
 * them back later. LoadConfig finds the data folder by probing for the database file in the
 * machine-wide application data folder, then in the per-user one. If an XML file is there, it
 * reads it and passes its values to the settings store in configSql. It then moves a key file's
 * bytes into that store and deletes the file, and finally reloads all three properties from the
 * store. SaveConfig, which Dispose also runs, writes the properties back into that same store
 * instance.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace Loader
{
    [Serializable()]
    public class CutLogConfig : IDisposable
    {

        const string configFnm = "CutLog.config";

        const string keyFnm = "cutlog.clky";

        /// <summary>
        /// LoadConfig sets this to the XML file's full path, or to null when no data folder is
        /// found; because it is a public field, XmlSerializer also reads and writes it, though only
        /// three values are taken from a deserialized copy.
        /// </summary>
        public string configPath;

        public string ConnectionServer { get; set; }

        public string ConnectionDbAlias { get; set; }

        private string databaseFnm;

        /// <summary>
        /// Set only to true, by LoadConfig when the XML file exists; it then triggers the hand-over
        /// of the XML values to the store.
        /// </summary>
        public bool configFileExists; 

        public bool ModernUI { get;  set; }

        /// <summary>
        /// Per-instance settings store; after LoadConfig it, not the XML file, is the source of the
        /// three property values.
        /// </summary>
        private Fenrobex.CutLog.Config.ConfigSQLite configSql = new Fenrobex.CutLog.Config.ConfigSQLite();

        public void LoadConfig()
        {
            configPath = getConfigFullFileName(configFnm);
            var configKey = getConfigFullFileName(keyFnm);
            try
            {
                // we have a config file?
                if (configPath != null && File.Exists(configPath))
                {
					configFileExists = true;
                    // Deserializes into a separate instance and copies three values from it, so
                    // this object's path and flag stay as LoadConfig set them.
                    XmlSerializer ser = new XmlSerializer(this.GetType());
                    using (StreamReader file = new StreamReader(configPath))
                    {
                        CutLogConfig config = (CutLogConfig)ser.Deserialize(file);
                        this.ConnectionServer = config.ConnectionServer;
                        this.ConnectionDbAlias = config.ConnectionDbAlias;
                        this.ModernUI = config.ModernUI;
                    }
                }
                else
                {
					this.ConnectionServer = null;
                    this.ConnectionDbAlias = null;                   

                    this.ModernUI = false;
                }
				if (configFileExists)
                {
                    configSql.Convert(this.ConnectionServer, this.ConnectionDbAlias, this.ModernUI, configPath);
                }
                
                // il nascondiglio .clky deve essere letto dopo il .config
				if (File.Exists(configKey))
                {
                    try
                    {
                        // The key file is stored as Base64 text and then deleted, so it is taken
                        // in once; if the read or the delete fails, the error is ignored and the
                        // file stays for the next load.
                        configSql[Fenrobex.CutLog.Config.ConfigValues.DBKey] = Convert.ToBase64String(File.ReadAllBytes(configKey));
                        File.Delete(configKey);
                    }
                    catch { }
                }
				// Because the values are reloaded from the store, its values win over the XML
				// ones; ModernUI is true only for the exact string "1", which matches what
				// SaveConfig writes.
				this.ConnectionServer = configSql[Fenrobex.CutLog.Config.ConfigValues.ConnectionServer];
                this.ConnectionDbAlias = configSql[Fenrobex.CutLog.Config.ConfigValues.ConnectionDbAlias];
                this.ModernUI = configSql[Fenrobex.CutLog.Config.ConfigValues.ModernUI] == "1";
            }
            catch (InvalidOperationException)
            {
                // An XML file that cannot be read is deleted, so the next load skips it.
                try { File.Delete(configPath); }
                catch { }
            }
            catch
            {
                // Any other failure (SQLite unavailable, no database) keeps the XML file for the
                // next load.
            }
        }
		
        public void SaveConfig()
        {            
            configSql[Fenrobex.CutLog.Config.ConfigValues.ConnectionServer] = this.ConnectionServer;
            configSql[Fenrobex.CutLog.Config.ConfigValues.ConnectionDbAlias] = this.ConnectionDbAlias;
            configSql[Fenrobex.CutLog.Config.ConfigValues.ModernUI] = this.ModernUI ? "1" : "0";            
        }

        #region metodi della classe

        /// <summary>
        /// Disposing writes the current property values into the store, so a using block around
        /// this object saves them when it ends.
        /// </summary>
        public void Dispose()
        {
            SaveConfig();
        }
        
        /// <summary>
        /// Returns the given file name inside the first application data folder that already holds
        /// the database file, machine-wide before per-user, or null if neither does; the last
        /// probed database path is left in databaseFnm.
        /// </summary>
        private string getConfigFullFileName(string fnm)
        {
            //check config file in HKEY_LOCAL_MACHINE
            using (RegistryKey shell = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders"))
            {
                databaseFnm = (string)shell.GetValue("Common AppData") + "\\Fenrobex\\CutLog\\quarotix.fdb";
                if (System.IO.File.Exists(databaseFnm))
                    return (string)shell.GetValue("Common AppData") + "\\Fenrobex\\CutLog\\" + fnm;
            }
            //check config file in HKEY_CURRENT_USER, the user's application data ("AppData")
            using (RegistryKey shell = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders"))
            {
                databaseFnm = (string)shell.GetValue("AppData") + "\\Fenrobex\\CutLog\\quarotix.fdb";
                if (System.IO.File.Exists(databaseFnm))
                    return (string)shell.GetValue("AppData") + "\\Fenrobex\\CutLog\\" + fnm;
            }
            return null;
        }

        #endregion
    }
}
