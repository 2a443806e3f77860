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
    /// Calls the sync API to download master data, the profile and the day's activity.
    /// </summary>
    public sealed class MasterSyncApiClient : SelmeMex.Contracts.ISyncUploadClient
    {
        /// <summary>
        /// Web defaults match camelCase property names case-insensitively and accept numbers
        /// written as JSON strings.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
        private readonly HttpClient _http;

        public MasterSyncApiClient(string apiBaseUrl)
        {
            // The base URL always ends in exactly one slash, so relative paths such as
            // "api/sync/tasktype" are appended to its path instead of replacing its last segment.
            // A null apiBaseUrl throws here. Each request is limited to 20 seconds.
            _http = new HttpClient
            {
                BaseAddress = new Uri(apiBaseUrl.TrimEnd('/') + "/"),
                Timeout = TimeSpan.FromSeconds(20)
            };
        }

        /// <summary>The projects the employee can book on.</summary>
        public Task<List<ProjectDto>> GetProjectsAsync(long employeeId, CancellationToken cancellationToken = default)
            => GetListAsync<ProjectDto>($"api/sync/project/{employeeId}", cancellationToken);

        public Task<List<TaskTypeDto>> GetTaskTypesAsync(CancellationToken cancellationToken = default)
            => GetListAsync<TaskTypeDto>("api/sync/tasktype", cancellationToken);

        public Task<List<ReasonDto>> GetReasonsAsync(CancellationToken cancellationToken = default)
            => GetListAsync<ReasonDto>("api/sync/reason", cancellationToken);

        public Task<List<AnnouncementDto>> GetAnnouncementsAsync(CancellationToken cancellationToken = default)
            => GetListAsync<AnnouncementDto>("api/sync/announcement", cancellationToken);

        /// <summary>The employee's profile; null on 404 or an empty body.</summary>
        public async Task<EmployeeProfileDto?> GetProfileAsync(long employeeId, CancellationToken cancellationToken = default)
        {
            using var response = await _http.GetAsync($"api/sync/profile/{employeeId}", cancellationToken);
            // Only 404 is read as "no profile". Any other failure status throws from
            // EnsureSuccessStatusCode.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }

            response.EnsureSuccessStatusCode();
            var raw = await response.Content.ReadAsStringAsync(cancellationToken);
            return string.IsNullOrWhiteSpace(raw) ? null : JsonSerializer.Deserialize<EmployeeProfileDto>(raw, JsonOptions);
        }

        /// <summary>The employee's activity rows for one date.</summary>
        public Task<List<UserActivityDownloadDto>> GetActivityAsync(long employeeId, DateOnly date, CancellationToken cancellationToken = default)
            => GetListAsync<UserActivityDownloadDto>($"api/sync/activity/{employeeId}/{date:yyyy-MM-dd}", cancellationToken);

        /// <summary>
        /// GetFromJsonAsync throws on any non-success status, including 404, unlike
        /// GetProfileAsync.
        /// </summary>
        private async Task<List<T>> GetListAsync<T>(string path, CancellationToken cancellationToken)
        {
            // A JSON null body is read as an empty list.
            return await _http.GetFromJsonAsync<List<T>>(path, JsonOptions, cancellationToken) ?? new List<T>();
        }
    }
}
