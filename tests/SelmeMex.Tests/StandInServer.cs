/*
 * Runs the server built under stubs as a separate dotnet process on a freshly picked loopback
 * port, blocks until it answers HTTP, and kills its process tree on dispose. Test classes share
 * one instance through IClassFixture, and other tests use FreeLoopbackUrl to get ports for their
 * own listeners.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace SelmeMex.Tests;

/// <summary>Starts the stand-in server (stubs/) on a free loopback port for one test class.</summary>
public sealed class StandInServer : IDisposable
{
    private readonly Process _process;

    /// <summary>A base address on a loopback port that is free at the time of the call.</summary>
    public static string FreeLoopbackUrl()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return $"http://127.0.0.1:{port}/";
    }

    public StandInServer()
    {
        BaseUrl = FreeLoopbackUrl();

        // tests/SelmeMex.Tests/bin/<Configuration>/net10.0/ → the stand-in's output of the same configuration.
        var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        // Five parents up from the output folder: net10.0, then the configuration folder, bin,
        // SelmeMex.Tests and tests, which leads to the repository root.
        var root = output.Parent!.Parent!.Parent!.Parent!.Parent!.FullName;
        // Reuses the test build's configuration and framework folder names, so both builds must
        // match.
        var dll = Path.Combine(root, "stubs", "bin", output.Parent.Name, output.Name, "SelmeMex.StandIn.dll");
        _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {BaseUrl.TrimEnd('/')}")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        })!;
        // Empty handlers drain the redirected output, so the child process doesn't block on a full
        // pipe.
        _process.OutputDataReceived += (_, _) => { };
        _process.ErrorDataReceived += (_, _) => { };
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();

        using var http = new HttpClient();
        // Polls up to 100 times, 200 ms apart (about 20 seconds), and returns on the first
        // successful answer.
        for (var i = 0; i < 100; i++)
        {
            try
            {
                if (http.GetAsync(BaseUrl + "api/sync/tasktype").GetAwaiter().GetResult().IsSuccessStatusCode) return;
            }
            catch (HttpRequestException) { }
            Thread.Sleep(200);
        }

        throw new InvalidOperationException("The stand-in server did not start: " + dll);
    }

    public string BaseUrl { get; }

    public string HubUrl => BaseUrl + "hubs/notify";

    public HttpClient Http() => new() { BaseAddress = new Uri(BaseUrl) };

    public void Dispose()
    {
        // Kill(true) ends the whole process tree, not only the dotnet host.
        _process.Kill(true);
        _process.Dispose();
    }
}
