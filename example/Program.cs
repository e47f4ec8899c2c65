/*
 * Runs each eDummy.Common helper once on command-line input and prints what it gives. It covers an
 * AES round trip, MD5 of the text and of a file, the named adapter's MAC in both forms and its
 * IPv4 address, a shell command with streamed output, a service restart and a clock set. It ends
 * with a MessagePack round trip of DummySetting. It returns 2 when fewer than six arguments are
 * given, else 0.
 */
using System;
using System.Text;
using MessagePack;
using eDummy.Common;

// Usage: example TEXT FILE ADAPTER COMMAND SERVICE "yyyy-MM-dd HH:mm:ss"  (with stubs/ first on PATH)
if (args.Length < 6)
{
    Console.Error.WriteLine("usage: example TEXT FILE ADAPTER COMMAND SERVICE TIME");
    return 2;
}

var encrypted = AesHelper.EncryptString(Encoding.UTF8.GetBytes(args[0]));
Console.WriteLine("encrypted: " + Convert.ToBase64String(encrypted));
Console.WriteLine("decrypted: " + Encoding.UTF8.GetString(AesHelper.DecryptBytes(encrypted)));
Console.WriteLine("MD5 of text: " + AesHelper.MD5(args[0]));
Console.WriteLine("MD5 of file: " + DummyHelper.GetFileMD5(args[1]));

Console.WriteLine("MAC: " + DummyHelper.GetMacAddressString(args[2]) + " / " + DummyHelper.GetMacAddressString(args[2], true));
Console.WriteLine("IPv4: " + DummyHelper.GetIpAddress(args[2]));

// The handlers must be set before ExecuteCommand runs, and they drop events whose Data is null.
BashHelper.DataRecieveHandler = (e, token) => { if (e.Data != null) Console.WriteLine("out: " + e.Data); };
BashHelper.ErrorRecieveHandler = (e, token) => { if (e.Data != null) Console.WriteLine("err: " + e.Data); };
Console.WriteLine("exit code: " + await BashHelper.ExecuteCommand(args[3], Guid.NewGuid()));

BashHelper.RestartService(args[4]);
Console.WriteLine("clock after set: " + DummyHelper.SetSystemTime(DateTime.Parse(args[5])));

// Only ID and ServiceName are set, so the printed ServerPort is whatever default DummySetting
// carries through the round trip.
var bytes = MessagePackSerializer.Serialize(new DummySetting { ID = args[0], ServiceName = args[4] });
var setting = MessagePackSerializer.Deserialize<DummySetting>(bytes);
Console.WriteLine($"setting ({bytes.Length} bytes): ID={setting.ID} ServiceName={setting.ServiceName} ServerPort={setting.ServerPort}");
return 0;
