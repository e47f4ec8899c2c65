/*
 * Runs shell commands through /bin/bash -c, either streaming output to static callbacks or
 * collecting it as a string, and restarts a systemd unit. ExecuteCommand passes each stdout or
 * stderr line to DataRecieveHandler or ErrorRecieveHandler, together with the caller's token.
 * RestartService validates the unit name and then goes through that same path.
 * ExecuteCommandWithReturn is synchronous and does not use the handlers.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Serilog;

namespace eDummy.Common
{
    public class BashHelper
    {
        public delegate void DataRecievedEvent(DataReceivedEventArgs e, Guid token);
        public delegate void ErrorRecievedEvent(DataReceivedEventArgs e, Guid token);
        /// <summary>
        /// Static and shared by every running command, so subscribers tell concurrent commands
        /// apart by the token passed with each line.
        /// </summary>
        public static DataRecievedEvent DataRecieveHandler;
        public static ErrorRecievedEvent ErrorRecieveHandler;

        public static void RestartService(string service = "estation")
        {
            // sync flushes file system buffers before the restart. Wait blocks the caller until
            // bash exits, and the exit code is discarded.
            ExecuteCommand("sync && sync && sync && systemctl restart '" + CheckUnitName(service) + "'").Wait();
        }

        private static string CheckUnitName(string service)
        {
            if (string.IsNullOrEmpty(service))
                throw new ArgumentException("Service name is empty.", nameof(service));
            foreach (var c in service)
            {
                // Only ASCII letters, digits and the characters : - _ . \ @ pass. A name such as
                // "a b", or one containing a quote, throws, which keeps the name inside the single
                // quotes of the restart command.
                if (c > 127 || !(char.IsLetterOrDigit(c) || ":-_.\\@".IndexOf(c) >= 0))
                    throw new ArgumentException("Invalid service name: " + service, nameof(service));
            }
            return service;
        }

        public static async Task<int> ExecuteCommand(string command)
        {
            // Guid.Empty marks output that belongs to no particular caller.
            return await ExecuteCommand(command, Guid.Empty);
        }

        public static async Task<int> ExecuteCommand(string command, Guid token)
        {
            Log.Information("EXEC:" + command);

            using (Process proc = new Process())
            {
                proc.StartInfo.FileName = "/bin/bash";
                // The whole command is wrapped in double quotes and passed as the single argument
                // of -c.
                proc.StartInfo.Arguments = "-c \" " + command + " \"";
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;
                // Handlers run on thread pool threads, one call per line, and one more event with
                // null Data arrives when each stream ends.
                proc.OutputDataReceived += ((sender, e) => { DataRecieveHandler?.Invoke(e, token); });
                proc.ErrorDataReceived += ((sender, e) => { ErrorRecieveHandler?.Invoke(e, token); });

                proc.Start();
                // Asynchronous reads can only begin after Start. Both streams are drained so a
                // full pipe cannot stall the child before WaitForExitAsync completes.
                proc.BeginErrorReadLine();
                proc.BeginOutputReadLine();
                await proc.WaitForExitAsync();

                return proc.ExitCode;
            }
        }

        public static string ExecuteCommandWithReturn(string command)
        {
            using var proc = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "/bin/bash",
                    Arguments = "-c \" " + command + " \"",
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };

            proc.Start();
            // stderr is read in the background while stdout is read to the end, so neither pipe
            // can fill up and block the process while the other is being read.
            var stderrTask = proc.StandardError.ReadToEndAsync();
            var stdout = proc.StandardOutput.ReadToEnd();
            var stderr = stderrTask.Result;
            proc.WaitForExit();

            // Any stderr text replaces the result, so a command that prints warnings returns only
            // those warnings and not its stdout.
            if (string.IsNullOrEmpty(stderr))
                return stdout;
            else
            {
                return stderr;
            }
        }
    }
}
