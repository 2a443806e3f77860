/*
 * Tests the update rollback bookkeeping in UpdateGuard and the version reading in AppVersion. The
 * constructor configures AppUpdater with a fresh temporary data directory, and Dispose deletes it,
 * so each test works in its own directory. The rollback tests call the guard in boot order: record
 * a pending update, check for a revert target on each boot, then confirm health or record crashes.
 */
using SelmeMex.Updates;

namespace SelmeMex.Tests;

/// <summary>Update rollback bookkeeping and version reading, through SelmeMex.Updates.</summary>
public sealed class UpdatesTests : IDisposable
{
    private readonly string _dataDir = Directory.CreateTempSubdirectory("selmemex-upd-").FullName;

    /// <summary>
    /// xUnit builds a new instance per test, so each test configures the updater with its own
    /// directory.
    /// </summary>
    public UpdatesTests() => AppUpdater.Configure(new UpdateSettings("", _dataDir, "test-"));

    public void Dispose() => Directory.Delete(_dataDir, true);

    [Fact]
    public void UnconfirmedUpdate_IsRevertedOnTheNextBoot_AndConfirmHealthyStopsThat()
    {
        UpdateGuard.RecordPendingUpdate("1.0.0", "1.1.0");
        Assert.False(UpdateGuard.TryGetRevertTarget("1.1.0", out _)); // first boot of 1.1.0
        Assert.True(UpdateGuard.TryGetRevertTarget("1.1.0", out var previous)); // it never confirmed
        Assert.Equal("1.0.0", previous);

        UpdateGuard.RecordPendingUpdate("1.0.0", "1.2.0");
        Assert.False(UpdateGuard.TryGetRevertTarget("1.2.0", out _));
        // Once the new version confirms itself, later boots no longer revert it.
        UpdateGuard.ConfirmHealthy("1.2.0");
        Assert.False(UpdateGuard.TryGetRevertTarget("1.2.0", out _));
        Assert.False(UpdateGuard.TryGetRevertTarget("1.2.0", out _));
    }

    [Fact]
    public void ConfirmedUpdate_ThatKeepsCrashing_IsRevertedToThePreviousVersion()
    {
        UpdateGuard.RecordPendingUpdate("1.0.0", "1.1.0");
        UpdateGuard.ConfirmHealthy("1.1.0");
        UpdateGuard.RecordCrash("1.1.0");
        UpdateGuard.RecordCrash("1.1.0");
        Assert.False(UpdateGuard.TryGetRevertTarget("1.1.0", out _)); // two crashes are tolerated
        // The third crash after confirmation makes the guard revert to the version recorded before
        // the update.
        UpdateGuard.RecordCrash("1.1.0");
        Assert.True(UpdateGuard.TryGetRevertTarget("1.1.0", out var previous));
        Assert.Equal("1.0.0", previous);
    }

    [Fact]
    public void BlockedVersion_IsReportedBlocked()
    {
        UpdateGuard.BlockVersion("1.3.0");
        Assert.True(UpdateGuard.IsBlockedVersion("1.3.0"));
        // Blocking matches the exact version string; a neighbouring version stays allowed.
        Assert.False(UpdateGuard.IsBlockedVersion("1.3.1"));
    }

    [Fact]
    public void AppVersion_ReadsSqVersion_AndFallsBackToTheAssembly()
    {
        // The file sits in the app's base directory, next to the running test assembly.
        var sqVersion = Path.Combine(AppContext.BaseDirectory, "sq.version");
        var fallback = AppVersion.Current;
        Assert.False(string.IsNullOrWhiteSpace(fallback));

        // A package manifest whose version element the reader should prefer over the assembly
        // version.
        File.WriteAllText(sqVersion, "<package><metadata><id>SelmeMex</id><version>9.8.7</version></metadata></package>");
        try
        {
            Assert.Equal("9.8.7", AppVersion.Current);
        }
        finally
        {
            // Deleted in a finally block, so the fallback holds again even when the assertion
            // fails.
            File.Delete(sqVersion);
        }

        Assert.Equal(fallback, AppVersion.Current);
        // Guards against the fallback already equalling the written version, which would make the
        // test prove nothing.
        Assert.NotEqual("9.8.7", fallback);
    }
}
