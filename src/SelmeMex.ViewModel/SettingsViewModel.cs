/*
 * Backs the settings screen with an admin sign-in command and a set of test commands. Each test
 * command fires one sample popup through the popup test service: a reminder, an important notice,
 * idle, web view, timesheet, battery or clock. ShowAdminSignIn is fixed when the object is built.
 * ShowTestPopups is a bindable flag that this class never sets itself. CanUseTestPopups is a
 * static check that needs no instance.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using SelmeMex.Common.Enums;
using SelmeMex.Service;

namespace SelmeMex.ViewModel;

public partial class SettingsViewModel : ViewModelBase
{
    private const long TestPopupEmployeeId = 33;
    private const string TestPopupEmployeeCode = "0011";

    private readonly IPopupTestService _popupTestService;
    private readonly IAdminSignInService _adminSignInService;

    [ObservableProperty]
    private bool showTestPopups;

    /// <summary>
    /// Get-only, so it cannot change after construction and raises no change notification.
    /// </summary>
    public bool ShowAdminSignIn { get; }

    /// <summary>
    /// Passes when the id equals TestPopupEmployeeId or the trimmed code matches
    /// TestPopupEmployeeCode ignoring case. For example, id 5 with code " 0011 " passes, and with a
    /// null code only the id can match.
    /// </summary>
    public static bool CanUseTestPopups(long employeeId, string? employeeCode)
    {
        return employeeId == TestPopupEmployeeId
            || string.Equals(employeeCode?.Trim(), TestPopupEmployeeCode, StringComparison.OrdinalIgnoreCase);
    }

    public SettingsViewModel(
        IPopupTestService popupTestService,
        IAdminSignInService adminSignInService,
        bool showAdminSignIn)
    {
        _popupTestService = popupTestService;
        _adminSignInService = adminSignInService;
        ShowAdminSignIn = showAdminSignIn;
    }

    /// <summary>
    /// RelayCommand generates a bindable AdminSignInCommand property, and each Test method below
    /// gets a matching command the same way.
    /// </summary>
    [RelayCommand]
    private void AdminSignIn() => _adminSignInService.ShowAdminSignIn();

    [RelayCommand]
    private void TestLunchReminder() => _popupTestService.TriggerReminder(InfoType.Reminder, "Time for lunch! Step away and take a break.");

    [RelayCommand]
    private void TestDinnerReminder() => _popupTestService.TriggerReminder(InfoType.Reminder, "Dinner time! Take a break from work.");

    [RelayCommand]
    private void TestWaterReminder() => _popupTestService.TriggerReminder(InfoType.Reminder, "Stay hydrated — remember to drink some water.");

    [RelayCommand]
    private void TestTimesheetReminder() => _popupTestService.TriggerReminder(InfoType.Reminder, "Don't forget to fill in your timesheet for today.");

    /// <summary>
    /// The image and non-reminder variants pass no arguments, so their content is chosen inside the
    /// popup test service.
    /// </summary>
    [RelayCommand]
    private void TestReminderWithImage() => _popupTestService.TriggerReminderWithSampleImage();

    [RelayCommand]
    private void TestLunchReminderWithImage() => _popupTestService.TriggerLunchReminderWithImage();

    [RelayCommand]
    private void TestImportantInfo() => _popupTestService.TriggerReminder(InfoType.Important, "This is a sample important announcement from the server.");

    [RelayCommand]
    private void TestIdlePopup() => _popupTestService.TriggerIdlePopup();

    [RelayCommand]
    private void TestWebView() => _popupTestService.TriggerWebView();

    [RelayCommand]
    private void TestTimesheetPage() => _popupTestService.TriggerTimesheetPage();

    [RelayCommand]
    private void TestBatteryReminder() => _popupTestService.TriggerBatteryReminder();

    [RelayCommand]
    private void TestClockReminder() => _popupTestService.TriggerClockReminder();
}
