/*
 * Drives the shared headless app through reminder, device-notice, web-view, settings, help and
 * logout flows, and also checks the web-view URL rules and the test-popup permission directly.
 * Each UI test signs employee 33 in through EmployeeJobsSupport. It starts a flow by pushing to
 * the test server, calling WindowManager or raising a click, then polls the window list that
 * EmployeeJobsSupport keeps until the expected window shows. Popups and extra windows a test opens
 * are closed at its end, so later tests in the same app start without them.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using SelmeMex.App;
using SelmeMex.App.Views;
using SelmeMex.App.Views.Pages;
using SelmeMex.Service;
using SelmeMex.ViewModel;
using static SelmeMex.Tests.EmployeeJobsSupport;

namespace SelmeMex.Tests;

public sealed class PopupTests
{
    /// <summary>The visible main window once its page host shows a TPage.</summary>
    private static async Task<(MainWindow Window, TPage Page)> ShowingAsync<TPage>() where TPage : Control
    {
        // Matches only a visible main window whose PageHost currently holds a TPage, so hidden
        // windows and windows showing another page don't count.
        MainWindow? Find() => Open<MainWindow>().FirstOrDefault(w => w.IsVisible && w.FindControl<ContentControl>("PageHost")!.Content is TPage);
        Assert.True(await WaitUntil(() => Find() is not null), $"No main window showing {typeof(TPage).Name}.");
        var window = Find()!;
        // The page instance is returned as well, which lets the logout test compare pages across
        // visits.
        return (window, (TPage)window.FindControl<ContentControl>("PageHost")!.Content!);
    }

    private static async Task<ReminderPopup> ReminderShowingAsync(string message)
    {
        // A reminder is identified by its view model's message, because several reminders can be
        // open at once.
        ReminderPopup? Find() => Open<ReminderPopup>().FirstOrDefault(p => ((ReminderPopupViewModel)p.DataContext!).Message == message);
        // Waits up to 15 seconds, longer than the default, to allow for delivery through the hub.
        Assert.True(await WaitUntil(() => Find() is not null, 15), $"No reminder showing '{message}'.");
        return Find()!;
    }

    /// <summary>
    /// Each reminder has exactly one Image in its logical tree; Single fails otherwise.
    /// </summary>
    private static Image ImageOf(ReminderPopup popup) => popup.GetLogicalDescendants().OfType<Image>().Single();

    [AvaloniaFact]
    public async Task Job10_HubRemindersAndTheSettingsTests_OpenReminderPopups()
    {
        var windowManager = await SignInEmployeeAsync();
        // Reads a packaged image asset into memory so it can be pushed as base64.
        using var asset = AssetLoader.Open(new Uri("avares://SelmeMex.App/Assets/lunch_time.png"));
        using var png = new MemoryStream();
        await asset.CopyToAsync(png);

        // PushAsync repeats until a hub client is connected, so these pushes reach the app.
        await PushAsync("api/stub/push/reminder", new { message = "Stand-up in 5 minutes" });
        await PushAsync("api/stub/push/reminder", new { message = "Lunch is served", imageBase64 = Convert.ToBase64String(png.ToArray()) });

        var text = await ReminderShowingAsync("Stand-up in 5 minutes");
        Assert.Equal("Reminder", text.Title);
        // A reminder without image data hides its Image and shows the message text.
        Assert.False(ImageOf(text).IsVisible);
        Assert.Contains(text.GetLogicalDescendants().OfType<TextBlock>(), t => t.Text == "Stand-up in 5 minutes" && t.IsVisible);
        var withImage = await ReminderShowingAsync("Lunch is served");
        Assert.True(ImageOf(withImage).IsVisible);
        // The base64 data is decoded into a Bitmap.
        Assert.IsType<Bitmap>(ImageOf(withImage).Source);

        windowManager.ShowSettings();
        var settings = (SettingsViewModel)(await ShowingAsync<SettingsPage>()).Page.DataContext!;
        // The three settings test commands open a text lunch reminder, a lunch reminder with an
        // image titled Lunch Time, and an information popup.
        settings.TestLunchReminderCommand.Execute(null);
        settings.TestLunchReminderWithImageCommand.Execute(null);
        settings.TestImportantInfoCommand.Execute(null);
        Assert.Equal("Reminder", ((ReminderPopupViewModel)(await ReminderShowingAsync("Time for lunch! Step away and take a break.")).DataContext!).DisplayText);
        Assert.True(await WaitUntil(() => Open<ReminderPopup>().Any(p => p.Title == "Lunch Time" && ImageOf(p).Source is Bitmap)));
        Assert.Equal("Information", (await ReminderShowingAsync("This is a sample important announcement from the server.")).Title);

        // Closes every reminder so later tests find none open.
        foreach (var popup in Open<ReminderPopup>()) popup.Close();
    }

    [AvaloniaFact]
    public async Task Job11_DeviceNotices_OpenOnePopupPerKind_ThatASecondNoticeRefills()
    {
        // WindowManager is used here through ILocalReminderService.
        ILocalReminderService notices = await SignInEmployeeAsync();

        notices.ShowBatteryFullReminder(100);
        Assert.True(await WaitUntil(() => Open<DeviceNoticePopup>().Count == 1));
        var battery = Open<DeviceNoticePopup>()[0];
        // A second battery notice refills the popup already open instead of opening another.
        notices.ShowBatteryFullReminder(99);
        Assert.True(await WaitUntil(() => battery.FindControl<TextBlock>("BadgeText")!.Text == "99% charged"));
        Assert.Single(Open<DeviceNoticePopup>());

        // A clock notice is a different kind of notice, so it gets a second popup.
        notices.ShowClockWrongReminder(DateTime.Now, DateTime.Now.AddMinutes(37));
        Assert.True(await WaitUntil(() => Open<DeviceNoticePopup>().Count == 2));
        var clock = Open<DeviceNoticePopup>().Single(p => p != battery);
        Assert.Equal("Your date & time is incorrect", clock.FindControl<TextBlock>("HeadlineText")!.Text);
        var now = DateTime.Now;
        // A two-hour gap between the given times shows as 2h 0m ahead, in the same clock popup.
        notices.ShowClockWrongReminder(now.AddHours(2), now);
        Assert.True(await WaitUntil(() => clock.FindControl<TextBlock>("BadgeText")!.Text == "2h 0m ahead"));
        Assert.Equal(2, Open<DeviceNoticePopup>().Count);

        battery.Close();
        clock.Close();
    }

    [AvaloniaFact]
    public async Task Job12_OpenUrlPush_IgnoresUrlsOutsideTheAllowList_AndOpensAllowedOnesAtTheClampedSize()
    {
        await SignInEmployeeAsync();

        // The host lies outside the allowed domain, so this push must not open a window.
        await PushAsync("api/stub/push/openurl", new { url = "https://evil.example/pelmedor.example", sizePercent = 50 });
        // Pushes arrive in order, so once this reminder shows the URL above has been handled.
        await PushAsync("api/stub/push/reminder", new { message = "after the refused URL" });
        (await ReminderShowingAsync("after the refused URL")).Close();
        // No web view was opened for the refused URL.
        Assert.Empty(Open<WebViewWindow>());

        // A size of 5% is raised to the 20% minimum.
        await PushAsync("api/stub/push/openurl", new { url = "https://app.pelmedor.example/board.html", sizePercent = 5 });
        Assert.True(await WaitUntil(() => Open<WebViewWindow>().Count == 1, 15));
        var window = Open<WebViewWindow>()[0];
        var screen = WindowActivator.GetActiveScreen(window)!;
        // The size is 20% of the working area in pixels, truncated, then divided by scaling; a
        // 1920-pixel width at scaling 1 gives 384.
        Assert.Equal((int)(screen.WorkingArea.Width * 0.2) / screen.Scaling, window.Width);
        Assert.Equal((int)(screen.WorkingArea.Height * 0.2) / screen.Scaling, window.Height);
        window.Close();
    }

    [Fact]
    public void WebViewRules_AllowOnlyHttpsOnTheAllowedDomain_AndClampTheSize()
    {
        // When the URL is allowed, the parsed Uri comes back through the out parameter.
        Assert.True(WebViewWindow.IsAllowedUrl("https://pelmedor.example/a", out var uri));
        Assert.Equal("pelmedor.example", uri!.Host);
        // Hosts match without regard to case, and subdomains of the allowed domain pass.
        Assert.True(WebViewWindow.IsAllowedUrl("https://APP.pelmedor.example/a", out _));
        // Plain http is refused, and the out Uri is then null.
        Assert.False(WebViewWindow.IsAllowedUrl("http://app.pelmedor.example/a", out uri));
        Assert.Null(uri);
        // Refused as well are a host that only ends in the domain's letters, a host that has the
        // domain as a prefix of a longer name, and a relative URL.
        Assert.False(WebViewWindow.IsAllowedUrl("https://xpelmedor.example/a", out _));
        Assert.False(WebViewWindow.IsAllowedUrl("https://pelmedor.example.evil.test/a", out _));
        Assert.False(WebViewWindow.IsAllowedUrl("/relative", out _));
        // 0 maps to 80, 5 is raised to 20, 55 stays as it is, and 150 is capped at 100.
        Assert.Equal(new[] { 80, 20, 55, 100 }, new[] { 0, 5, 55, 150 }.Select(WebViewWindow.NormalizeSizePercent));
    }

    [Fact]
    public void TestPopups_AreOfferedOnlyToEmployee33OrCode0011()
    {
        // Employee 33 qualifies with no code; any other employee needs the code 0011 after
        // trimming, and a longer code such as 00111 fails.
        Assert.True(SettingsViewModel.CanUseTestPopups(33, null));
        Assert.True(SettingsViewModel.CanUseTestPopups(42, " 0011 "));
        Assert.False(SettingsViewModel.CanUseTestPopups(42, "E042"));
        Assert.False(SettingsViewModel.CanUseTestPopups(1, null));
        Assert.False(SettingsViewModel.CanUseTestPopups(42, "00111"));
    }

    [AvaloniaFact]
    public async Task Job13_SettingsPage_ShowsTestPopupsToEmployee33_AndAdminSignInOpensTheLogin()
    {
        var windowManager = await SignInEmployeeAsync();

        windowManager.ShowSettings();
        var (main, page) = await ShowingAsync<SettingsPage>();
        var settings = (SettingsViewModel)page.DataContext!;
        // Polled because the page can set ShowTestPopups after it loads.
        Assert.True(await WaitUntil(() => settings.ShowTestPopups));
        Assert.True(settings.ShowAdminSignIn);

        // Admin sign-in hides the main window and shows the login window.
        settings.AdminSignInCommand.Execute(null);
        Assert.True(await WaitUntil(() => Open<LoginWindow>().Any(w => w.IsVisible)));
        Assert.False(main.IsVisible);

        // Every login window is closed so later tests start without one.
        foreach (var login in Open<LoginWindow>()) login.ForceClose();
    }

    [AvaloniaFact]
    public async Task Job14_HelpAndSupport_ShowsThePageWithItsTicketSiteButton()
    {
        var windowManager = await SignInEmployeeAsync();

        windowManager.ShowHelpSupport();
        var (_, page) = await ShowingAsync<HelpSupportPage>();

        // The button's content is plain text, hence the string check.
        Assert.Contains(page.GetLogicalDescendants().OfType<Button>(), b => b.Content as string == "Open tickets.example");
    }

    [AvaloniaFact]
    public async Task Job15_Logout_CancelKeepsTheSession_ConfirmClosesTheWindowAndDropsItsPages()
    {
        var windowManager = await SignInEmployeeAsync();
        windowManager.ShowConfig();
        var (main, configPage) = await ShowingAsync<ConfigPage>();
        // NavLogout is the main window's logout button, which is visible for a signed-in employee.
        var logout = main.FindControl<Button>("NavLogout")!;
        Assert.True(logout.IsVisible);

        // Raising Click directly runs the button's handler without any pointer input.
        logout.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.True(await WaitUntil(() => Open<LogoutConfirmDialog>().Count == 1));
        ((LogoutConfirmDialogViewModel)Open<LogoutConfirmDialog>()[0].DataContext!).CancelCommand.Execute(null);
        // Cancel closes the dialog and leaves the session, the window and the cached page as they
        // were.
        Assert.True(await WaitUntil(() => Open<LogoutConfirmDialog>().Count == 0));
        Assert.True(main.IsVisible);
        // The same instance shows the config page was reused, not rebuilt.
        Assert.Same(configPage, (await ShowingAsync<ConfigPage>()).Page);

        logout.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.True(await WaitUntil(() => Open<LogoutConfirmDialog>().Count == 1));
        ((LogoutConfirmDialogViewModel)Open<LogoutConfirmDialog>()[0].DataContext!).ConfirmCommand.Execute(null);
        // Confirm closes that main window, which drops it from the open list.
        Assert.True(await WaitUntil(() => !Open<MainWindow>().Contains(main)));

        windowManager.ShowConfig();
        // A new page instance shows the cached pages were dropped.
        Assert.NotSame(configPage, (await ShowingAsync<ConfigPage>()).Page);
        // Logs out again so the shared app is left signed out for other tests.
        windowManager.Logout();
    }
}
