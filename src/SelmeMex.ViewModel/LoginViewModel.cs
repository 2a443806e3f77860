using System;
using System.Net.Http;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelmeMex.Common.Auth;
using SelmeMex.Common.DeviceProvisioning;
using SelmeMex.Common.Enums;

namespace SelmeMex.ViewModel;

public partial class LoginViewModel : ViewModelBase
{
    private readonly AuthApiClient _authApiClient;

    private readonly DeviceProvisioningApiClient _provisioningApiClient;

    /// <summary>
    /// Raised with no arguments, and only after the account passes the admin check below.
    /// </summary>
    public event Action? AdminSignedIn;

    [ObservableProperty]
    private string employeeNumberOrEmail = string.Empty;

    [ObservableProperty]
    private string password = string.Empty;

    [ObservableProperty]
    private bool isPasswordVisible;

    [ObservableProperty]
    private string? errorMessage;

    [ObservableProperty]
    private bool isBusy;

    public LoginViewModel(AuthApiClient authApiClient, DeviceProvisioningApiClient provisioningApiClient)
    {
        _authApiClient = authApiClient;
        _provisioningApiClient = provisioningApiClient;
    }

    [RelayCommand]
    private async Task AdminLoginAsync()
    {
        // Cleared first so an error from the previous attempt doesn't stay on screen during or
        // after this one.
        ErrorMessage = null;

        if (string.IsNullOrWhiteSpace(EmployeeNumberOrEmail) || string.IsNullOrWhiteSpace(Password))
        {
            // Empty credentials are caught right here instead of going out to the network. No point
            // in a round trip just to be told what we already know.
            ErrorMessage = "Enter your username and password.";
            return;
        }

        // Set only after validation so the early return above needs no reset. From here the
        // finally clears it on every exit, including the error returns and any exception that
        // propagates.
        IsBusy = true;

        try
        {
            // Assigned only inside the try. Both catches return, so login is always set by the
            // time the admin check runs.
            LoginResponse login;
            try
            {
                login = await _authApiClient.LoginAsync(new LoginRequest
                {
                    // Allows login by email or employee number. Direct is the standard login type.
                    Username = EmployeeNumberOrEmail.Trim(),
                    Password = RsaPasswordEncryptor.EncryptAndEncode(Password),
                    TimeZone = GetIanaTimeZoneId(),
                    LoginType = LoginType.Direct,
                    Idtoken = string.Empty,
                });
            }
            catch (AuthApiException ex)
            {
                // A rejection from the backend is a specific message worth showing as-is.
                ErrorMessage = ex.Message;
                return;
            }
            catch (Exception ex) when (IsConnectivityFailure(ex))
            {
                // A failure reaching the server (DNS, refused, timeout) is a user mistake or a network blip, not a bug.
                // It gets a plain sentence here instead of surfacing the exception.
                // The genuinely unexpected failures (a bug in request building, say) are not swallowed.
                ErrorMessage = "Can't reach the server right now. Check the connection and try again.";
                return;
            }

            // The credentials are right, but the admin portal has its own gate: Super Admin / IT Admin access.
            // An Accountant or Employee gets in with the right password yet is turned away here.
            bool isAdmin;
            try
            {
                // The admin check uses the token from this login, so it has to follow the login
                // call.
                isAdmin = await _provisioningApiClient.VerifyAdminAccessAsync(login.AccessToken);
            }
            catch (Exception ex) when (IsConnectivityFailure(ex))
            {
                ErrorMessage = "Can't reach the server right now. Check the connection and try again.";
                return;
            }

            if (!isAdmin)
            {
                ErrorMessage = "Only a Super Admin or IT Admin can configure this device.";
                return;
            }

            // Handlers run before the finally, so IsBusy is still true while they execute.
            AdminSignedIn?.Invoke();
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private void ForgotPassword()
    {
        // No self-serve reset path in this app, so direct them to their admin.
        ErrorMessage = "Contact your administrator to reset your password.";
    }

    [RelayCommand]
    private void TogglePasswordVisibility()
    {
        IsPasswordVisible = !IsPasswordVisible;
    }

    /// <summary>
    /// True when the failure is a problem reaching the server rather than a bug. These get a plain sentence; all other exceptions are left to propagate.
    /// </summary>
    private static bool IsConnectivityFailure(Exception ex) =>
        // Some classes are inherently connectivity related.
        // HttpRequestException = no network / DNS / host refused.
        // TaskCanceledException = the request timed out.
        // SocketException = the low-level refusal underneath.
        ex is HttpRequestException or TaskCanceledException or System.Net.Sockets.SocketException;

    /// <summary>
    /// Gets our IANA timezone Id. For example "Australia/Melbourne", which is what the login api expects.
    /// </summary>
    private static string GetIanaTimeZoneId()
    {
        // Windows reports .NET's Id as a Windows zone id (Australia/Melbourne reports "AUS Eastern Standard Time" in TimeZoneInfo.Local.Id).
        // The api's timeZoneId must be the IANA name. We convert the Windows id to the IANA version.
        var zone = TimeZoneInfo.Local;

        if (zone.HasIanaId)
        {
            // Already an IANA name on this platform, so no conversion is needed.
            return zone.Id;
        }

        // Handles a Windows-style id. A false result falls through to the raw id below.
        if (TimeZoneInfo.TryConvertWindowsIdToIanaId(zone.Id, out var converted))
        {
            return converted;
        }

        // Last resort: return the local id unchanged.
        return zone.Id;
    }
}
