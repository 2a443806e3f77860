using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Linq;
using System.Net.Http.Json;
using System.Text.Json;
using SelmeMex.Common.Enums;

namespace SelmeMex.Common.DeviceProvisioning;

/// <summary>
/// Talks to the server's device info endpoints. Admin operations (VerifyAdminAccessAsync)
/// carry the admin's session token as the Bearer token.
/// </summary>
public sealed class DeviceProvisioningApiClient
{
    /// <summary>
    /// Web defaults use camelCase names and case-insensitive property matching when reading.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    private readonly HttpClient _http;

    public DeviceProvisioningApiClient(string apiBaseUrl)
    {
        // The trailing slash makes relative paths such as api/deviceinfo/... append to the base
        // path instead of replacing its last segment.
        _http = new HttpClient
        {
            BaseAddress = new Uri(apiBaseUrl.TrimEnd('/') + "/"),
            Timeout = TimeSpan.FromSeconds(20)
        };
    }

    public async Task<DeviceInfoStatusResponse> ProvisionAsync(
        ProvisionDeviceRequest request,
        CancellationToken cancellationToken = default)
    {
        using var response = await _http.PostAsJsonAsync("api/deviceinfo/provision", request, JsonOptions, cancellationToken);
        var result = await ReadApiResultAsync<DeviceInfoStatusResponse>(response, cancellationToken);

        // A non-success status, an empty body or IsSuccess false all count as a rejection. The
        // first server failure message is shown when there is one.
        if (!response.IsSuccessStatusCode || result is null || !result.IsSuccess)
        {
            throw new DeviceProvisioningApiException(
                result?.Failures?.FirstOrDefault() ?? "The server rejected the request.");
        }

        // Even a successful result with a null Value is treated as an error.
        return result.Value ?? throw new DeviceProvisioningApiException("The server returned an empty response.");
    }

    public async Task<DeviceInfoStatusResponse?> GetStatusByMacAsync(
        string macId,
        CancellationToken cancellationToken = default)
    {
        // The MAC is escaped so that its colons go into the path segment as data.
        using var response = await _http.GetAsync($"api/deviceinfo/{Uri.EscapeDataString(macId)}", cancellationToken);

        // An empty body yields null. A failure status with a body, such as a JSON error, and a
        // body that is not JSON become an exception below.
        var raw = await response.Content.ReadAsStringAsync(cancellationToken);
        if (string.IsNullOrWhiteSpace(raw))
        {
            // An empty/204 body instead of JSON means there is no status to report.
            return null;
        }

        if (!response.IsSuccessStatusCode)
        {
            throw new DeviceProvisioningApiException(DescribeUnexpectedResponse(response.StatusCode, raw));
        }

        try
        {
            return JsonSerializer.Deserialize<DeviceInfoStatusResponse>(raw, JsonOptions);
        }
        catch (JsonException)
        {
            throw new DeviceProvisioningApiException(DescribeUnexpectedResponse(response.StatusCode, raw));
        }
    }

    /// <summary>
    /// Reads a response body as an <see cref="ApiResult{T}"/>, or returns null when the body is empty
    /// (e.g. a 204 response). Anything that is not valid JSON is reported as a clear
    /// failure instead of surfacing the deserializer's "expected value" internals to the admin.
    /// </summary>
    private static async Task<ApiResult<T>?> ReadApiResultAsync<T>(
        HttpResponseMessage response,
        CancellationToken cancellationToken)
    {
        var raw = await response.Content.ReadAsStringAsync(cancellationToken);
        if (string.IsNullOrWhiteSpace(raw))
        {
            return null;
        }

        try
        {
            return JsonSerializer.Deserialize<ApiResult<T>>(raw, JsonOptions);
        }
        catch (JsonException)
        {
            throw new DeviceProvisioningApiException(DescribeUnexpectedResponse(response.StatusCode, raw));
        }
    }

    /// <summary>
    /// For example, a 500-character body shows its first 200 characters followed by an ellipsis.
    /// </summary>
    private static string DescribeUnexpectedResponse(System.Net.HttpStatusCode statusCode, string raw)
    {
        // Truncated so the message stays readable in a tray balloon / dialog.
        var snippet = raw.Length > 200 ? raw[..200] + "…" : raw;
        return $"The server returned an unexpected response (HTTP {(int)statusCode}): {snippet}";
    }

    /// <summary>
    /// Verifies the admin's credentials against the server before granting access to the admin
    /// console. The admin's session token is sent as the Bearer token. Returns false when the
    /// server answers 403 Forbidden, throws <see cref="HttpRequestException"/> for any other
    /// unsuccessful response or no server connection.
    /// </summary>
    public async Task<bool> VerifyAdminAccessAsync(string accessToken, CancellationToken cancellationToken = default)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, "api/deviceinfo/pending");
        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);

        using var response = await _http.SendAsync(request, cancellationToken);
        // Only 403 is a plain "no". Every other failure status throws from
        // EnsureSuccessStatusCode.
        if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
        {
            return false;
        }

        response.EnsureSuccessStatusCode();
        return true;
    }
}
