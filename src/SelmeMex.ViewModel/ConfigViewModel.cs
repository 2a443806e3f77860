/*
 * Runs the device-provisioning screen. It validates the employee code and reads the device's MAC
 * addresses. It then gathers OS and hardware details, sends them to the provisioning API, and
 * upserts a single local provisioning row from the server's reply. `SubmitAsync` and
 * `CheckStatusAsync` both save to the local row and update the status text. Each raises
 * `ProvisioningApproved` when the server reports approval. `InitializeAsync` is meant to run
 * before either command, so the form shows an earlier submission. Every database operation opens
 * its own short-lived context from the factory.
 */
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using SelmeMex.Common.DeviceProvisioning;
using SelmeMex.Common.Enums;
using SelmeMex.Data;
using SelmeMex.Data.Extensions;
using SelmeMex.Domain.Entities;
using SelmeMex.Helper.Platform;

namespace SelmeMex.ViewModel
{
    /// <summary>
    /// Backs the device-provisioning window: submits this device for approval under an employee
    /// code, re-checks its approval status, and keeps the result in the local provisioning record.
    /// </summary>
    public partial class ConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// Each operation creates a context from this factory and disposes it through `await
        /// using`, so no context is kept between calls.
        /// </summary>
        private readonly IDbContextFactory<DatabaseContext> _dbFactory;
        private readonly DeviceProvisioningApiClient _apiClient;
        private readonly IPlatformService _platformService;

        /// <summary>
        /// Receives the server's `EmployeeId`. It is awaited inside the command, so `IsBusy` stays
        /// true until the returned task completes.
        /// </summary>
        public event Func<long, Task>? ProvisioningApproved;

        [ObservableProperty] private string empCode = string.Empty;
        [ObservableProperty] private string? errorMessage;
        [ObservableProperty] private string? statusMessage;
        [ObservableProperty] private bool isBusy;
        /// <summary>
        /// Only ever set to true here, after a saved submission or a found record; nothing in this
        /// class resets it.
        /// </summary>
        [ObservableProperty] private bool hasSubmission;

        public ConfigViewModel(
            IDbContextFactory<DatabaseContext> dbFactory,
            DeviceProvisioningApiClient apiClient,
            IPlatformService platformService)
        {
            _dbFactory = dbFactory;
            _apiClient = apiClient;
            _platformService = platformService;
        }

        /// <summary>Pre-fills state from any earlier submission on this device.</summary>
        public async Task InitializeAsync()
        {
            await using DatabaseContext context = await _dbFactory.CreateDbContextAsync();
            DeviceProvisioning? record = await context.DeviceProvisioning.FirstOrDefaultAsync();

            // With no stored row, the properties keep their defaults: empty code, no submission,
            // null status.
            if (record is not null)
            {
                EmpCode = record.EmpCode;
                HasSubmission = true;
                StatusMessage = DescribeStatus(record.ApprovalStatusType);
            }
        }

        /// <summary>
        /// The toolkit generates a `SubmitCommand` property from this method for the view to bind
        /// to.
        /// </summary>
        [RelayCommand]
        private async Task SubmitAsync()
        {
            // Cleared first so an error from an earlier attempt does not linger after a successful
            // retry.
            ErrorMessage = null;

            if (string.IsNullOrWhiteSpace(EmpCode))
            {
                ErrorMessage = "Enter an employee code.";
                return;
            }

            DeviceMacAddressReader.MacAddresses mac = DeviceMacAddressReader.Read();
            // Either adapter's MAC is enough; submission is refused only when both are missing.
            if (mac.EthernetMac is null && mac.WifiMac is null)
            {
                ErrorMessage = "Couldn't detect a network adapter MAC address on this device.";
                return;
            }

            // Set only after validation passes, so early validation returns never toggle the busy
            // state; the finally block always clears it.
            IsBusy = true;

            try
            {
                // The synchronous telemetry call runs on a thread-pool thread so the calling
                // thread is not blocked while it collects.
                SelmeMex.Common.Models.SystemTelemetry telemetry =
                    await Task.Run(() => _platformService.GetTelemetry(new SelmeMex.Common.Models.SystemTelemetry()));

                // The trimmed code sent here is also the one stored locally, so the server and the
                // local row hold the same value.
                var request = new ProvisionDeviceRequest
                {
                    EmpCode = EmpCode.Trim(),
                    OsName = RuntimeInformation.OSDescription,
                    OsVersion = Environment.OSVersion.Version.ToString(),
                    Platform = GetPlatformName(),
                    DesktopName = Environment.MachineName,
                    DesktopUserName = Environment.UserName,
                    EthernetMac = mac.EthernetMac,
                    WifiMac = mac.WifiMac,
                    TrackerVersion = typeof(ConfigViewModel).Assembly.GetName().Version?.ToString(),
                    CpuName = telemetry.CpuName,
                    CpuCores = telemetry.CpuCores,
                    CpuLogicalProcessors = telemetry.CpuLogicalProcessors,
                    CpuMaxClockSpeed = telemetry.CpuMaxClockSpeed,
                    TotalRam = (int)telemetry.RamTotal,
                };

                DeviceInfoStatusResponse response = await _apiClient.ProvisionAsync(request);

                // Saved before the event fires, so the approved state is already persisted when
                // handlers run.
                await SaveLocalProvisioningAsync(request.EmpCode, response.EmployeeId, response.ApprovalStatusType);
                HasSubmission = true;
                StatusMessage = DescribeStatus(response.ApprovalStatusType);

                // A pending result only updates the message; the event fires only for `Approved`
                // and only when it has subscribers.
                if (response.ApprovalStatusType == ApprovalStatusType.Approved && ProvisioningApproved != null)
                    await ProvisioningApproved(response.EmployeeId);
            }
            catch (DeviceProvisioningApiException ex)
            {
                ErrorMessage = ex.Message;
            }
            catch (Exception ex) when (IsConnectivityFailure(ex))
            {
                // The filter catches only transport failures; any other exception propagates after
                // the finally block resets `IsBusy`.
                ErrorMessage = "Can't reach the server right now. Check the connection and try again.";
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Lets you re-check an already-submitted device's approval status (by its MAC address)
        /// without re-submitting the form.
        /// </summary>
        [RelayCommand]
        private async Task CheckStatusAsync()
        {
            // Returns silently, since the code is needed below to write the local record.
            if (string.IsNullOrWhiteSpace(EmpCode))
                return;

            DeviceMacAddressReader.MacAddresses mac = DeviceMacAddressReader.Read();
            // Prefers the Wi-Fi MAC for the lookup and falls back to Ethernet.
            string? lookupMac = mac.WifiMac ?? mac.EthernetMac;
            if (lookupMac is null)
                return;

            // Cleared only after the silent early returns, so if they return, an earlier error
            // stays on screen.
            ErrorMessage = null;
            IsBusy = true;

            try
            {
                DeviceInfoStatusResponse? response = await _apiClient.GetStatusByMacAsync(lookupMac);
                // When the server has no submission, no local row is written and `HasSubmission`
                // is left unchanged.
                if (response is null)
                {
                    StatusMessage = "No submission found for this device yet.";
                    return;
                }

                // Stores the code currently in the form, not a value from the server response.
                await SaveLocalProvisioningAsync(EmpCode.Trim(), response.EmployeeId, response.ApprovalStatusType);
                StatusMessage = DescribeStatus(response.ApprovalStatusType);

                if (response.ApprovalStatusType == ApprovalStatusType.Approved && ProvisioningApproved != null)
                    await ProvisioningApproved(response.EmployeeId);
            }
            catch (DeviceProvisioningApiException ex)
            {
                ErrorMessage = ex.Message;
            }
            catch (Exception ex) when (IsConnectivityFailure(ex))
            {
                ErrorMessage = "Can't reach the server right now. Check the connection and try again.";
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Upserts the single provisioning row. It treats the first row as the device's only
        /// record, so once a row exists, repeated saves update it.
        /// </summary>
        private async Task SaveLocalProvisioningAsync(
            string empCode, long employeeId, ApprovalStatusType status)
        {
            await using DatabaseContext context = await _dbFactory.CreateDbContextAsync();
            DeviceProvisioning? record = await context.DeviceProvisioning.FirstOrDefaultAsync();

            if (record is null)
            {
                record = new DeviceProvisioning();
                context.DeviceProvisioning.Add(record);
            }

            record.EmpCode = empCode;
            record.EmployeeId = employeeId;
            record.ApprovalStatusType = status;
            // Uses local time, not UTC.
            record.LastCheckedTs = DateTime.Now;
            record.PopulateMetaData();

            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Any value other than `Pending` or `Approved` shows the not-submitted text.
        /// </summary>
        private static string DescribeStatus(ApprovalStatusType status) => status switch
        {
            ApprovalStatusType.Pending => "Submitted - waiting for approval from your administrator.",
            ApprovalStatusType.Approved => "Approved - restart the app to start tracking.",
            _ => "Not yet submitted.",
        };

        /// <summary>
        /// True for the transport-level failures thrown before/outside the server ever responding
        /// (no network, DNS, refused, timeout, cancellation) - as opposed to an API error, which
        /// arrives as an actual HTTP response the server chose to send.
        /// </summary>
        private static bool IsConnectivityFailure(Exception ex) =>
            ex is HttpRequestException or TaskCanceledException or SocketException;

        /// <summary>
        /// Checks Windows, then macOS, then Linux; any other OS is reported as "Unknown".
        /// </summary>
        private static string GetPlatformName()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return "Windows";
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return "macOS";
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) return "Linux";
            return "Unknown";
        }
    }
}
