/*
 * Holds the data exchanged with the device info endpoints through DeviceProvisioningApiClient.
 * ProvisionAsync posts a ProvisionDeviceRequest and expects an ApiResult wrapping a
 * DeviceInfoStatusResponse, while GetStatusByMacAsync reads a bare DeviceInfoStatusResponse. When
 * an ApiResult fails, its first Failures entry becomes the DeviceProvisioningApiException message.
 */
using System;
using System.Collections.Generic;
using SelmeMex.Common.Enums;

namespace SelmeMex.Common.DeviceProvisioning;

// JSON shapes below are serialized camelCase (web defaults) for the server's device info endpoints.

public sealed class ProvisionDeviceRequest
{
    public string EmpCode { get; set; } = string.Empty;
    /// <summary>
    /// Properties initialised with null! start out null despite their non-nullable type, unlike the
    /// string.Empty ones, so they are sent as null unless set.
    /// </summary>
    public string DesktopName { get; set; } = null!;
    public string DesktopUserName { get; set; } = null!;
    public string OsName { get; set; } = string.Empty;
    public string OsVersion { get; set; } = string.Empty;
    public string EthernetMac { get; set; } = null!;
    public string WifiMac { get; set; } = null!;
    public string SerialNo { get; set; } = null!;
    public string Uuid { get; set; } = null!;
    public string MachineGuid { get; set; } = null!;
    public string Platform { get; set; } = string.Empty;
    public string TrackerVersion { get; set; } = null!;
    public string SubVersion { get; set; } = null!;
    public string CpuName { get; set; } = null!;
    public int CpuCores { get; set; }
    public int CpuLogicalProcessors { get; set; }
    public int CpuMaxClockSpeed { get; set; }
    public int TotalRam { get; set; }
}

public sealed class DeviceInfoStatusResponse
{
    public long EmployeeId { get; set; }
    public ApprovalStatusType ApprovalStatusType { get; set; }
}

public sealed class ApiResult<T>
{
    public bool IsSuccess { get; set; }
    public T? Value { get; set; }
    public List<string>? Failures { get; set; }
}

public sealed class DeviceProvisioningApiException : Exception
{
    public DeviceProvisioningApiException(string message)
        : base(message)
    {
    }
}
