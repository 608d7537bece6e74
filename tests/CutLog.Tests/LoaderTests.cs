/*
 * Drives the Loader's steps against the prepared host. Legacy XML config and key files migrate
 * into the SQLite store, a local backup copies the database once a day and prunes old copies, and
 * a network backup runs gbak. The runtime check reads the framework Release registry value, and
 * Loader.exe itself runs as a child process. Each test starts from a reset store, and file and
 * registry changes are undone in finally blocks.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Fenrobex.CutLog.Config;
using Xunit;

namespace CutLog.Tests
{
    // Loader.exe's steps on the host that stubs/windows-host.sh laid out.
    public class LoaderTests
    {
        /// <summary>
        /// The name a backup made during this run gets: the prefix, the current day as yyyyMMdd,
        /// and the .cbk extension.
        /// </summary>
        private static readonly string today = "CutLog" + DateTime.Now.ToString("yyyyMMdd") + ".cbk";

        public LoaderTests()
        {
            Host.ResetConfig();
        }

        [Fact]
        public void LoadConfigMovesTheLegacyConfigAndKeyIntoSQLite()
        {
            string configFile = Path.Combine(Host.DataFolder, "CutLog.config");
            string keyFile = Path.Combine(Host.DataFolder, "cutlog.clky");
            File.WriteAllText(configFile, "<CutLogConfig><ConnectionServer>localhost:3050</ConnectionServer><ConnectionDbAlias>quarotix</ConnectionDbAlias><ModernUI>true</ModernUI></CutLogConfig>");
            File.WriteAllBytes(keyFile, new byte[] { 1, 2, 250 });

            var cfg = new Loader.CutLogConfig();
            // Loading migrates both legacy files and deletes them. Their values, including the key
            // bytes as encoded text, land in the SQLite store.
            cfg.LoadConfig();

            Assert.False(File.Exists(configFile));
            Assert.False(File.Exists(keyFile));
            Assert.Equal(new object[] { "localhost:3050", "quarotix", true }, new object[] { cfg.ConnectionServer, cfg.ConnectionDbAlias, cfg.ModernUI });
            Assert.Equal("AQL6", new ConfigSQLite()[ConfigValues.Key]);

            cfg.ModernUI = false;
            // Dispose persists the changed ModernUI, since the next load reads false without any
            // explicit SaveConfig.
            cfg.Dispose();
            var again = new Loader.CutLogConfig();
            again.LoadConfig();
            Assert.Equal(new object[] { "localhost:3050", "quarotix", false }, new object[] { again.ConnectionServer, again.ConnectionDbAlias, again.ModernUI });

            // While the store cannot be read, each legacy file stays for the next load
            File.WriteAllText(Path.Combine(Host.DataFolder, "cutlog_config.db"), "not a database");
            File.WriteAllText(configFile, "<CutLogConfig><ConnectionServer>srv</ConnectionServer></CutLogConfig>");
            string legacyBackup = legacyBackupConfig(Host.TempFolder());
            try
            {
                // Both loads run against the unreadable store without throwing, and neither one
                // deletes its legacy file.
                new Loader.CutLogConfig().LoadConfig();
                new Loader.CutLogAutoBackup().LoadConfig();
                Assert.True(File.Exists(configFile));
                Assert.True(File.Exists(legacyBackup));
            }
            finally
            {
                File.Delete(configFile);
                File.Delete(legacyBackup);
                Host.ResetConfig();
            }
        }

        /// <summary>
        /// Writes a legacy auto-backup XML that enables backups into the given folder and keeps 2
        /// copies. It returns the path so callers can check the file or remove it.
        /// </summary>
        private static string legacyBackupConfig(string folder)
        {
            string file = Path.Combine(Host.DataFolder, "CutLogAutoBackup.config");
            File.WriteAllText(file, "<CutLogAutoBackup><AutoBackup>true</AutoBackup><BackupFolder>" + folder + "</BackupFolder><BackupCount>2</BackupCount><LastBackup>2020-01-02T00:00:00</LastBackup></CutLogAutoBackup>");
            return file;
        }

        [Fact]
        public void LocalBackupCopiesTheDatabaseOnceADayAndKeepsTheNewest()
        {
            string folder = Host.TempFolder();
            File.WriteAllText(Path.Combine(folder, "CutLog20200101.cbk"), "old");
            File.WriteAllText(Path.Combine(folder, "CutLog20200102.cbk"), "old");
            string legacy = legacyBackupConfig(folder);

            // With two older copies and a limit of 2, DoBackup migrates the legacy settings and
            // copies the database byte for byte under today's name. It then deletes the oldest
            // copy, leaving the newest old one and today's.
            Assert.True(new Loader.CutLogAutoBackup().DoBackup());

            Assert.False(File.Exists(legacy));
            Assert.Equal(new[] { "CutLog20200102.cbk", today }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal(File.ReadAllBytes(Path.Combine(Host.DataFolder, "quarotix.fdb")), File.ReadAllBytes(Path.Combine(folder, today)));
            var config = new ConfigSQLite();
            // The migrated settings are stored as strings: AutoBackup as "1", the folder as given,
            // and the copy count under BackupLastCount.
            Assert.Equal(new[] { "1", folder, "2" }, new[] { config[ConfigValues.AutoBackup], config[ConfigValues.BackupFolder], config[ConfigValues.BackupLastCount] });
            string lastBackup = config[ConfigValues.LastBackup];
            var backup = new Loader.CutLogAutoBackup();
            backup.LoadConfig();
            Assert.True(DateTime.Now - backup.LastBackup < TimeSpan.FromMinutes(5));

            // A file already under today's name blocks a second copy. DoBackup still succeeds, but
            // neither the file nor LastBackup changes.
            File.WriteAllText(Path.Combine(folder, today), "made earlier today");
            Assert.True(new Loader.CutLogAutoBackup().DoBackup());
            Assert.Equal("made earlier today", File.ReadAllText(Path.Combine(folder, today)));
            Assert.Equal(lastBackup, new ConfigSQLite()[ConfigValues.LastBackup]);
        }

        [Fact]
        public void NetworkBackupRunsGbakAgainstTheServerAlias()
        {
            string folder = Host.TempFolder();
            legacyBackupConfig(folder);
            var config = new ConfigSQLite();
            config[ConfigValues.ConnectionServer] = "localhost:3050";
            config[ConfigValues.ConnectionDbAlias] = "quarotix";
            // The gbak.exe found first records its command line, then runs the stand-in
            string bin = Host.TempFolder();
            File.WriteAllText(Path.Combine(bin, "gbak.exe"), "#!/bin/sh\necho \"$@\" > \"$0.args\"\nexec gbak \"$@\"\n");
            Process.Start("chmod", "+x " + Path.Combine(bin, "gbak.exe")).WaitForExit();

            Assert.StartsWith("CutLogMain started", runLoader(bin));

            // The recorded command line must not carry the server password.
            Assert.DoesNotContain("masterkey", File.ReadAllText(Path.Combine(bin, "gbak.exe.args")));
            // The gbak output differs in size from the raw database file yet contains the alias,
            // showing the backup went through the server and not a file copy.
            byte[] backup = File.ReadAllBytes(Path.Combine(folder, today));
            Assert.NotEqual(new FileInfo(Path.Combine(Host.DataFolder, "quarotix.fdb")).Length, backup.Length);
            Assert.Contains("quarotix", System.Text.Encoding.ASCII.GetString(backup));
            Assert.NotNull(new ConfigSQLite()[ConfigValues.LastBackup]);
        }

        [Fact]
        public void RuntimeCheckNeedsRelease528040AndNamesAnOlderOne()
        {
            // checkFor48DotVersion is private and static in Loader.Program, so it is fetched by
            // reflection. Its message comes back through the out argument in args[0].
            var check = typeof(Loader.CutLogConfig).Assembly.GetType("Loader.Program").GetMethod("checkFor48DotVersion", BindingFlags.NonPublic | BindingFlags.Static);
            RegistryKey ndp = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\", true);
            object release = ndp.GetValue("Release");
            try
            {
                // Each tuple holds a Release value, the expected result and the expected message.
                // Only the first value is accepted, and the original Release is written back in
                // finally.
                foreach (var seen in new[] { Tuple.Create(528040, true, "4.8 or newer"), Tuple.Create(461808, false, "4.6 or newer"), Tuple.Create(378675, false, "4.5.1 or later"), Tuple.Create(1, false, "4.0 or older version detected") })
                {
                    ndp.SetValue("Release", seen.Item1, RegistryValueKind.DWord);
                    object[] args = { null };
                    Assert.Equal(seen.Item2, check.Invoke(null, args));
                    Assert.Equal(seen.Item3, args[0]);
                }
            }
            finally
            {
                ndp.SetValue("Release", release, RegistryValueKind.DWord);
                ndp.Flush();
            }
        }

        // Runs Loader.exe as a user starts it, with pathFirst ahead of the PATH when given
        private static string runLoader(string pathFirst = null)
        {
            // Runs under mono from the test's own folder with output redirected, so the caller
            // gets the text Loader.exe prints.
            var start = new ProcessStartInfo("mono", "Loader.exe") { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true };
            if (pathFirst != null)
            {
                // Prepending puts the given folder's gbak.exe ahead of any other on the PATH.
                // Entries are joined with ':', as on the host running mono.
                start.EnvironmentVariables["PATH"] = pathFirst + ":" + start.EnvironmentVariables["PATH"];
            }
            using (Process loader = Process.Start(start))
            {
                string output = loader.StandardOutput.ReadToEnd();
                loader.WaitForExit();
                // A nonzero exit code fails the calling test before any output is checked.
                Assert.Equal(0, loader.ExitCode);
                return output.Trim();
            }
        }

        [Fact]
        public void LoaderExeEndsByStartingCutLogMain()
        {
            // With no PATH change, the only output is the startup line naming the folder
            // Loader.exe ran from.
            Assert.Equal("CutLogMain started from " + AppDomain.CurrentDomain.BaseDirectory, runLoader());
        }
    }
}
