namespace SelmeMex.Common.Auth;

/// <summary>
/// Body of POST /api/ttoken.
/// </summary>
public sealed class RefreshTokenRequest
{
    /// <summary>
    /// Taken from a previous LoginResponse.RefreshToken.
    /// </summary>
    public string RefreshToken { get; init; } = string.Empty;

    public string TimeZone { get; init; } = string.Empty;
}
