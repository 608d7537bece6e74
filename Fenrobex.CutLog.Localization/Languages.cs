/*
 * Lists the supported language ids and defines a record holding one language's id, currency,
 * display name and code.
 */
namespace Fenrobex.CutLog.Localization
{
    /// <summary>
    /// Languages that we support
    /// </summary>
    public enum LanguageCodes {
        English = 1, Slovak = 2, Chinese_Simplified = 3, Croatian = 4, Dutch = 5,
        French = 6, Polish = 7, Russian = 8, Spanish = 9, Turkish = 10, Ukrainian = 11,
    }

    /// <summary>
    /// Each instance holds one Language table row, and its Code is a culture name matched against
    /// the selected UI language.
    /// </summary>
    public class Languages
    {
        public LanguageCodes LanguageCode { get; set; }
        public string Currency { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
