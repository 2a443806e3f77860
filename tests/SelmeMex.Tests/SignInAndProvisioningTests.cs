/*
 * Drives LoginViewModel and ConfigViewModel through their commands against StandInServer, then
 * checks the messages and events they produce. The sign-in test tries empty, unknown and non-admin
 * credentials before an accepted admin. The provisioning tests submit this device, approve it
 * through the server's test endpoints, and check the stored DeviceProvisioning record, the
 * imported profile, and how a reopened view model shows the approval. A last test checks that an
 * HTTP 500 on the status lookup leaves the stored record as it was.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using SelmeMex.Common.Auth;
using SelmeMex.Common.DeviceProvisioning;
using SelmeMex.Common.Enums;
using SelmeMex.Data.Bootstrap;
using SelmeMex.Helper.Platform;
using SelmeMex.ViewModel;

namespace SelmeMex.Tests;

/// <summary>Admin sign-in and device provisioning through their view models, against the stand-in.</summary>
public sealed class SignInAndProvisioningTests(StandInServer server) : IClassFixture<StandInServer>
{
    [Fact]
    public async Task AdminSignIn_RefusesEmptyFields_WrongUsersAndNonAdmins_AndLetsAnAdminIn()
    {
        // Counts AdminSignedIn raises, so the test can check that only the successful attempt
        // fires it.
        var vm = new LoginViewModel(new AuthApiClient(server.BaseUrl), new DeviceProvisioningApiClient(server.BaseUrl));
        var signedIn = 0;
        vm.AdminSignedIn += () => signedIn++;

        // Sets both fields, runs the command to completion and returns its error; IsBusy must be
        // cleared after every attempt, failed ones included.
        async Task<string?> SignIn(string user, string password)
        {
            (vm.EmployeeNumberOrEmail, vm.Password) = (user, password);
            await vm.AdminLoginCommand.ExecuteAsync(null);
            Assert.False(vm.IsBusy);
            return vm.ErrorMessage;
        }

        // A whitespace-only password counts as empty, so no request is expected to be needed for
        // this message.
        Assert.Equal("Enter your username and password.", await SignIn("A001", " "));
        Assert.Equal("Invalid employee number/email or password.", await SignIn("Z999", "secret"));
        // Code 0011 with this password is a real user but not an admin, so it gets the role
        // message rather than the invalid-login message.
        Assert.Equal("Only a Super Admin or IT Admin can configure this device.", await SignIn("0011", "secret"));
        Assert.Equal(0, signedIn);

        // Surrounding spaces and lower case are accepted for the admin's number; a null error
        // means success, and the event fires exactly once.
        Assert.Null(await SignIn(" a001 ", "secret"));
        Assert.Equal(1, signedIn);
    }

    [Fact]
    public async Task Provisioning_SubmitsThisDevice_AndItsApprovalImportsTheEmployeesProfile()
    {
        using var db = new TestDatabase();
        // Uses the real platform service for this machine.
        var vm = new ConfigViewModel(db.Factory, new DeviceProvisioningApiClient(server.BaseUrl), PlatformServiceFactory.Create());
        var approved = new List<long>();
        // What App.OnProvisioningApprovedAsync does with the approval before it starts the host.
        vm.ProvisioningApproved += async employeeId =>
        {
            approved.Add(employeeId);
            await using var context = db.Open();
            // Imports only when no profile exists yet, so a repeated approval does not import a
            // second time.
            if (!await BootstrapService.HasProfileAsync(context)) await BootstrapService.ImportAsync(context, employeeId);
        };

        vm.EmpCode = "0011";
        // Submitting stores a pending request and reports it, but does not raise
        // ProvisioningApproved.
        await vm.SubmitCommand.ExecuteAsync(null);

        Assert.Null(vm.ErrorMessage);
        Assert.StartsWith("Submitted", vm.StatusMessage);
        Assert.Empty(approved);

        // The admin portal approves the request under this device's MAC.
        using var http = server.Http();
        // The server holds exactly one device request, for employee 33; its first MAC is the key
        // the approve endpoint takes.
        var device = Assert.Single((await http.GetFromJsonAsync<JsonElement>("api/stub/deviceinfo")).EnumerateArray());
        Assert.Equal(33, device.GetProperty("employeeId").GetInt64());
        var mac = device.GetProperty("macs")[0].GetString();
        (await http.PostAsync($"api/stub/deviceinfo/{mac}/approve", null)).EnsureSuccessStatusCode();

        // The status check sees the approval, stores it, and raises ProvisioningApproved with the
        // employee id.
        await vm.CheckStatusCommand.ExecuteAsync(null);

        Assert.Null(vm.ErrorMessage);
        Assert.StartsWith("Approved", vm.StatusMessage);
        Assert.Equal([33L], approved);
        await using var after = db.Open();
        var record = await after.DeviceProvisioning.SingleAsync();
        Assert.Equal(("0011", 33L, ApprovalStatusType.Approved), (record.EmpCode, record.EmployeeId, record.ApprovalStatusType));
        // The import in the handler produced exactly one UserInfo row and one UserConfig row.
        Assert.Equal(33, (await after.UserInfo.SingleAsync()).EmployeeId);
        Assert.Equal(33, (await after.UserConfig.SingleAsync()).EmployeeId);

        // A restarted config page shows the stored approval.
        var reopened = new ConfigViewModel(db.Factory, new DeviceProvisioningApiClient(server.BaseUrl), PlatformServiceFactory.Create());
        // InitializeAsync reads the stored record, so the new page shows the code, the submission
        // and the approved status without a new request.
        await reopened.InitializeAsync();
        Assert.Equal(("0011", true), (reopened.EmpCode, reopened.HasSubmission));
        Assert.StartsWith("Approved", reopened.StatusMessage);
    }

    [Fact]
    public async Task CheckStatus_WhenTheServerAnswersWithAnError_KeepsTheStoredSubmission()
    {
        using var db = new TestDatabase();
        await using (var context = db.Open())
        {
            // A pending record as it would be stored after an earlier submission.
            context.DeviceProvisioning.Add(new() { EmpCode = "0011", EmployeeId = 33, ApprovalStatusType = ApprovalStatusType.Pending });
            await context.SaveChangesAsync();
        }

        // A server that answers the status lookup with 500 and a JSON error body.
        var baseUrl = StandInServer.FreeLoopbackUrl();
        using var failing = new System.Net.HttpListener();
        failing.Prefixes.Add(baseUrl);
        failing.Start();
        // Answers only the first request, with status 500 and a JSON body; after that the listener
        // takes no more requests.
        _ = Task.Run(async () =>
        {
            var request = await failing.GetContextAsync();
            request.Response.StatusCode = 500;
            // The u8 literal gives the body as UTF-8 bytes.
            await request.Response.OutputStream.WriteAsync("""{"title":"Internal Server Error","status":500}"""u8.ToArray());
            request.Response.Close();
        });

        var vm = new ConfigViewModel(db.Factory, new DeviceProvisioningApiClient(baseUrl), PlatformServiceFactory.Create()) { EmpCode = "0011" };
        await vm.CheckStatusCommand.ExecuteAsync(null);

        // The error message reports the HTTP status rather than the body's title.
        Assert.StartsWith("The server returned an unexpected response (HTTP 500)", vm.ErrorMessage);
        await using var after = db.Open();
        var record = await after.DeviceProvisioning.SingleAsync();
        // The failed lookup leaves the stored employee and the Pending status unchanged.
        Assert.Equal((33L, ApprovalStatusType.Pending), (record.EmployeeId, record.ApprovalStatusType));
    }
}
