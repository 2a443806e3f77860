namespace SelmeMex.Common.Auth;

/// <summary>
/// Response of POST /api/token and POST /api/ttoken.
/// </summary>
public sealed class LoginResponse
{
    public string AccessToken { get; init; } = string.Empty;

    /// <summary>
    /// Lifetime of the access token as sent by the server.
    /// </summary>
    public int ExpiresIn { get; init; }

    /// <summary>
    /// Null when the server issues no refresh token, in which case RefreshAsync cannot be called.
    /// </summary>
    public string? RefreshToken { get; init; }

    /// <summary>
    /// Flags a password issued by the system rather than chosen by the user.
    /// </summary>
    public bool IsSystemPassword { get; init; }
}
