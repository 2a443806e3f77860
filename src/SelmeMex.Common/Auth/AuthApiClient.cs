using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SelmeMex.Common.Auth;

/// <summary>
/// Calls the API's login endpoints (POST /api/token and POST /api/ttoken).
///
/// Every call checks the response status first and throws an AuthApiException carrying the
/// server's message (with HTML tags stripped), or a default message when the server sent none.
/// </summary>
public sealed class AuthApiClient
{
    /// <summary>
    /// Web defaults give camelCase names and case-insensitive matching, so LoginResponse binds to
    /// camelCase JSON such as "accessToken".
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    private readonly HttpClient _http;

    public AuthApiClient(string apiBaseUrl)
    {
        // One HttpClient per instance, reused for every call; a request longer than 12 seconds is
        // cancelled and surfaces as a TaskCanceledException, not an AuthApiException.
        _http = new HttpClient
        {
            BaseAddress = new Uri(apiBaseUrl.TrimEnd('/') + "/"),
            Timeout = TimeSpan.FromSeconds(12)
        };
    }

    /// <summary>
    /// POST /api/token. Returns the login response, or throws AuthApiException when the
    /// server rejects the request or returns an empty body.
    /// </summary>
    public async Task<LoginResponse> LoginAsync(LoginRequest request, CancellationToken cancellationToken = default)
    {
        using HttpResponseMessage response = await _http.PostAsJsonAsync("api/token", request, JsonOptions, cancellationToken);

        if (!response.IsSuccessStatusCode)
        {
            // The error body is read as plain text, so a JSON error object reaches the user as its
            // raw JSON text.
            string message = await response.Content.ReadAsStringAsync(cancellationToken);
            throw new AuthApiException(string.IsNullOrWhiteSpace(message) ? "Login failed. Please check your employee number/email and password." : StripHtml(message));
        }

        // A literal "null" body deserializes to null and is reported as an empty response; a
        // malformed body throws JsonException instead.
        return await response.Content.ReadFromJsonAsync<LoginResponse>(JsonOptions, cancellationToken)
            ?? throw new AuthApiException("The server returned an empty response.");
    }

    /// <summary>
    /// Lazy match removes each tag separately: "&lt;b&gt;Bad&lt;/b&gt; password" becomes "Bad
    /// password". A string that is only tags becomes empty.
    /// </summary>
    private static string StripHtml(string value) => Regex.Replace(value, "<.*?>", string.Empty).Trim();

    /// <summary>
    /// POST /api/ttoken. Exchanges a refresh token from a previous login for a fresh
    /// LoginResponse; throws AuthApiException when the server rejects the refresh.
    /// </summary>
    public async Task<LoginResponse> RefreshAsync(string refreshToken, string timeZone, CancellationToken cancellationToken = default)
    {
        // Unlike LoginAsync, the caller passes raw values and this method builds the request body.
        var request = new RefreshTokenRequest { RefreshToken = refreshToken, TimeZone = timeZone };

        using HttpResponseMessage response = await _http.PostAsJsonAsync("api/ttoken", request, JsonOptions, cancellationToken);

        if (!response.IsSuccessStatusCode)
        {
            string message = await response.Content.ReadAsStringAsync(cancellationToken);
            throw new AuthApiException(string.IsNullOrWhiteSpace(message) ? "Unable to refresh the session. Please sign in again." : StripHtml(message));
        }

        return await response.Content.ReadFromJsonAsync<LoginResponse>(JsonOptions, cancellationToken)
            ?? throw new AuthApiException("The server returned an empty response.");
    }
}

public sealed class AuthApiException : Exception
{
    public AuthApiException(string message) : base(message)
    {
    }
}
