using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace SelmeMex.App;

/// <summary>
/// The app's semantic version for display, settings, and update diagnostics.
/// Read from the sq.version file next to the executable; falls back to the
/// assembly's informational version, then to the assembly version.
/// </summary>
public static class AppVersion
{
    /// <summary>
    /// Recomputed on every access, so the file is read again each time.
    /// </summary>
    public static string Current => TryReadFromSqVersion() ?? FallbackAssemblyVersion;

    private static string? TryReadFromSqVersion()
    {
        try
        {
            string path = Path.Combine(AppContext.BaseDirectory, "sq.version");
            if (!File.Exists(path))
            {
                return null;
            }

            // Elements are matched by LocalName, so any XML namespace on the file is ignored.
            XElement? metadata = XDocument.Load(path).Root?
                .Elements()
                .FirstOrDefault(e => e.Name.LocalName == "metadata");
            string? version = metadata?.Elements()
                .FirstOrDefault(e => e.Name.LocalName == "version")?.Value;
            // A blank version counts as missing and falls through to the assembly version.
            return string.IsNullOrWhiteSpace(version) ? null : version;
        }
        catch
        {
            return null;
        }
    }

    private static string FallbackAssemblyVersion
    {
        get
        {
            // The informational version carries the semantic number (e.g.
            // '1.0.0-alpha.7'); any '+' build metadata suffix is dropped.
            Assembly assembly = typeof(AppVersion).Assembly;
            string? informational = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()
                ?.InformationalVersion;
            if (!string.IsNullOrWhiteSpace(informational))
            {
                // For example, '1.0.0-alpha.7+abc' becomes '1.0.0-alpha.7'. Split always returns
                // at least one element.
                return informational.Split('+')[0];
            }

            // Last resort when the assembly carries no version at all.
            return assembly.GetName().Version?.ToString() ?? "1.0.0";
        }
    }
}
