using System.Runtime.InteropServices;

namespace SelmeMex.Common.Constants;

public static class ApplicationConstant
{
    public const string ProjectName = "SelmeMex";
    public const string AppName = "SelmeMex";
    public const string CompanyName = "Pelmedor Technologies Pvt Ltd";
    public const string SchemaName = "public";

    /// <summary>
    /// A mutable process-wide static that stays 0 until something assigns it.
    /// </summary>
    public static long EmpId = 0;

    /// <summary>
    /// hh is the 12-hour clock, so every format with a time carries the AM/PM designator.
    /// </summary>
    public const string DateTimeFormat = "dd/MM/yyyy hh:mm tt"; // whole date time 
    public const string DateTimeWithMonthFormat = "dd MMM yyyy hh:mm tt"; // whole date time with month
    public const string DateFormat = "dd/MM/yyyy"; // only date
    public const string TimeFormat = "hh:mm tt"; // only time


    public static string UpdateFeedUrl
    {
        get
        {
            // The feed is chosen by the running OS, and any other platform gets an empty string.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return $"https://tt-update.example/win-x64";
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                return $"https://tt-update.example/linux-x64";
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                return $"https://tt-update.example/osx-x64";
            else
                return string.Empty;
        }
    }
}
