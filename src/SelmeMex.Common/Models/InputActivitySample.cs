/*
 * One immutable input sample: key, move, click and scroll counts between StartTs and EndTs, with a
 * suspicious flag and reason.
 */
using System.Text.Json.Serialization;
using SelmeMex.Common.Enums;

namespace SelmeMex.Common.Models;

public sealed record InputActivitySample(
    EventType EventType,
    int KeyCount,
    int MoveCount,
    int ClickCount,
    int ScrollCount,
    DateTime StartTs,
    DateTime EndTs,
    bool IsSuspicious,
    SuspiciousType SuspiciousReason);
