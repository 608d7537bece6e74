/*
 * Tests StringTranslation and Translator against the CutLogTran.db file beside the test binaries.
 * A static initializer first rewrites a fixed set of rows in that file. StringTranslation keeps
 * its language, flags and texts in static state that all the tests share, so each test instance
 * puts back the flags, the "en-GB" language and the thread cultures when it is disposed.
 */
using System;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Fenrobex.CutLog.Localization;
using Xunit;

namespace CutLog.Tests
{
    // Texts from the CutLogTran.db that the build put beside the executables, with
    // texts that these tests add before StringTranslation first loads it.
    public class TranslationTests : IDisposable
    {
        /// <summary>
        /// A static field initializer, so addTexts runs once, before the first instance of this
        /// class is built.
        /// </summary>
        private static readonly bool added = addTexts();
        /// <summary>
        /// Kept at construction so that Dispose can put back the culture, which SetLanguage
        /// changes.
        /// </summary>
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;

        private static bool addTexts()
        {
            using (var cnn = new SQLiteConnection("DATASOURCE=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CutLogTran.db")))
            {
                cnn.Open();
                var cmd = cnn.CreateCommand();
                // The rows are deleted before they are inserted, so a second run does not insert
                // duplicates. Language 5 gets only code 11, which lets the tests show what happens
                // when a code is missing from that language.
                cmd.CommandText = "delete from StringData where Code in (11, 12, 13, 2439); delete from Language where Id = 5;" +
                    "insert into Language values (5, 'EUR', 'Dutch', 'nl-NL');" +
                    "insert into StringData values (1, 11, 'Timber length'), (1, 12, 'Board'), (1, 13, 'Lumber pile'), (1, 2439, 'Timber or Lumber'), (5, 11, 'Lengte hout');";
                cmd.ExecuteNonQuery();
            }
            return true;
        }

        public TranslationTests()
        {
            // Reading the field here makes sure the texts have been added before any test body
            // runs.
            Assert.True(added);
        }

        /// <summary>
        /// xUnit disposes each test instance, so the shared static state goes back to its defaults
        /// between tests.
        /// </summary>
        public void Dispose()
        {
            StringTranslation.ShowTranslateID = false;
            StringTranslation.ReplaceTimberToLumber = false;
            StringTranslation.SetLanguage("en-GB");
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
        }

        [Fact]
        public void LanguagesAreListedByName()
        {
            // The list is sorted by name, so Dutch comes first.
            Assert.Equal(new[] { "Dutch", "English" }, StringTranslation.GetLanguageList().Select(l => l.Name));
            Assert.Equal(LanguageCodes.Dutch, StringTranslation.GetLanguageList()[0].LanguageCode);
        }

        [Fact]
        public void TextsAreFoundByIdWithEnglishAsFallback()
        {
            StringTranslation rs = StringTranslation.GetInstance();
            // A number, a numeric string and both indexers must all give the same text.
            Assert.Equal(new[] { "Board", "Board", "Board", "Timber length" }, new[] { StringTranslation.GetString(12), StringTranslation.GetString("12"), rs[12], rs["11"] });
            // An unknown code and a non-numeric id both give null.
            Assert.Null(StringTranslation.GetString(99));
            Assert.Null(StringTranslation.GetString("x2"));

            StringTranslation.SetLanguage("nl-NL");
            Assert.Equal("Lengte hout", StringTranslation.GetString(11));
            // Dutch has no row for code 12, so the text from language 1 is expected.
            Assert.Equal("Board", StringTranslation.GetString(12));
            Assert.Equal("nl-NL", Thread.CurrentThread.CurrentUICulture.Name);
        }

        [Fact]
        public void TimberAndLumberSwapExceptText2439()
        {
            // With the flag off, the stored "Lumber pile" is expected back as "Timber pile". Code
            // 2439 is left as it is.
            Assert.Equal(new[] { "Timber length", "Timber pile", "Timber or Lumber" }, new[] { StringTranslation.GetString(11), StringTranslation.GetString(13), StringTranslation.GetString(2439) });
            StringTranslation.ReplaceTimberToLumber = true;
            // The swap is expected only after the texts are loaded again.
            StringTranslation.LoadStrings();
            Assert.Equal(new[] { "Lumber length", "Lumber pile", "Timber or Lumber" }, new[] { StringTranslation.GetString(11), StringTranslation.GetString(13), StringTranslation.GetString(2439) });
        }

        [Fact]
        public void ShowTranslateIdPutsTheIdInFront()
        {
            StringTranslation.ShowTranslateID = true;
            // The id prefix is added even when there is no text, and even for a non-numeric id.
            Assert.Equal(new[] { "12:Board", "12:Board", "99:", "x:" }, new[] { StringTranslation.GetString(12), StringTranslation.GetString("12"), StringTranslation.GetString(99), StringTranslation.GetString("x") });
        }

        [Fact]
        public void TranslatorSetsControlTextsByTheTagRules()
        {
            var translator = new Translator();
            var plain = new Label { Text = "?" };
            var kept = new Label { Text = "?", Tag = "@kept" };
            var pattern = new Label { Text = "?", Tag = "$(@)" };
            var suffix = new Label { Text = "?", Tag = "[m]" };
            var missing = new Label { Text = "unchanged" };
            var removed = new Label { Text = "?" };
            foreach (var control in new[] { plain, kept, pattern, suffix, removed })
            {
                translator.SetResourceTextID(control, "11");
            }
            translator.SetResourceTextID(missing, "77");
            translator.SetResourceTextID(removed, "");

            translator.TranslateAll();

            // The "$(@)" tag puts the text inside the parentheses, "[m]" is added after the text,
            // an unknown id leaves the text alone, and an empty id removes the registration.
            Assert.Equal(new[] { "Timber length", "Timber length", "(Timber length)", "Timber length [m]", "unchanged", "?" }, new[] { plain, kept, pattern, suffix, missing, removed }.Select(c => c.Text));
            // The id is expected to be stored padded to four digits.
            Assert.Equal("0077", translator.GetResourceTextID(missing));
            Assert.Null(translator.GetResourceTextID(removed));
            Assert.Equal("Board", translator[12]);
            Assert.True(translator.CanExtend(plain));
            // A Label can be extended, but a plain string cannot.
            Assert.False(translator.CanExtend("text"));
        }
    }
}
