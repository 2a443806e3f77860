using SelmeMex.Common.Sync;

namespace SelmeMex.Contracts
{
    /// <summary>The activity download of the sync API, as ActivityRestoreService uses it.</summary>
    public interface ISyncUploadClient
    {
        Task<List<UserActivityDownloadDto>> GetActivityAsync(long employeeId, DateOnly date, CancellationToken cancellationToken = default);
    }
}
