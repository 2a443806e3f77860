namespace SelmeMex.Service;

/// <summary>The employee whose data the running host serves.</summary>
public sealed class CurrentUserContext
{
    public long EmployeeId { get; set; }
}
