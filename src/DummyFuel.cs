/*
 * Reads the MAC and IPv4 address of a network adapter chosen by its Description, sets the system
 * clock through BashHelper, and hashes files with MD5. DummySetting carries a set of configuration
 * values as a MessagePack object, with defaults for ports, paths, service name and heartbeat. Its
 * integer keys fix each field's position in serialized data. ConfigKey supplies string names for
 * configuration entries.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using MessagePack;

namespace eDummy.Common
{
    public class DummyHelper
    {
        #region Network

        public static string GetMacAddressString(string adapter = "eth0", bool colon = false)
        {
            var sb = new StringBuilder();
            // When no adapter matches, PhysicalAddress.None has no bytes, and the result is an
            // empty string.
            var bytes = GetMacAddress(adapter).GetAddressBytes();
            foreach (var addressByte in bytes)
            {
                sb.Append(addressByte.ToString("X2"));
                if (colon)
                    sb.Append(':');
            }
            // With colon set, bytes 00 1A 2B 3C 4D 5E build "00:1A:2B:3C:4D:5E:" and the trailing
            // colon is trimmed; without colon they give "001A2B3C4D5E".
            return sb.ToString().TrimEnd(':');
        }

        public static PhysicalAddress GetMacAddress(string adapter = "eth0")
        {
            var address = PhysicalAddress.None;

            var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (networkInterfaces == null || networkInterfaces.Length == 0)
                return address;

            // Matches on Description rather than Name, and the first interface with that
            // description is used.
            foreach (var networkInterface in networkInterfaces)
                if (networkInterface.Description == adapter)
                    return networkInterface.GetPhysicalAddress();

            return address;
        }

        public static IPAddress GetIpAddress(string adapter = "eth0")
        {
            var ipAddress = IPAddress.None;
            var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (networkInterfaces == null || networkInterfaces.Length == 0)
                return ipAddress;

            foreach (var networkInterface in networkInterfaces)
            {
                if (networkInterface.Description == adapter)
                    foreach (var unicastIPAddressInformation in networkInterface.GetIPProperties().UnicastAddresses)
                        if (unicastIPAddressInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            return unicastIPAddressInformation.Address;
                        }
            }

            return ipAddress;
        }

        public static DateTime SetSystemTime(DateTime dateTime)
        {
            // Invariant culture keeps the yyyy-MM-dd HH:mm:ss digits and separators fixed whatever
            // the system culture is. Wait blocks until date finishes.
            BashHelper.ExecuteCommand("date -s '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "'").Wait();
            // The clock is read after the command has run, so the caller sees the time the system
            // actually holds, which equals the requested time only if date succeeded.
            return System.DateTime.Now;
        }

        #endregion
        #region File

        public static string GetFileMD5(string filePath)
        {
            // A missing file yields an empty string instead of an exception.
            if (!File.Exists(filePath))
                return "";

            // FileShare.Read lets other readers open the file while it is being hashed.
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                {
                    // Unlike AesHelper.MD5, the dashes stay. The 16 hash bytes give 32 hex digits
                    // plus 15 dashes, 47 characters in total.
                    var md5String = BitConverter.ToString(md5.ComputeHash(fs));
                    md5.Clear();
                    fs.Close();
                    return md5String;
                }
            }
        }

        #endregion
    }


    /// <summary>
    /// MessagePack serializes this class by its integer Key indexes. Renaming a property keeps
    /// existing data readable, but changing or reusing a number breaks data written earlier.
    /// </summary>
    [MessagePackObject]
    public class DummySetting
    {
        [Key(0)]
        public string ID { get; set; } = string.Empty;
        [Key(1)]
        public string Group { get; set; } = string.Empty;
        [Key(2)]
        public string Firmware { get; set; } = string.Empty;
        /// <summary>
        /// The only string property without a default, so it stays null until it is set.
        /// </summary>
        [Key(3)]
        public string ServerIP { get; set; }
        [Key(4)]
        public int ServerPort { get; set; } = 9071;
        [Key(5)]
        public int ProxyPort { get; set; } = 9072;
        [Key(6)]
        public bool AutoIP { get; set; } = true;
        [Key(7)]
        public string LocalIP { get; set; } = "";
        [Key(8)]
        public string SubnetMask { get; set; } = "";
        [Key(9)]
        public string Gateway { get; set; } = "";
        [Key(10)]
        public string DNS1 { get; set; } = "";
        [Key(11)]
        public string DNS2 { get; set; } = "";
        [Key(12)]
        public string ServiceName { get; set; } = "estation";
        [Key(13)]
        public string AppPath { get; set; } = "/home/root/eStation/";
        [Key(14)]
        public string UpdatePath { get; set; } = "/home/root/update/";
        [Key(15)]
        public string BackupPath { get; set; } = "/home/root/backup/";
        [Key(16)]
        public string LogPath { get; set; } = "/home/root/logs/";
        [Key(17)]
        public int CleanDays { get; set; } = 30;
        [Key(18)]
        public bool AutoHeartbeat { get; set; } = true;
        [Key(19)]
        public int HeartbeatSpeed { get; set; } = 60;
        [Key(20)]
        public string Encoding { get; set; } = "ascii";
        [Key(21)]
        public DateTime LastConfig { get; set; } = DateTime.MinValue;
    }

    /// <summary>
    /// Each value equals its field name, so lookups by these keys use the same spelling as the
    /// properties they refer to.
    /// </summary>
    public static class ConfigKey
    {
        public static readonly string ServerIP = "ServerIP";
        public static readonly string ServerPort = "ServerPort";
        public static readonly string ShopCode = "ShopCode";
        public static readonly string ID = "ID";
        public static readonly string IPType = "IPType";
        public static readonly string IP = "IP";
        public static readonly string IPFrom = "IPFrom";
        public static readonly string IPTo = "IPTo";
        public static readonly string Subnet = "Subnet";
        public static readonly string Gateway = "Gateway";
        public static readonly string DNS1 = "DNS1";
        public static readonly string DNS2 = "DNS2";
    }
}
