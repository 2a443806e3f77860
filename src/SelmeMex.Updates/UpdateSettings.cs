namespace SelmeMex.Updates;

/// <summary>Host-specific update wiring.</summary>
/// <param name="FeedUrl">The feed URL or local directory packed by
/// <c>vpk pack --releaseDir</c>.</param>
/// <param name="DataDirectory">The host's data directory (holds the update
/// guard's marker file, blocklist and rollback copy).</param>
/// <param name="StatePrefix">Namespaces the update state files so hosts
/// sharing one data directory don't share a rollback state.</param>
/// <param name="BeforeRestart">Called right before an update installs — stop
/// tracking cleanly so Velopack can apply the files and relaunch.</param>
public sealed record UpdateSettings(string FeedUrl, string DataDirectory, string StatePrefix, Action? BeforeRestart = null);
