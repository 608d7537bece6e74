// Stand-in for DevExpress XPO (not served by any registry): only the members that
// CutLogDBConfig's DBTools calls. It maps no objects; a data layer is a Firebird connection made
// by FirebirdSql.Data.FirebirdClient from the XPO connection string, whose keys it accepts as
// they are. The data layer holds its one connection itself, as XPO's does, so FirebirdClient's
// pool is off: a pooled remote connection still open at exit hangs a process that has also
// loaded the embedded engine.
using System;
using System.Data;
using DevExpress.Xpo.DB;
using FirebirdSql.Data.FirebirdClient;

namespace DevExpress.Xpo.DB
{
    public enum AutoCreateOption
    {
        SchemaAlreadyExists
    }
}

namespace DevExpress.Xpo
{
    public interface IDataLayer
    {
        IDbConnection Connection { get; }
    }

    public static class XpoDefault
    {
        public static IDataLayer DataLayer { get; set; }

        public static IDataLayer GetDataLayer(string connectionString, AutoCreateOption autoCreateOption)
        {
            return new FirebirdDataLayer(new FbConnection(connectionString + ";Pooling=false"));
        }

        private class FirebirdDataLayer : IDataLayer
        {
            public FirebirdDataLayer(IDbConnection connection)
            {
                Connection = connection;
            }

            public IDbConnection Connection { get; }
        }
    }

    public class UnitOfWork : IDisposable
    {
        private readonly IDataLayer dataLayer;

        public UnitOfWork(IDataLayer layer)
        {
            dataLayer = layer;
        }

        public void Connect()
        {
            dataLayer.Connection.Open();
        }

        public void Disconnect()
        {
            dataLayer.Connection.Close();
        }

        public void Dispose()
        {
        }
    }
}
