using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Avalonia.Controls;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using SelmeMex.App;
using SelmeMex.Common.Sync;
using SelmeMex.Service;

namespace SelmeMex.Tests;

/// <summary>Shared by the employee job tests: the program's sync services, open windows, polling.</summary>
internal static class EmployeeJobsSupport
{
    private static readonly List<Window> OpenWindows = [];

    /// <summary>The sync services joined as AddTimeTrackerBackgroundServices joins them, on a test database.</summary>
    public static ServiceProvider SyncServices(TestDatabase db, string apiBaseUrl, long employeeId)
    {
        var provider = new ServiceCollection()
            .AddLogging()
            .AddSingleton(db.Factory)
            .AddSingleton(new TimesheetApiClient(apiBaseUrl))
            .AddSingleton(new MasterSyncApiClient(apiBaseUrl))
            .AddTimeTrackerBackgroundServices()
            .BuildServiceProvider();
        provider.GetRequiredService<CurrentUserContext>().EmployeeId = employeeId;
        return provider;
    }

    /// <summary>The shared app's WindowManager in employee mode for employee 33, master data synced.</summary>
    public static async Task<WindowManager> SignInEmployeeAsync()
    {
        var windowManager = App.App.Services.GetRequiredService<WindowManager>();
        // Logout drops admin mode and the cached pages other tests may have left.
        windowManager.Logout();
        Dispatcher.UIThread.RunJobs();
        App.App.Services.GetRequiredService<CurrentUserContext>().EmployeeId = 33;
        await App.App.Services.GetRequiredService<MasterSyncService>().SyncNowAsync();
        windowManager.SetLoggedIn(true);
        return windowManager;
    }

    /// <summary>Windows of type T opened in this test run and not closed yet.</summary>
    public static List<T> Open<T>() where T : Window => OpenWindows.OfType<T>().ToList();

    // Headless tests have no desktop lifetime to list the windows, so every open and close is noted
    // from the start of the run.
    [ModuleInitializer]
    internal static void TrackWindows()
    {
        Window.WindowOpenedEvent.AddClassHandler<Window>((w, _) => OpenWindows.Add(w));
        Window.WindowClosedEvent.AddClassHandler<Window>((w, _) => OpenWindows.Remove(w));
    }

    /// <summary>Posts to the stand-in's push surface, again while no hub client is connected yet.</summary>
    public static async Task PushAsync(string path, object body)
    {
        using var http = TestAppBuilder.Server.Http();
        var end = DateTime.UtcNow.AddSeconds(15);
        while (true)
        {
            var response = await http.PostAsJsonAsync(path, body);
            response.EnsureSuccessStatusCode();
            var sent = await response.Content.ReadFromJsonAsync<JsonElement>();
            if (sent.GetProperty("connectedClients").GetInt32() > 0) return;
            Assert.True(DateTime.UtcNow < end, "The app's hub client did not connect to the stand-in.");
            await Task.Delay(200);
        }
    }

    /// <summary>Runs the UI jobs until the condition holds, up to the timeout.</summary>
    public static async Task<bool> WaitUntil(Func<bool> condition, double seconds = 10)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (true)
        {
            // Only on the UI thread of an [AvaloniaFact]; plain tests never touch the dispatcher.
            if (SynchronizationContext.Current is AvaloniaSynchronizationContext) Dispatcher.UIThread.RunJobs();
            if (condition()) return true;
            if (DateTime.UtcNow > end) return false;
            await Task.Delay(50);
        }
    }
}
