using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Threading;

using System.Data;
using System.Data.SQLite;
using NLog;

namespace Fenrobex.CutLog.Localization
{
    /// <summary>
    /// Here is the text that replaces the actual text 
    /// </summary>
    public sealed class StringTranslation
    {
        /// <summary>
        /// Set to true to see the translate Strings with the id
        /// </summary>
        public static bool ShowTranslateID = false;

        /// <summary>
        /// Set to true to replace all Timber with Lumber and reverse.
        /// </summary>
        public static bool ReplaceTimberToLumber { get; set; } = false;

        /**
         * Path of the translation database
         */
        private static String dbName;

        private static StringTranslation instance;

        /**
         * Get the singleton instance of the StringTranslation class
         */
        public static StringTranslation GetInstance()
        {
            // Not thread-safe by itself, and all state is static, so every instance reads the same
            // tables.
            if (instance == null)
            {
                instance = new StringTranslation();
            }
            return instance;
        }

        private StringTranslation()
        {
        }

        /** 
         * unique InternalStringId > translated text
         */
        private static Dictionary<int, string> rsStrings;

        /** 
         * Default values for translations
         */
        private static readonly List<StringData> StringDatas = new List<StringData>();

        /**
         * language codes and names
         */
        private static List<Languages> LanguageData = new List<Languages>();

        // set when the translations have been loaded
        static bool translate = false;

        /// <summary>
        /// If anything here throws, the error is swallowed and translate stays false, so every
        /// lookup returns null.
        /// </summary>
        static StringTranslation()
        {
            try
            {

                // initializes only when Entry Assembly is executing... usually not in Form Designer
                // check if this code is being executed in the context of this application
                if (Assembly.GetEntryAssembly() == null)
                {
                    // With no entry assembly, dbName and rsStrings stay null and translate stays
                    // false.
                    return;
                }

                // The database is expected next to the executable.
                dbName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CutLogTran.db");

                rsStrings = new Dictionary<int, string>();
                LanguageData.Clear();
                using (SQLiteConnection conn = new SQLiteConnection("DATASOURCE=" + dbName))
                {
                    conn.Open();

                    var cmd1 = conn.CreateCommand();
                    cmd1.CommandText = "select Id,Currency, Name,Code from Language";

                    using (var reader = cmd1.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!(reader[0] is System.DBNull))
                            {
                                // The cast keeps an id that the enum has no member for as a bare
                                // number.
                                LanguageCodes id = (LanguageCodes)reader.GetInt32(0);
                                string currency = reader.GetString(1);
                                string name = reader.GetString(2);
                                string code = reader.GetString(3);
                                LanguageData.Add(new Languages { LanguageCode = id, Name = name, Code = code, Currency = currency });
                            }
                        }
                        // This replaces the list with a new one sorted by display name, so the
                        // list from GetLanguageList is rebuilt only here.
                        LanguageData = LanguageData.OrderBy(a => a.Name).ToList();
                    }
                }


                LoadStrings();

                translate = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reloads the texts for uiLanguage. Call it again after changing ReplaceTimberToLumber,
        /// since the swap is applied only at load time.
        /// </summary>
        public static void LoadStrings()
        {
            using (SQLiteConnection conn = new SQLiteConnection("DATASOURCE=" + dbName))
            {
                // Stays English when uiLanguage has no row in Language. If several rows match, the
                // last one read wins.
                LanguageCodes languageCode = LanguageCodes.English;
                conn.Open();
                var cmd1 = conn.CreateCommand();
                cmd1.CommandText = "select id from Language where Code = @code";
                cmd1.Parameters.AddWithValue("@code", uiLanguage);

                using (var reader = cmd1.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (!(reader[0] is System.DBNull))
                        {
                            languageCode = (LanguageCodes)reader.GetInt32(0);
                        }
                    }
                }

                StringDatas.Clear();
                // English is always loaded first. The chosen language is appended after it, so it
                // overwrites English for shared ids and missing ids keep the English text.
                loadStringsFromDB(conn, LanguageCodes.English);

                if (languageCode != LanguageCodes.English)
                {
                    loadStringsFromDB(conn, languageCode);
                }

                rsStrings.Clear();

                foreach (var item in StringDatas)
                {
                    // Text with id 2439 is kept unchanged. Every other text is swapped one way or
                    // the other, so "Lumber" becomes "Timber" whenever the flag is false.
                    if (item.Code != 2439)
                        rsStrings[item.Code] = ReplaceTimberToLumber ? replaceTimberToLumber(item.Text) : replaceLumberToTimber(item.Text);
                    else
                        rsStrings[item.Code] = item.Text;
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Case-sensitive: only "Timber" and "timber" change, and "TIMBER" is left as it is.
        /// </summary>
        private static Func<string, string> replaceTimberToLumber = (inStr) => inStr.Replace("Timber", "Lumber").Replace("timber", "lumber");
        private static Func<string, string> replaceLumberToTimber = (inStr) => inStr.Replace("Lumber", "Timber").Replace("lumber", "timber");

        /// <summary>
        /// Gets the installed languages
        /// </summary>
        /// <returns>List of languages installed</returns>
        public static List<Languages> GetLanguageList()
        {
            // Returns the shared list itself, so changes by a caller are seen everywhere.
            return LanguageData;
        }


        private static void loadStringsFromDB(SQLiteConnection conn, LanguageCodes uiLanguage)
        {
            var cmd = conn.CreateCommand();
            // The enum is written as its integer, so no quoting or parameter is needed.
            cmd.CommandText = $"select Language_id, Code, Text from StringData where Language_id = {(int)uiLanguage}";
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (!(reader[0] is System.DBNull))
                    {
                        LanguageCodes id = (LanguageCodes)reader.GetInt32(0);
                        int code = reader.GetInt32(1);
                        string text = reader.GetString(2);
                        StringDatas.Add(new StringData { LanguageCode = id, Code = code, Text = text });
                    }
                }
            }
        }


        /**
         * Indexer implementation 
         */
        public String this[string stringID]
        {
            get
            {
                return GetString(stringID);
            }
        }

        /**
        * Indexer implementation 
        */
        public String this[int stringID]
        {
            get
            {
                return GetString(stringID);
            }
        }


        /**
         * String lookup method... 
         */
        public static string GetString(string id)
        {
            if (!translate)
                return null;
            string str = null;
            int code = 0;
            // A non-numeric id gives null.
            if (int.TryParse(id, out code))
            {
                if (rsStrings.ContainsKey(code))
                {
                    str = rsStrings[code];
                }
            }
            // With ShowTranslateID, a missing text shows as "id:", because null concatenates as
            // empty.
            return ShowTranslateID == false ? str : id + ":" +  str;
        }

        /**
         * String lookup method... 
         */
        public static string GetString(int id)
        {
            if (!translate)
                return null;
            string str = null;
            if (rsStrings.ContainsKey(id))
            {
                str = rsStrings[id];
            }
            return ShowTranslateID == false ? str : string.Format("{0}:{1}", id, str);
        }

        private static string uiLanguage = "en-GB";

        public static void SetLanguage(string cultureName)
        {

            // uiLanguage is set after the culture is built. An unknown name makes new CultureInfo
            // throw, and the language, culture and strings then stay as they were.
            CultureInfo newCulture = new CultureInfo(cultureName);
            uiLanguage = cultureName;// "fi-FI"; or "en-GB" etc

            //Set Culture and UICulture for current running thread 
            System.Threading.Thread.CurrentThread.CurrentCulture = newCulture;
            // Only the calling thread's culture changes.
            System.Threading.Thread.CurrentThread.CurrentUICulture = newCulture;

            LoadStrings();

        }
    }

    /// <summary>
    /// Defines what a single default string looks like. This information comes from sqlite file.
    /// </summary>
    class StringData
    {
        /// <summary>
        /// Language code for this entry
        /// </summary>
        public LanguageCodes LanguageCode { get; set; }
        /// <summary>
        /// Localization (translation) ID that is used to find this string
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// The translation text in current UI language
        /// </summary>
        public string Text { get; set; }
    }
}
