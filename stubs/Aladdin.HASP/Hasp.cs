// Stand-in for the Aladdin HASP licence dongle API (a device and a licence check, not rebuilt).
// No key is attached on this machine, ever: every call answers KeyNotFound, and nothing here
// (setting, start or test) can attach one.
namespace Aladdin.HASP
{
    public enum HaspStatus
    {
        StatusOk = 0,
        KeyNotFound = 7
    }

    public class HaspFeature
    {
        public static HaspFeature Default { get; } = new HaspFeature();
    }

    public class Hasp
    {
        public Hasp(HaspFeature feature)
        {
        }

        public HaspStatus Login(string vendorCode)
        {
            return HaspStatus.KeyNotFound;
        }

        public HaspStatus Logout()
        {
            return HaspStatus.KeyNotFound;
        }

        public HaspFile GetFile(int fileId)
        {
            return new HaspFile();
        }
    }

    public class HaspFile
    {
        public HaspStatus Write(byte[] buffer, int offset, int length)
        {
            return HaspStatus.KeyNotFound;
        }

        public HaspStatus Read(byte[] buffer, int offset, int length)
        {
            return HaspStatus.KeyNotFound;
        }

        public HaspStatus FileSize(ref int size)
        {
            return HaspStatus.KeyNotFound;
        }
    }
}
