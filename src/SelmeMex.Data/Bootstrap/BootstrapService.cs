using Microsoft.EntityFrameworkCore;
using SelmeMex.Common.Enums;
using SelmeMex.Data.Extensions;
using SelmeMex.Domain.Entities;

namespace SelmeMex.Data.Bootstrap;

/// <summary>
/// Represents the bootstrap service.
/// </summary>
public static class BootstrapService
{
  /// <summary>
  /// Imports the asynchronous.
  /// </summary>
  /// <param name="context">The context.</param>
  /// <param name="employeeId">The employee identifier.</param>
  public static async Task ImportAsync(DatabaseContext context, long employeeId, CancellationToken cancellationToken = default)
  {
    // Seed: UserInfo (first-launch profile)
    var userInfo = new UserInfo
    {
      Id = employeeId,
      EmployeeId = employeeId,
      LastSync = DateTime.Now
    };

    // Creation stamping is used because Id is already the employee id, so PopulateMetaData would
    // treat it as an update.
    userInfo.PopulateCreationMetaData("System");
    context.UserInfo.Add(userInfo);

    // Seed: UserConfig with defaults
    var userConfig = new UserConfig
    {
      EmployeeId = employeeId,
      AgentModeType = AgentModeType.Auto,
      IdleTimeoutInterval = 300,
      ScreenshotInterval = 600,
      MouseMonitorInterval = 5,
      KeyStrokeInterval = 30,
      DataSyncInterval = 300,
      IsScreenshotCapture = false,
      IsLiveStreamEnable = false,
      LiveStreamInterval = 0,
      IsAutoApproval = false,
      ThemePreference = ThemePreference.Default,
      RefJson = "{}"
    };

    // UserConfig has no Id set here, so PopulateMetaData takes the creation branch and sets Active
    // status.
    userConfig.PopulateMetaData("System");
    context.UserConfig.Add(userConfig);

    // Both rows are saved together in one call; running this twice for the same employee adds a
    // second UserInfo with the same key.
    await context.SaveChangesAsync(cancellationToken);
  }

  /// <summary>
  /// Checks whether the UserInfo table contains any profile data.
  /// </summary>
  /// <param name="context">The context.</param>
  public static Task<bool> HasProfileAsync(DatabaseContext context, CancellationToken cancellationToken = default)
  {
    // True once any profile row exists, whatever its employee, which lets callers seed only on
    // first launch.
    return context.UserInfo.AnyAsync(cancellationToken);
  }
}
