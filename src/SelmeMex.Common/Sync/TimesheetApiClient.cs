/*
 * Wraps the sync API's timesheet calls behind ITimesheetClient, using one HttpClient with a
 * 20-second timeout and shared web-default JSON options. The read methods return rows, the pending
 * state or the default project ID, and they throw InvalidOperationException when the body is JSON
 * null. SaveAsync posts a batch and turns a 400 response, or a 2xx body with IsSuccess false, into
 * TimesheetRejectedException. ReadFailureAsync and JoinFailures build that exception's message
 * from the server's Failures list. On success, the envelope's optional Value is unpacked as the
 * new pending state.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace SelmeMex.Common.Sync
{
    /// <summary>
    /// Calls the sync API to read and save timesheets.
    /// </summary>
    public sealed class TimesheetApiClient : SelmeMex.Contracts.ITimesheetClient
    {
        /// <summary>
        /// Web defaults use camelCase names and case-insensitive matching for every request and
        /// response in this class.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
        private readonly HttpClient _http;

        public TimesheetApiClient(string apiBaseUrl)
        {
            _http = new HttpClient
            {
                BaseAddress = new Uri(apiBaseUrl.TrimEnd('/') + "/"),
                Timeout = TimeSpan.FromSeconds(20)
            };
        }

        /// <summary>Loads the server rows for one date.</summary>
        public async Task<List<TimesheetServerDto>> GetByDateAsync(long employeeId, DateOnly date,
            CancellationToken cancellationToken = default)
        {
            // The date goes into the path as yyyy-MM-dd, and a JSON null body becomes an exception
            // rather than a null list.
            return await _http.GetFromJsonAsync<List<TimesheetServerDto>>(
                $"api/sync/timesheet/{employeeId}/{date:yyyy-MM-dd}", JsonOptions, cancellationToken)
                   ?? throw new InvalidOperationException("The server returned an empty timesheet response.");
        }

        /// <summary>Loads the next unfilled date and close status.</summary>
        public async Task<TimesheetPendingDto> GetPendingAsync(long employeeId, CancellationToken cancellationToken = default)
        {
            return await _http.GetFromJsonAsync<TimesheetPendingDto>(
                $"api/sync/timesheet/pending/{employeeId}", JsonOptions, cancellationToken)
                   ?? throw new InvalidOperationException("The server returned an empty timesheet pending response.");
        }

        /// <summary>Returns the employee's default project ID.</summary>
        public async Task<long> GetDefaultProjectIdAsync(long employeeId, CancellationToken cancellationToken = default)
        {
            // There is no null fallback here, because long is a value type.
            return await _http.GetFromJsonAsync<long>(
                $"api/sync/defaultproject/{employeeId}", JsonOptions, cancellationToken);
        }

        /// <summary>Submits a batch. A rejection throws TimesheetRejectedException; another unsuccessful status throws HttpRequestException.</summary>
        public async Task<TimesheetPendingDto?> SaveAsync(List<TimesheetUploadDto> timesheets, CancellationToken cancellationToken = default)
        {
            using var response = await _http.PostAsJsonAsync(
                "api/sync/timesheet", new TimesheetSyncRequest { Timesheets = timesheets }, JsonOptions, cancellationToken);
            // This check must come before EnsureSuccessStatusCode, which would otherwise throw
            // HttpRequestException and drop the server's failure text.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                throw new TimesheetRejectedException(await ReadFailureAsync(response, cancellationToken));
            }

            response.EnsureSuccessStatusCode();
            var result = await response.Content.ReadFromJsonAsync<ServerResult>(JsonOptions, cancellationToken)
                         ?? throw new InvalidOperationException("The server returned an empty timesheet save response.");
            // A 2xx reply can still report failure, and its Failures list becomes the rejection
            // message.
            if (!result.IsSuccess)
            {
                throw new TimesheetRejectedException(JoinFailures(result.Failures));
            }

            // Value stays a raw JsonElement, so any shape can arrive. Only a JSON object is turned
            // into TimesheetPendingDto. An absent value, null, array or scalar returns null.
            return result.Value is JsonElement value && value.ValueKind == JsonValueKind.Object
                ? value.Deserialize<TimesheetPendingDto>(JsonOptions)
                : null;
        }

        /// <summary>
        /// Parses the body as the same envelope and uses its failures when there are any. Otherwise
        /// it falls back to the trimmed raw body, or to a generic message when the body is blank.
        /// Example: a plain-text body "  bad date " gives "bad date".
        /// </summary>
        private static async Task<string> ReadFailureAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            var body = await response.Content.ReadAsStringAsync(cancellationToken);
            try
            {
                var result = JsonSerializer.Deserialize<ServerResult>(body, JsonOptions);
                if (result?.Failures?.Count > 0) return JoinFailures(result.Failures);
            }
            catch (JsonException) { }
            return string.IsNullOrWhiteSpace(body) ? "The server rejected this timesheet." : body.Trim();
        }

        private static string JoinFailures(List<string>? failures)
        {
            // Failures are joined with single spaces. Example: ["Hours too high", "Project
            // closed"] becomes "Hours too high Project closed". A null or empty list gives the
            // generic text.
            return failures is { Count: > 0 } ? string.Join(" ", failures) : "The server rejected this timesheet.";
        }

        private sealed class ServerResult
        {
            public bool IsSuccess { get; set; }
            public List<string>? Failures { get; set; }
            public JsonElement? Value { get; set; }
        }
    }

    /// <summary>A timesheet row as returned by the server.</summary>
    public sealed class TimesheetServerDto
    {
        public long Id { get; set; }
        public DateTime EntryDate { get; set; }
        public double Hours { get; set; }
        public string? Description { get; set; }
        public long ProjectId { get; set; }
        public long TaskTypeId { get; set; }
        public bool IsLeave { get; set; }
    }

    /// <summary>The next unfilled date and whether closing is enabled.</summary>
    public sealed class TimesheetPendingDto
    {
        public DateTime? NextUnfilledDate { get; set; }
        public bool IsCloseEnable { get; set; }
    }

    /// <summary>A server-reported rejection of a timesheet save.</summary>
    public sealed class TimesheetRejectedException : Exception
    {
        public TimesheetRejectedException(string message) : base(message) { }
    }
}
