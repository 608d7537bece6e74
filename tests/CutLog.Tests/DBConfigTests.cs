/*
 * Runs the configuration tool's DBTools against a live Firebird server and local files. It also
 * checks that the tool's CutLogConfig copy and the Loader's read and write the same settings. The
 * extern alias dbconfig keeps the two same-named Loader.CutLogConfig types apart.
 */
extern alias dbconfig;
using System.IO;
using CutLogDBConfig = dbconfig::CutLogDBConfig;
using Xunit;

namespace CutLog.Tests
{
    // CutLogDBConfig's DBTools on the Firebird server that stubs/windows-host.sh runs,
    // and its copy of the Loader's settings class.
    public class DBConfigTests
    {
        // As MainWindow.getConnectionString builds it for "localhost:3050" and an alias
        private static string remote(string alias)
        {
            return "XpoProvider=Firebird;DataSource=localhost;User=sysdba;Password=masterkey;Database=" + alias + ";ServerType=Default;Charset=NONE;Port=3050";
        }

        [Fact]
        public void TestConnectionReachesTheServerAlias()
        {
            // DBCheck answers false for an alias the server does not know, instead of throwing.
            Assert.True(new CutLogDBConfig.DBTools().DBCheck(remote("quarotix")));
            Assert.False(new CutLogDBConfig.DBTools().DBCheck(remote("nosuchalias")));
        }

        [Fact]
        public void RestoreAcceptsOnlyAFirebirdDatabaseFile()
        {
            string folder = Host.TempFolder();
            string database = Path.Combine(folder, "copy.fdb");
            File.Copy(Path.Combine(Host.DataFolder, "quarotix.fdb"), database);
            string text = Path.Combine(folder, "text.cbk");
            File.WriteAllText(text, "no database");

            // A copied database file is accepted, while a plain text file is refused.
            Assert.True(new CutLogDBConfig.DBTools().CheckLocalDB(database));
            Assert.False(new CutLogDBConfig.DBTools().CheckLocalDB(text));
        }

        [Fact]
        public void BothCopiesOfCutLogConfigShareTheSettings()
        {
            // The reset is done here because this class has no constructor that does it. Saving
            // from one copy and loading in the other, in both directions and including nulls and
            // false, shows the two share one store.
            Host.ResetConfig();
            var loader = new Loader.CutLogConfig { ConnectionServer = "localhost:3050", ConnectionDbAlias = "quarotix", ModernUI = true };
            loader.SaveConfig();
            var tool = new dbconfig::Loader.CutLogConfig();
            tool.LoadConfig();
            Assert.Equal(new object[] { "localhost:3050", "quarotix", true }, new object[] { tool.ConnectionServer, tool.ConnectionDbAlias, tool.ModernUI });

            tool.ConnectionServer = null;
            tool.ConnectionDbAlias = null;
            tool.ModernUI = false;
            tool.SaveConfig();
            loader.LoadConfig();
            Assert.Equal(new object[] { null, null, false }, new object[] { loader.ConnectionServer, loader.ConnectionDbAlias, loader.ModernUI });
        }
    }
}
