/*
 * Checks whether a Firebird database can be opened through XPO, from a connection string or from a
 * local file opened in embedded mode. As a side effect, each check replaces the process-wide
 * default XPO data layer.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.DB;

namespace CutLogDBConfig
{
    public class DBTools
    {
        public bool DBCheck(string connectionStringXPO)
        {
            try
            {
                XpoDefault.DataLayer = XpoDefault.GetDataLayer(connectionStringXPO, AutoCreateOption.SchemaAlreadyExists);
                using (UnitOfWork uow = new UnitOfWork(XpoDefault.DataLayer))
                {
                    uow.Connect();
                    uow.Disconnect();
                }
                XpoDefault.DataLayer.Connection.Close();
            }
            catch
            {
                // Any failure, such as a bad string, an unreachable server or a file that is not a
                // database, yields false rather than an exception.
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// ServerType=Embedded opens the file in-process, so no Firebird server has to run for this
        /// check.
        /// </summary>
        public bool CheckLocalDB(string dbPath)
        {           
            string connectionStringXPO = "XpoProvider=Firebird;DataSource=localhost;User=sysdba;Password=masterkey;Database="+dbPath+";ServerType=Embedded;Charset=NONE";

            return DBCheck(connectionStringXPO);
        }
    }
}
