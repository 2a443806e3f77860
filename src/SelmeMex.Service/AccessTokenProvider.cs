namespace SelmeMex.Service;

using SelmeMex.Common.Auth;
using SelmeMex.Common.Enums;
using SelmeMex.Data;
using SelmeMex.Data.Extensions;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

/// <summary>
/// Hands out the cached Product-API access token, refreshing it against the
/// Product API when it is close to expiry. Background tasks do not get the
/// Web client's token handling, so uploads/downloads go through here instead.
/// </summary>
public sealed class AccessTokenProvider(
    IDbContextFactory<DatabaseContext> dbFactory,
    AuthApiClient authApiClient,
    ILogger<AccessTokenProvider> logger)
{
    /// <summary>Refresh this far ahead of the recorded expiry, so a token
    /// cannot lapse mid-sync.</summary>
    private static readonly TimeSpan TokenRefreshBuffer = TimeSpan.FromMinutes(5);

    private readonly IDbContextFactory<DatabaseContext> _dbFactory = dbFactory;
    private readonly AuthApiClient _authApiClient = authApiClient;
    private readonly ILogger<AccessTokenProvider> _logger = logger;
    // Several callers may ask for a token at once, and the refresh grant rotates
    // the refresh token — so refreshes must be serialized, or two overlap and the
    // second presents a just-rotated token the server no longer accepts.
    private readonly SemaphoreSlim _refreshGate = new(1, 1);

    /// <summary>
    /// The access token, silently refreshed when it is within
    /// <see cref="TokenRefreshBuffer"/> of expiry. Null when nobody is logged in.
    /// A failed refresh is logged and the (possibly stale) token returned — the
    /// upload then fails its own way instead of this provider throwing.
    /// </summary>
    public async Task<string?> GetValidTokenAsync(CancellationToken ct = default)
    {
        // Serialized end to end — reads included — so a caller can never read the
        // rows another caller is mid-way through rotating.
        await _refreshGate.WaitAsync(ct);
        try
        {
            await using var context = await _dbFactory.CreateDbContextAsync(ct);

            var userInfo = await context.UserInfo.FirstOrDefaultAsync(ct);
            if (userInfo?.AuthToken is null)
            {
                return null;
            }

            // A missing expiry counts as expired, so a token whose lifetime was never recorded is
            // refreshed on every call rather than trusted indefinitely.
            if (userInfo.TokenExpiry is null || userInfo.TokenExpiry <= DateTime.UtcNow.Add(TokenRefreshBuffer))
            {
                // Without a refresh token nothing can be renewed; the cached access token is
                // returned as it stands and the request decides.
                if (!string.IsNullOrWhiteSpace(userInfo.RefreshToken))
                {
                    try
                    {
                        var refreshed = await _authApiClient.RefreshAsync(
                            userInfo.RefreshToken,
                            GetIanaTimeZoneId(),
                            ct);

                        // Both tokens and the expiry are written together before saving, so the
                        // stored refresh token always matches the grant that issued the access
                        // token.
                        userInfo.AuthToken = refreshed.AccessToken;
                        userInfo.RefreshToken = refreshed.RefreshToken;
                        // The expiry is measured from receipt, not issue; e.g. ExpiresIn 3600 read
                        // at 09:00 UTC gives 10:00, and the next refresh falls due from 09:55.
                        userInfo.TokenExpiry = DateTime.UtcNow.AddSeconds(refreshed.ExpiresIn);
                        userInfo.PopulateMetaData("System", StatusType.Pushed);

                        // If this save throws, the warning below is logged and the in-memory token
                        // returned, but the rows keep the previous refresh token.
                        await context.SaveChangesAsync(ct);
                    }
                    catch (Exception ex)
                    {
                        // Offline or the refresh token has lapsed/been revoked — fall
                        // back to the cached access token; the request itself decides.
                        _logger.LogWarning(
                            ex,
                            "Access token refresh skipped — server unreachable, refresh token expired/revoked, or request failed");
                    }
                }
            }

            // After a caught refresh failure this is the token that was already cached.
            return userInfo.AuthToken;
        }
        catch (Exception ex)
        {
            // Only a failed read, or cancellation while reading, reaches here; callers then see
            // the same null as when nobody is logged in.
            _logger.LogWarning(ex, "Could not read the cached access token");
            return null;
        }
        finally
        {
            // Released in finally so a throw or cancellation cannot leave the gate held and block
            // every later caller.
            _refreshGate.Release();
        }
    }

    /// <summary>
    /// The system's IANA time-zone id (e.g. "Asia/Kuala_Lumpur") — sent with the
    /// refresh grant. A Windows zone id is translated to its IANA id; when no
    /// translation exists the zone's own id is sent.
    /// </summary>
    private static string GetIanaTimeZoneId()
    {
        var zone = TimeZoneInfo.Local;
        if (zone.HasIanaId)
        {
            // On platforms using IANA zones the local id is already IANA and needs no translation.
            return zone.Id;
        }
        return TimeZoneInfo.TryConvertWindowsIdToIanaId(zone.Id, out var iana) ? iana : zone.Id;
    }
}
