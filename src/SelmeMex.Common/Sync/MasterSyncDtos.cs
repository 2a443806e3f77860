using System;

namespace SelmeMex.Common.Sync
{
    /// <summary>A project as returned by the sync API.</summary>
    public sealed class ProjectDto
    {
        public long Id { get; set; }
        public string Code { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public bool IsActive { get; set; }
    }

    /// <summary>A task type as returned by the sync API; leave types have IsLeave set.</summary>
    public sealed class TaskTypeDto
    {
        public long Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public bool IsActive { get; set; }
        public bool IsLeave { get; set; }
    }

    /// <summary>An idle/edit reason as returned by the sync API.</summary>
    public sealed class ReasonDto
    {
        public long Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        /// <summary>An IdleType value.</summary>
        public short IdleType { get; set; }
    }

    /// <summary>The employee's profile as returned by the sync API.</summary>
    public sealed class EmployeeProfileDto
    {
        public long EmployeeId { get; set; }
        public string EmployeeCode { get; set; } = string.Empty;
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public DateTime? StartTime { get; set; }
    }
}
