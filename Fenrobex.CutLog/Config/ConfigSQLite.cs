/*
 * Stores configuration values in a `config` table of an SQLite file, keyed by the integer value of
 * a ConfigValues member, with each value kept as Base64 of its UTF-8 bytes. The constructor
 * resolves the file path once, next to the quarotix.fdb found under the registry-listed
 * application data folders. Every read and write then opens its own connection to that path. The
 * indexer setter calls ParamExists first and picks insert or update, so writes through this class
 * keep one row per ID. Convert writes three settings through the indexer and then deletes the
 * given file, ignoring any failure to delete.
 */
using System;
using System.Data.SQLite;
using Microsoft.Win32;

namespace Fenrobex.CutLog.Config
{
    public class ConfigSQLite
    {
        /// <summary>
        /// Static, so each constructor call overwrites it with the last quarotix.fdb path it
        /// probed, shared by all instances.
        /// </summary>
        private static string databaseFnm;

        /// <summary>
        /// Field initializers run before the constructor body, so getConfigFullFileName still sees
        /// this bare name; the constructor then replaces it with the full path, or with null when
        /// no database is found.
        /// </summary>
        private string configFnm = "cutlog_config.db";

        public ConfigSQLite()
        {
            configFnm = getConfigFullFileName();
        }

        /// <summary>
        /// Each assignment goes through the indexer setter, so every setting costs its own
        /// existence check and write; the file named by fnm is deleted only if it exists.
        /// </summary>
        public void Convert(string connectionServer, string connectionDBAlias, bool modernUI, string fnm)
        {
            this[ConfigValues.ConnectionServer] = connectionServer;
            this[ConfigValues.ConnectionDbAlias] = connectionDBAlias;
            // Booleans are kept as the strings "1" and "0".
            this[ConfigValues.ModernUI] = modernUI ? "1" : "0";

            if (System.IO.File.Exists(fnm))
            {
                try
                {
                    System.IO.File.Delete(fnm);
                }
                catch (Exception)
                {
                    // Don't care
                }
            }
        }

        /// <summary>
        /// Looks for quarotix.fdb under the machine-wide application data folder ("Common AppData")
        /// first, then under the current user's ("AppData"); the config file is placed in the
        /// folder of the first one found. Returns null when neither exists.
        /// </summary>
        private string getConfigFullFileName()
        {
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders"))
            {
                databaseFnm = (string)reg.GetValue("Common AppData") + @"\Fenrobex\CutLog\quarotix.fdb";

                if (System.IO.File.Exists(databaseFnm))
                {
                    // configFnm still holds the bare default name here, so the config file lands
                    // in the same folder as the database that was found.
                    return (string)reg.GetValue("Common AppData") + @"\Fenrobex\CutLog\" + configFnm;
                }
            }

            using (RegistryKey reg = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders"))
            {
                databaseFnm = (string)reg.GetValue("AppData") + @"\Fenrobex\CutLog\quarotix.fdb";

                if (System.IO.File.Exists(databaseFnm))
                {
                    return (string)reg.GetValue("AppData") + @"\Fenrobex\CutLog\" + configFnm;
                }
            }
            // Reached when neither folder holds the database; the instance then keeps a null file
            // name.
            return null;
        }

        /// <summary>
        /// Returns true if at least one row has this ID, even when that row's value is NULL; the ID
        /// is sent as the enum's integer in text, so a member with value 3 is queried as "3".
        /// </summary>
        public bool ParamExists(ConfigValues configValue)
        {
            bool retval = false;

            using (SQLiteConnection cnn = new SQLiteConnection("DATASOURCE=" + configFnm))
            {
                cnn.Open();
                SQLiteCommand sql_cmd = cnn.CreateCommand();

                sql_cmd.CommandText = "select value from config where ID = @id";
                sql_cmd.Parameters.AddWithValue("@id", ((int)configValue).ToString());
                using (SQLiteDataReader reader = sql_cmd.ExecuteReader())
                {
                    // Any row sets the flag; its contents are never read.
                    while (reader.Read())
                    {
                        retval = true;
                    }
                }

                cnn.Close();
            }
            return retval;
        }

        /// <summary>
        /// The getter returns null when no row exists or the stored value is NULL; otherwise it
        /// Base64-decodes and reads UTF-8, so a stored "MQ==" comes back as "1".
        /// </summary>
        public string this[ConfigValues configValue]
        {
            get
            {
                string retval = null;
                using (SQLiteConnection cnn = new SQLiteConnection("DATASOURCE=" + configFnm))
                {
                    cnn.Open();
                    SQLiteCommand sql_cmd = cnn.CreateCommand();

                    sql_cmd.CommandText = "select value from config where ID = @id";
                    sql_cmd.Parameters.AddWithValue("@id", ((int)configValue).ToString());
                    using (SQLiteDataReader reader = sql_cmd.ExecuteReader())
                    {
                        // If several rows share the ID, the last one read wins.
                        while (reader.Read())
                        {
                            // Checking DBNull first keeps GetString from being called on a NULL
                            // column.
                            if (!(reader[0] is DBNull))
                            {
                                string configValueEncoded = reader.GetString(0);
                                if (configValueEncoded != null)
                                {
                                    // Convert.FromBase64String throws a FormatException if the
                                    // stored text is not valid Base64.
                                    retval = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(configValueEncoded));
                                }
                            }
                        }
                    }
                    cnn.Close();
                }
                return retval;
            }
            // Null writes an SQL NULL rather than an encoded empty string, so the getter returns
            // null for it instead of "".
            set
            {
                if (!ParamExists(configValue))
                {
                    using (SQLiteConnection cnn = new SQLiteConnection("DATASOURCE=" + configFnm))
                    {
                        cnn.Open();
                        SQLiteCommand sql_cmd = cnn.CreateCommand();

                        if (value != null)
                        {
                            sql_cmd.CommandText = "insert into config(ID, VALUE) values (@id, @value)";
                            sql_cmd.Parameters.AddWithValue("@id", (int)configValue);
                            sql_cmd.Parameters.AddWithValue("@value", System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value)));
                        }
                        else
                        {
                            // The ID comes from an enum cast to int, so only a number is formatted
                            // into the SQL text.
                            sql_cmd.CommandText = string.Format("insert into config(ID, VALUE) values ({0}, null)", (int)configValue);
                        }
                        sql_cmd.ExecuteNonQuery();
                        cnn.Close();
                    }
                }
                else
                {
                    using (SQLiteConnection cnn = new SQLiteConnection("DATASOURCE=" + configFnm))
                    {
                        cnn.Open();
                        SQLiteCommand sql_cmd = cnn.CreateCommand();

                        if (value != null)
                        {
                            sql_cmd.CommandText = "update config set value = @value   where  ID = @id";
                            sql_cmd.Parameters.AddWithValue("@value", System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value)));
                            sql_cmd.Parameters.AddWithValue("@id", (int)configValue);
                        }
                        else
                        {
                            // Same as the insert branch: a NULL value keeps the row, so
                            // ParamExists still reports it afterwards.
                            sql_cmd.CommandText = string.Format("update config set value = null  where  ID = {0}", (int)configValue);
                        }
                        sql_cmd.ExecuteNonQuery();
                        cnn.Close();
                    }
                }
            }
        }
    }
}
