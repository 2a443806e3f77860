using Avalonia;
using Avalonia.Headless;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using SelmeMex.App;
using SelmeMex.Data;

[assembly: AvaloniaTestApplication(typeof(SelmeMex.Tests.TestAppBuilder))]

namespace SelmeMex.Tests;

/// <summary>
/// The program's own App on Avalonia's headless platform, with the program's host (AppHost.Build)
/// on a throwaway data folder and pointed at a stand-in server started for the UI tests.
/// </summary>
public static class TestAppBuilder
{
    private static readonly Lazy<StandInServer> LazyServer = new(() => new StandInServer());

    public static StandInServer Server => LazyServer.Value;

    public static AppBuilder BuildAvaloniaApp()
    {
        var dataHome = Directory.CreateTempSubdirectory("selmemex-ui-").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        Environment.SetEnvironmentVariable("Api__BaseUrl", Server.BaseUrl);
        Environment.SetEnvironmentVariable("Api__SchedulerUrl", Server.HubUrl);
        AppDomain.CurrentDomain.ProcessExit += (_, _) =>
        {
            Server.Dispose();
            try { Directory.Delete(dataHome, true); } catch (IOException) { }
        };

        var host = AppHost.Build();
        using (var db = host.Services.GetRequiredService<IDbContextFactory<DatabaseContext>>().CreateDbContext())
        {
            DatabaseInitializer.InitializeAsync(db).GetAwaiter().GetResult();
        }

        SelmeMex.App.App.Host = host;
        return AppBuilder.Configure<SelmeMex.App.App>()
            .UseSkia()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
    }
}
