using System;
using System.Collections.Generic;

namespace SelmeMex.Common.Sync
{
    /// <summary>A batch of timesheets sent to the sync API.</summary>
    public sealed class TimesheetSyncRequest
    {
        public List<TimesheetUploadDto> Timesheets { get; set; } = new List<TimesheetUploadDto>();
    }

    /// <summary>One timesheet as uploaded; Hours holds whole minutes.</summary>
    public sealed class TimesheetUploadDto
    {
        public long Id { get; set; }
        public DateTime EntryDate { get; set; }
        public double Hours { get; set; }
        public string Description { get; set; } = string.Empty;
        public long ProjectId { get; set; }
        public long TaskTypeId { get; set; }
        public long EmployeeId { get; set; }
        public bool IsLeave { get; set; }
    }
}
