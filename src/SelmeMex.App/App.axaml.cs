using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using System.Threading.Tasks;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NLog;
using SelmeMex.Common.DeviceProvisioning;
using SelmeMex.Common.Enums;
using SelmeMex.Data.Bootstrap;
using SelmeMex.Service;

namespace SelmeMex.App
{
    public class App : Application
    {
        public static IHost? Host { get; set; }
        /// <summary>
        /// This throws if it is read before Host is assigned.
        /// </summary>
        public static IServiceProvider Services => Host!.Services;

        public static bool IsHostStarted { get; private set; }

        public override void Initialize()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                // Keep app alive so tray icon stays visible when window is hidden
                desktop.ShutdownMode = ShutdownMode.OnExplicitShutdown;

                var icons = TrayIcon.GetIcons(this) ?? new TrayIcons();
                foreach (var icon in icons)
                {
                    icon.Clicked += (_, _) => GetWindowManager().ShowMainWindow();
                }

                // Neither task is awaited, so framework initialization completes at once and both
                // tasks run alongside it. A startup failure is rethrown on the UI thread, so it
                // reaches the crash handler instead of leaving the app up with no window.
                StartupAsync().ContinueWith(t => Dispatcher.UIThread.Post(() => t.GetAwaiter().GetResult()),
                    TaskContinuationOptions.OnlyOnFaulted);
                _ = ConfirmUpdateHealthyAsync();
            }

            base.OnFrameworkInitializationCompleted();
        }

        /// <summary>
        /// Confirms the running version as healthy once the app has stayed up
        /// for 20 seconds.
        /// </summary>
        private static async Task ConfirmUpdateHealthyAsync()
        {
            // This runs independently of StartupAsync, so confirmation does not wait for login or
            // sync.
            await Task.Delay(TimeSpan.FromSeconds(20));
            SelmeMex.Updates.UpdateGuard.ConfirmHealthy(SelmeMex.Updates.AppVersion.Current);
        }

        private async Task StartupAsync()
        {
            var dbFactory = Services.GetRequiredService<IDbContextFactory<SelmeMex.Data.DatabaseContext>>();
            var windowManager = GetWindowManager();

            bool hasProfile;
            SelmeMex.Domain.Entities.DeviceProvisioning? provisioning;
            await using (var context = await dbFactory.CreateDbContextAsync())
            {
                hasProfile = await BootstrapService.HasProfileAsync(context);

                // Check if there's a provisioning entry even if the profile
                // hasn't been imported yet
                provisioning = hasProfile
                    ? null
                    : await context.DeviceProvisioning.FirstOrDefaultAsync();
            }

            // The callback is registered before any login window is shown, so an approval arriving
            // from that window can be handled.
            windowManager.ConfigureProvisioning(OnProvisioningApprovedAsync);

            windowManager.SetLoggedIn(hasProfile);

            if (hasProfile)
            {
                await OnAuthenticatedAsync();
            }
            else if (provisioning != null)
            {
                // Trust the cached approval; only ask the API when the saved row
                // isn't already marked approved. A failed refresh falls through
                // to the login.
                long? approvedEmployeeId = provisioning.ApprovalStatusType == ApprovalStatusType.Approved
                    ? provisioning.EmployeeId
                    : await TryRefreshProvisioningStatusAsync(dbFactory);

                // This treats null, 0 and negative ids alike as not approved.
                if (approvedEmployeeId is > 0)
                {
                    await OnProvisioningApprovedAsync(approvedEmployeeId.Value);
                }
                else
                {
                    windowManager.ShowLogin();
                }
            }
            else
            {
                windowManager.ShowLogin();
            }
        }

        private static async Task<long?> TryRefreshProvisioningStatusAsync(IDbContextFactory<SelmeMex.Data.DatabaseContext> dbFactory)
        {
            var mac = DeviceMacAddressReader.Read();
            // The Wi-Fi MAC is preferred; with neither MAC there is nothing to query, so the login
            // is shown.
            var macValue = mac.WifiMac ?? mac.EthernetMac;
            if (macValue == null)
            {
                return null;
            }

            try
            {
                var client = App.Services.GetRequiredService<DeviceProvisioningApiClient>();
                var status = await client.GetStatusByMacAsync(macValue);
                if (status == null)
                {
                    return null;
                }

                await using var ctx = await dbFactory.CreateDbContextAsync();
                // The caller only gets here after finding a provisioning row; if the row is gone,
                // FirstAsync throws and the catch returns null.
                var row = await ctx.DeviceProvisioning.FirstAsync();
                row.ApprovalStatusType = status.ApprovalStatusType;
                row.EmployeeId = status.EmployeeId;
                row.LastCheckedTs = DateTime.Now;
                await ctx.SaveChangesAsync();

                // The fetched status is saved even when it is not Approved, but only an approval
                // yields an employee id.
                return status.ApprovalStatusType == ApprovalStatusType.Approved ? status.EmployeeId : null;
            }
            catch
            {
                // Any failure, whether API or database, sends startup to the login screen.
                return null;
            }
        }

        /// <summary>
        /// Called when this device's provisioning is approved. Imports the
        /// profile if it is missing, then starts the host and the sync.
        /// Does nothing once the host has been started.
        /// </summary>
        private async Task OnProvisioningApprovedAsync(long employeeId)
        {
            // The approval callback registered with the window manager can fire after startup has
            // already authenticated, so this guard stops a second import and start.
            if (IsHostStarted) return;
            if (employeeId == 0) return;

            var dbFactory = Services.GetRequiredService<IDbContextFactory<SelmeMex.Data.DatabaseContext>>();
            await using (var context = await dbFactory.CreateDbContextAsync())
            {
                if (!await BootstrapService.HasProfileAsync(context))
                {
                    await BootstrapService.ImportAsync(context, employeeId);
                }
            }

            GetWindowManager().SetLoggedIn(true);
            await OnAuthenticatedAsync();
        }

        /// <summary>
        /// Starts the host's background services, then runs a one-shot
        /// master-data sync off the UI thread.
        /// </summary>
        private async Task OnAuthenticatedAsync()
        {
            await StartTrackingHostAsync();

            var masterSync = Services.GetRequiredService<MasterSyncService>();
            // Task.Run keeps the sync off the UI thread; awaiting it means the caller finishes
            // only after the sync.
            await Task.Run(() => masterSync.SyncNowAsync());
        }

        private static async Task StartTrackingHostAsync()
        {
            var dbFactory = Services.GetRequiredService<IDbContextFactory<SelmeMex.Data.DatabaseContext>>();
            var currentUser = Services.GetRequiredService<CurrentUserContext>();
            await using (var context = await dbFactory.CreateDbContextAsync())
            {
                var config = await context.UserConfig.FirstOrDefaultAsync();
                if (config != null)
                {
                    currentUser.EmployeeId = config.EmployeeId;
                }
            }

            // The employee id is copied before this check, so a repeat call still refreshes the
            // current user without starting the host twice.
            if (IsHostStarted)
            {
                return;
            }

            await Host!.StartAsync();
            // Set only after StartAsync completes; if it throws, the flag stays false and a later
            // call tries again.
            IsHostStarted = true;
            SelmeMex.Updates.AppUpdater.StartDailyChecks(LogManager.GetLogger("AppUpdater"), () => Host!.StopAsync());
        }

        private void OnOpenDashboardClicked(object? sender, EventArgs e)
        {
            GetWindowManager().ShowMainWindow();
        }

        private static WindowManager GetWindowManager()
        {
            return Services.GetRequiredService<WindowManager>();
        }
    }
}
