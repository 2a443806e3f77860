/*
 * Carries the login fields that AuthApiClient.LoginAsync posts as camel-cased JSON; each string
 * starts empty rather than null.
 */
using SelmeMex.Common.Enums;

namespace SelmeMex.Common.Auth;

/// <summary>
/// Body of POST /api/token.
/// </summary>
public sealed class LoginRequest
{
    public long EmployeeId { get; init; }

    /// <summary>
    /// Sent as its number, since the web JSON options add no enum converter.
    /// </summary>
    public LoginType LoginType { get; init; }

    public string Username { get; init; } = string.Empty;

    public string Password { get; init; } = string.Empty;

    public string TimeZone { get; init; } = string.Empty;

    public string Idtoken { get; init; } = string.Empty;
}
