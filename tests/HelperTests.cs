/*
 * Checks the helpers that need no process: the AES round trip, both MD5 formats, adapter lookup by
 * name, and the MessagePack round trip of DummySetting with its defaults. The adapter tests assume
 * a loopback adapter named "lo".
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using MessagePack;
using Xunit;

namespace eDummy.Common.Tests
{
    public class HelperTests
    {
        [Fact]
        public void DecryptBytesGivesBackWhatEncryptStringEncrypted()
        {
            var clear = Encoding.UTF8.GetBytes("device payload");
            var encrypted = AesHelper.EncryptString(clear);

            // The ciphertext must differ from the input, and decrypting must give back the exact
            // bytes.
            Assert.NotEqual(clear, encrypted);
            Assert.Equal(clear, AesHelper.DecryptBytes(encrypted));
        }

        [Fact]
        public void MD5IsUpperCaseHexWithoutDashes()
        {
            // The expected value is the MD5 digest of "abc", written as 32 uppercase hex digits.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", AesHelper.MD5("abc"));
        }

        [Fact]
        public void GetFileMD5HashesTheFileOrGivesEmptyWhenMissing()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "abc");
            try
            {
                // This is the same digest as the MD5 test, but written as dash-separated byte
                // pairs in the layout BitConverter.ToString gives.
                Assert.Equal("90-01-50-98-3C-D2-4F-B0-D6-96-3F-7D-28-E1-7F-72", DummyHelper.GetFileMD5(path));
            }
            finally
            {
                File.Delete(path);
            }
            // Once the file is deleted, an empty string comes back instead of an exception.
            Assert.Equal("", DummyHelper.GetFileMD5(path));
        }

        [Fact]
        public void NetworkHelpersFindTheNamedAdapter()
        {
            // The loopback adapter's MAC is six zero bytes, which gives twelve zeros plain or six
            // colon-separated pairs.
            Assert.Equal(new byte[6], DummyHelper.GetMacAddress("lo").GetAddressBytes());
            Assert.Equal("000000000000", DummyHelper.GetMacAddressString("lo"));
            Assert.Equal("00:00:00:00:00:00", DummyHelper.GetMacAddressString("lo", true));
            Assert.Equal(IPAddress.Loopback, DummyHelper.GetIpAddress("lo"));
        }

        [Fact]
        public void NetworkHelpersGiveNoneForAMissingAdapter()
        {
            // A missing adapter gives sentinel values (PhysicalAddress.None, "" and
            // IPAddress.None) rather than null or an exception.
            Assert.Equal(PhysicalAddress.None, DummyHelper.GetMacAddress("no-such-adapter"));
            Assert.Equal("", DummyHelper.GetMacAddressString("no-such-adapter", true));
            Assert.Equal(IPAddress.None, DummyHelper.GetIpAddress("no-such-adapter"));
        }

        [Fact]
        public void DummySettingSurvivesMessagePack()
        {
            // LastConfig has kind Utc, so it reads back equal under MessagePack's default DateTime
            // format, which stores UTC.
            var setting = new DummySetting { ID = "D-01", ServerIP = "127.0.0.1", ServerPort = 9000, AutoIP = false, LastConfig = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc) };

            var read = MessagePackSerializer.Deserialize<DummySetting>(MessagePackSerializer.Serialize(setting));

            Assert.Equal(("D-01", "127.0.0.1", 9000, false, setting.LastConfig), (read.ID, read.ServerIP, read.ServerPort, read.AutoIP, read.LastConfig));
            // These fields are never set, so this checks that their defaults survive the round
            // trip unchanged.
            Assert.Equal((9072, "estation", "/home/root/eStation/", 30, "ascii"), (read.ProxyPort, read.ServiceName, read.AppPath, read.CleanDays, read.Encoding));
        }
    }
}
