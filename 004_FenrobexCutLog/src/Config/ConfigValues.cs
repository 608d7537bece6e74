namespace Fenrobex.CutLog.Config
{
    /// <summary>
    /// IDs of the settings kept in table config. The callers name some settings in more than one
    /// way; members that share a value are the same stored setting.
    /// </summary>
    public enum ConfigValues
    {
        ConnectionServer = 1,
        Server = ConnectionServer,
        DBConnectionString1 = ConnectionServer,
        ConnectionDbAlias = 2,
        DatabaseAlias = ConnectionDbAlias,
        DBConnectionString2 = ConnectionDbAlias,
        ModernUI = 3,
        IsModernUI = ModernUI,
        Key = 4,
        DBKey = Key,
        AutoBackup = 5,
        BackupFolder = 6,
        BackupLastCount = 7,
        LastBackup = 8,
    }
}
