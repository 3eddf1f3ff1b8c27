using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

// Runs the stand-in app server under Mono on a port of this machine.
public class AppServerProcess : IDisposable
{
    public readonly int Port;
    private readonly Process process;

    public AppServerProcess() : this(FreePort()) { }

    internal AppServerProcess(int port)
    {
        Port = port;
        string exe = AppContext.BaseDirectory.Replace(Path.Combine("tests", "KNmHentiBD.Tests"), Path.Combine("stubs", "AppServer")).Replace("net10.0", "net48") + "AppServer.exe";
        process = Process.Start(new ProcessStartInfo("mono", exe + " " + port) { RedirectStandardOutput = true });
        ManualResetEventSlim ready = new ManualResetEventSlim();
        process.OutputDataReceived += (sender, e) => ready.Set();
        process.BeginOutputReadLine();
        Assert.True(ready.Wait(30000) && !process.HasExited, "the stand-in app server did not start");
    }

    internal static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [DllImport("libc")]
    private static extern int kill(int pid, int signal);

    // Stops the stand-in (SIGSTOP) without closing its connections, so that a call waits for its answer until it times out.
    public void Pause()
    {
        kill(process.Id, 19);
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}
