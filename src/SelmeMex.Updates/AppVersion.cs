using System.Reflection;
using System.Xml.Linq;

namespace SelmeMex.Updates;

/// <summary>
/// The version a host reports for itself.
///
/// Read from the installed package's <c>sq.version</c> (a small XML file
/// Velopack places next to the app binaries, holding the package's metadata
/// and version). Falls back to the entry assembly's informational version if
/// the file is missing or unreadable (e.g. running without a Velopack install).
/// </summary>
public static class AppVersion
{
    /// <summary>The current version, or <c>1.0.0</c> if nothing reports otherwise.</summary>
    public static string Current => TryReadFromSqVersion() ?? FallbackAssemblyVersion;

    private static string? TryReadFromSqVersion()
    {
        try
        {
            // sq.version is expected beside the app binaries; a missing file means this is not a
            // Velopack install.
            string path = Path.Combine(AppContext.BaseDirectory, "sq.version");
            if (!File.Exists(path)) return null;

            XElement? root = XDocument.Load(path).Root;
            // Matches by local name only, so a namespaced nuspec-style file is read the same as a
            // plain one.
            var version = root?.Elements().FirstOrDefault(e => e.Name.LocalName == "metadata")
                ?.Elements().FirstOrDefault(e => e.Name.LocalName == "version")?.Value;

            return string.IsNullOrWhiteSpace(version) ? null : version;
        }
        catch { return null; }
    }

    private static string FallbackAssemblyVersion
    {
        get
        {
            var asm = Assembly.GetEntryAssembly() ?? typeof(AppVersion).Assembly;

            var info = asm.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            if (!string.IsNullOrWhiteSpace(info))
                return info.Split('+')[0];

            return asm.GetName().Version?.ToString() ?? "1.0.0";
        }
    }
}
