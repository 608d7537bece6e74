/*
 * Exercises the SQLite settings store through its indexer. A value written once survives into a
 * fresh instance, a stored null still counts as present, legacy settings are converted in, and the
 * store is found under a single user's AppData. The first test also opens the database directly to
 * check the raw config table.
 */
extern alias dbconfig;
using System.Data.SQLite;
using System.IO;
using Fenrobex.CutLog.Config;
using Microsoft.Win32;
using Xunit;

namespace CutLog.Tests
{
    // The settings store in cutlog_config.db.
    public class ConfigSQLiteTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this reset runs before each one and no
        /// value leaks between tests.
        /// </summary>
        public ConfigSQLiteTests()
        {
            Host.ResetConfig();
        }

        [Fact]
        public void ValuesAreStoredAsBase64AndReadBack()
        {
            var config = new ConfigSQLite();
            Assert.False(config.ParamExists(ConfigValues.BackupFolder));
            Assert.Null(config[ConfigValues.BackupFolder]);

            config[ConfigValues.BackupFolder] = "C:\\zálohy";
            config[ConfigValues.AutoBackup] = "1";
            // Writing the same key twice must replace its value, which is read back through a
            // second instance, and must not add a second row.
            config[ConfigValues.BackupFolder] = "D:\\backup";

            Assert.Equal("D:\\backup", new ConfigSQLite()[ConfigValues.BackupFolder]);
            using (var cnn = new SQLiteConnection("DATASOURCE=" + Path.Combine(Host.DataFolder, "cutlog_config.db")))
            {
                cnn.Open();
                var cmd = cnn.CreateCommand();
                // Reads the table directly. count(*) proves there is one row per ID, and VALUE
                // holds encoded text rather than the plain "1" that was written.
                cmd.CommandText = "select count(*), max(VALUE) from config where ID = " + (int)ConfigValues.AutoBackup;
                using (var reader = cmd.ExecuteReader())
                {
                    reader.Read();
                    Assert.Equal(1L, reader.GetInt64(0));
                    Assert.Equal("MQ==", reader.GetString(1));
                }
            }
        }

        [Fact]
        public void AStoredNullExistsAndReadsAsNull()
        {
            var config = new ConfigSQLite();
            // Assigning null still creates the row, so ParamExists tells a key set to null apart
            // from one never set. The second round checks that overwriting a value with null
            // behaves the same way.
            config[ConfigValues.LastBackup] = null;
            Assert.True(config.ParamExists(ConfigValues.LastBackup));
            Assert.Null(config[ConfigValues.LastBackup]);

            config[ConfigValues.LastBackup] = "x";
            config[ConfigValues.LastBackup] = null;
            Assert.True(config.ParamExists(ConfigValues.LastBackup));
            Assert.Null(config[ConfigValues.LastBackup]);
        }

        [Fact]
        public void ConvertMovesTheLegacyValuesInAndDeletesTheFile()
        {
            string legacy = Path.Combine(Host.TempFolder(), "CutLog.config");
            File.WriteAllText(legacy, "<CutLogConfig/>");

            // The arguments end up in ConnectionServer and ConnectionDbAlias, and the flag is
            // stored in ModernUI as "1". The legacy file is deleted once it has been converted.
            new ConfigSQLite().Convert("srv:3050", "quarotix", true, legacy);

            Assert.False(File.Exists(legacy));
            var config = new ConfigSQLite();
            Assert.Equal("srv:3050", config[ConfigValues.ConnectionServer]);
            Assert.Equal("quarotix", config[ConfigValues.ConnectionDbAlias]);
            Assert.Equal("1", config[ConfigValues.ModernUI]);
        }

        [Fact]
        public void ADatabaseInstalledForTheUserAloneIsFoundInItsAppData()
        {
            const string shellFolders = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";
            string user = Host.TempFolder();
            Directory.CreateDirectory(Path.Combine(user, "Fenrobex", "CutLog"));
            File.Copy(Path.Combine(Host.DataFolder, "quarotix.fdb"), Path.Combine(user, "Fenrobex", "CutLog", "quarotix.fdb"));
            File.Copy(Path.Combine(Host.DataFolder, "cutlog_config.db"), Path.Combine(user, "Fenrobex", "CutLog", "cutlog_config.db"));
            // Both registry roots are pointed at temporary folders and written back with Flush in
            // finally, since the change would otherwise outlast the test.
            RegistryKey machine = Registry.LocalMachine.OpenSubKey(shellFolders, true);
            RegistryKey current = Registry.CurrentUser.OpenSubKey(shellFolders, true);
            object machineRoot = machine.GetValue("Common AppData");
            object userRoot = current.GetValue("AppData");
            try
            {
                machine.SetValue("Common AppData", Host.TempFolder());
                current.SetValue("AppData", user);

                // Only the per-user copy is meant to be used, so a write and a read through fresh
                // instances show the store is looked up under AppData.
                new ConfigSQLite()[ConfigValues.BackupFolder] = "per user";
                Assert.Equal("per user", new ConfigSQLite()[ConfigValues.BackupFolder]);
                var loader = new Loader.CutLogConfig();
                loader.LoadConfig();
                var backup = new Loader.CutLogAutoBackup();
                backup.LoadConfig();
                var tool = new dbconfig::Loader.CutLogConfig();
                tool.LoadConfig();
                string folder = user + @"\Fenrobex\CutLog\";
                // The Loader's settings, its backup settings and the tool's copy all resolve their
                // legacy file paths to the same per-user folder.
                Assert.Equal(new[] { folder + "CutLog.config", folder + "CutLogAutoBackup.config", folder + "CutLog.config" }, new[] { loader.configPath, backup.backupPath, tool.configPath });
                Assert.Equal("per user", backup.BackupFolder);
            }
            finally
            {
                machine.SetValue("Common AppData", machineRoot);
                current.SetValue("AppData", userRoot);
                machine.Flush();
                current.Flush();
            }
        }
    }
}
