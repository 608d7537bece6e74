/*
 * Calls every HASPHelperClass operation and checks that each reports failure: false results, null
 * or -1 out values, and a LastStatus other than StatusOk.
 */
using Aladdin.HASP;
using Fenrobex.HASP;
using Xunit;

namespace CutLog.Tests
{
    // With no licence key attached, every call answers its failure.
    public class HASPHelperClassTests
    {
        [Fact]
        public void EveryCallFailsWithoutAKey()
        {
            var helper = new HASPHelperClass("vendor code");
            Assert.False(helper.CheckHLKey());
            Assert.NotEqual(HaspStatus.StatusOk, helper.LastStatus);

            Assert.False(helper.ReadBytesFromKey(1, out byte[] bytes));
            Assert.Null(bytes);
            Assert.False(helper.ReadStringFromKey(1, out string text));
            Assert.Null(text);
            Assert.False(helper.WriteStringToKey(1, "text"));
            Assert.False(helper.WriteBytesToKey(1, new byte[] { 1 }));
            Assert.False(helper.GetFileSize(1, out int size));
            Assert.Equal(-1, size);
            Assert.NotEqual(HaspStatus.StatusOk, helper.LastStatus);

            // Writing a setting is accepted without a key, yet a fresh instance still reads null
            // once the value has been cleared.
            Assert.Null(helper["Language"]);
            helper["Language"] = "nl-NL";
            helper["Language"] = null;
            Assert.Null(new HASPHelperClass("vendor code")["Language"]);
        }
    }
}
