namespace Fenrobex.CutLog.Config
{
    /// <summary>
    /// IDs of the settings kept in table config. Key and DBKey, the names the Loader and
    /// CutLogDBConfig give the key, are the same stored setting.
    /// </summary>
    public enum ConfigValues
    {
        ConnectionServer = 1,
        ConnectionDbAlias = 2,
        ModernUI = 3,
        Key = 4,
        DBKey = Key,
        AutoBackup = 5,
        BackupFolder = 6,
        BackupLastCount = 7,
        LastBackup = 8,
    }
}
