using SelmeMex.Common.Enums;

namespace SelmeMex.Service;

/// <summary>Shows and closes the idle prompt (IdlePopup, then the IdleReason form).</summary>
public interface IIdlePromptService
{
    void ShowIdlePopup(long employeeId, TimeSpan idleTime, DateTime idleStartTs);

    void EnsureIdleReasonPrompt(long employeeId, DateTime idleStartTs);

    void CloseIdlePrompt();
}

/// <summary>Opens each popup on demand, for the Settings page's test buttons.</summary>
public interface IPopupTestService
{
    void TriggerWebView();

    void TriggerBatteryReminder();

    void TriggerClockReminder();

    void TriggerReminder(InfoType statusType, string message, byte[]? imageBytes = null);

    void TriggerReminderWithSampleImage();

    void TriggerLunchReminderWithImage();

    void TriggerIdlePopup();

    void TriggerTimesheetPage();
}

/// <summary>Device notices raised on this machine.</summary>
public interface ILocalReminderService
{
    void ShowBatteryFullReminder(int percent);

    void ShowClockWrongReminder(DateTime deviceTime, DateTime actualTime);
}

/// <summary>Opens the admin sign-in from employee mode.</summary>
public interface IAdminSignInService
{
    void ShowAdminSignIn();
}
