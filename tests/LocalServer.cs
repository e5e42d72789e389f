using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
    /// <summary>A server module of Debian's python3 (python3-pyftpdlib, python3-aiosmtpd), or another program (sshd), on 127.0.0.1:port, stopped on Dispose.</summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly Process process;

        /// <summary>A port on 127.0.0.1 that nothing listens on now.</summary>
        public static int FreePort()
        {
            // Port 0 makes the OS choose a free port; the listener stops again at once, so the
            // port is only free at the time it is read.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public LocalServer(string args, int port, string program = "/usr/bin/python3")
        {
            process = Process.Start(new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Empty handlers with asynchronous reads keep draining stdout and stderr, so a full
            // pipe cannot block the child.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            for (int i = 0; ; i++)
            {
                // Once the process has exited or the tries run out, the SocketException is no
                // longer caught and reaches the caller.
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) when (i < 100 && !process.HasExited) { Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException on a process that has already exited; that
            // case is ignored.
            try { process.Kill(); process.WaitForExit(5000); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }
}
