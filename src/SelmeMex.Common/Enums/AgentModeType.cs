/*
 * Defines the enums shared by the common code, most of them short-backed, with Description
 * attributes giving display text for each value. LoginType and ApprovalStatusType are int-backed
 * and carry no descriptions. The numbers are what gets written out, since the web JSON defaults
 * add no enum converter, so existing values must keep their numbers.
 */
using System.ComponentModel;

namespace SelmeMex.Common.Enums;

/// <summary>
/// Unknown = 0 is also the value an unset field of this type holds.
/// </summary>
public enum AgentModeType : short
{
    [Description("Unknown")]
    Unknown = 0,

    [Description("Interactive")]
    Interactive = 1,

    [Description("Silent")]
    Silent = 2,

    [Description("Auto")]
    Auto = 3,
}

/// <summary>
/// Display text can differ from the member name; Pending shows as "Pending Approval".
/// </summary>
public enum ApprovalStatus : short
{
    [Description("None")]
    None = 0,

    [Description("Pending Approval")]
    Pending = 1,

    [Description("Approved")]
    Approved = 2,

    [Description("Rejected")]
    Rejected = 3,
}

/// <summary>
/// Reuses ApprovalStatus numbers 0 to 2 but is int-backed, has no descriptions and has no Rejected
/// member.
/// </summary>
public enum ApprovalStatusType
{
    Unknown = 0,
    Pending = 1,
    Approved = 2,
}

/// <summary>
/// There is no zero member, so a default-initialized value is 0 and names none of these.
/// </summary>
public enum EventStatusType : short
{
    [Description("Enabled")]
    Enabled = 1,

    [Description("Disabled")]
    Disabled = 2,

    [Description("In Progress")]
    InProgress = 3,

    [Description("Completed")]
    Completed = 4,
}

public enum EventType : short
{
    [Description("Unknown")]
    Unknown = 0,

    [Description("Active")]
    Active = 1,

    [Description("Idle")]
    Idle = 2,

    [Description("Keyboard Activity")]
    KeyboardActivity = 3,

    [Description("Mouse Activity")]
    MouseActivity = 4,

    [Description("Away")]
    Away = 5,

    [Description("User Activity")]
    UserActivity = 6,

    [Description("App Switch")]
    AppSwitch = 7,

    [Description("Application")]
    Application = 8,
}

public enum IdleType : short
{
    [Description("Unknown")]
    Unknown = 0,

    [Description("Working")]
    Working = 1,

    [Description("Not Working")]
    NotWorking = 2,

    [Description("Both")]
    Both = 3,
}

public enum InfoType : short
{
    [Description("Unknown")]
    Unknown = 0,

    [Description("Reminder")]
    Reminder = 1,

    [Description("Important")]
    Important = 2,
}

/// <summary>
/// LoginRequest.LoginType uses this, so a request built without setting it sends None = 0.
/// </summary>
public enum LoginType
{
    None = 0,

    Direct = 1,

    Microsoft = 2,
}

/// <summary>
/// Numbering runs 1 to 8 and then jumps to Unknown = 98 and Others = 99, which leaves 9 to 97
/// unused.
/// </summary>
public enum ReasonType : short
{
    [Description("Meeting")]
    Meeting = 1,

    [Description("Discussion")]
    Discussion = 2,

    [Description("Organization Meetings")]
    OrganizationMeetings = 3,

    [Description("Taking Interviews")]
    TakingInterviews = 4,

    [Description("Lunch")]
    Lunch = 5,

    [Description("Funtastic Event")]
    FuntasticEvent = 6,

    [Description("On Permission")]
    OnPermission = 7,

    [Description("Dinner")]
    Dinner = 8,

    [Description("Unknown")]
    Unknown = 98,

    [Description("Others")]
    Others = 99,
}

/// <summary>
/// Like EventStatusType, this enum starts at 1, so a default value of 0 matches no member.
/// </summary>
public enum StatusType : short
{
    [Description("Enabled")]
    Enabled = 1,

    [Description("Disabled")]
    Disabled = 2,

    [Description("Deleted")]
    Deleted = 3,

    [Description("Active")]
    Active = 4,

    [Description("Edited")]
    Edited = 5,

    [Description("Pushed")]
    Pushed = 6,

    [Description("Synced")]
    Synced = 7,
}

/// <summary>
/// Unknown = 0 is what a default value holds; the other members are numbered 1 to 4.
/// </summary>
public enum SuspiciousType : short
{
    [Description("Unknown")]
    Unknown = 0,

    [Description("High-speed typing")]
    HighSpeedTyping = 1,

    [Description("Very high keystroke")]
    VeryHighKeystroke = 2,

    [Description("High mouse movement")]
    HighMouseMovement = 3,

    [Description("High mouse clicks")]
    HighMouseClicks = 4,
}

/// <summary>
/// Only 16, 21 and 22 are defined, so 0 and every other number fall outside the named members.
/// </summary>
public enum TaskType : short
{
    [Description("FullDay")]
    FullDay = 16,

    [Description("FirstHalf")]
    FirstHalf = 21,

    [Description("SecondHalf")]
    SecondHalf = 22,
}

/// <summary>
/// Light is 0, so an unset preference reads as Light, not Default = 3.
/// </summary>
public enum ThemePreference : short
{
    [Description("Light")]
    Light = 0,

    [Description("Dark")]
    Dark = 1,

    [Description("System")]
    System = 2,

    [Description("Default")]
    Default = 3,
}
