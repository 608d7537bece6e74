/*
 * Finds the shared CutLog data folder through the registry, rebuilds its config database from the
 * schema script, and makes throwaway folders. Every test reaches the same folder, so parallel test
 * runs are off.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CutLog.Tests
{
    // The data folder that stubs/windows-host.sh laid out and registered, as the code finds it.
    internal static class Host
    {
        public static string DataFolder
        {
            get
            {
                // OpenSubKey gives null when the key is absent, so such a host fails here.
                string root = (string)Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders").GetValue("Common AppData");
                return Path.Combine(root, "Fenrobex", "CutLog");
            }
        }

        // A fresh cutlog_config.db from the shipped schema.
        public static void ResetConfig()
        {
            string db = Path.Combine(DataFolder, "cutlog_config.db");
            // Opening the connection then creates an empty file for the script to fill.
            File.Delete(db);
            using (var cnn = new SQLiteConnection("DATASOURCE=" + db))
            {
                cnn.Open();
                var cmd = cnn.CreateCommand();
                cmd.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cutlog_config.sql"));
                cmd.ExecuteNonQuery();
            }
        }

        public static string TempFolder()
        {
            // The GUID in "N" form keeps each folder name unique.
            string dir = Path.Combine(Path.GetTempPath(), "cutlog-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
