using SelmeMex.Common.Sync;

namespace SelmeMex.Contracts
{
    /// <summary>The timesheet calls of the sync API, as TimesheetSyncService uses them.</summary>
    public interface ITimesheetClient
    {
        Task<List<TimesheetServerDto>> GetByDateAsync(long employeeId, DateOnly date, CancellationToken cancellationToken = default);

        Task<TimesheetPendingDto> GetPendingAsync(long employeeId, CancellationToken cancellationToken = default);

        Task<long> GetDefaultProjectIdAsync(long employeeId, CancellationToken cancellationToken = default);

        /// <summary>
        /// SaveAsync may return null, so callers must check the result before using it.
        /// </summary>
        Task<TimesheetPendingDto?> SaveAsync(List<TimesheetUploadDto> timesheets, CancellationToken cancellationToken = default);
    }
}
