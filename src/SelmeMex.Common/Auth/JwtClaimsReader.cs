using System.Text;
using System.Text.Json;

namespace SelmeMex.Common.Auth;

/// <summary>
/// Reads claims from a JWT payload without verifying the signature.
///
/// This only decodes the Base64URL-encoded payload segment. It does NOT validate the issuer,
/// audience, expiry, or signature.
/// </summary>
public static class JwtClaimsReader
{
    /// <summary>
    /// Returns the raw claims of a JWT payload as simple string values.
    /// </summary>
    public static IReadOnlyDictionary<string, string> ReadClaims(string jwt)
    {
        // Only the second segment is used; extra segments such as a JWE's are ignored.
        string[] parts = jwt.Split('.');
        if (parts.Length < 2)
            throw new FormatException("Not a JWT (expected at least header.payload).");

        // Throws FormatException when the segment is not valid Base64URL, for example a length
        // remainder of 1.
        byte[] payloadBytes = Base64UrlDecode(parts[1]);

        using JsonDocument document = JsonDocument.Parse(Encoding.UTF8.GetString(payloadBytes));

        var claims = new Dictionary<string, string>();
        foreach (JsonProperty property in document.RootElement.EnumerateObject())
        {
            // Strings are unwrapped; numbers, booleans, arrays and objects keep their JSON text,
            // so an "exp" of 1700000000 is returned as "1700000000" and an array keeps its
            // brackets.
            claims[property.Name] = property.Value.ValueKind == JsonValueKind.String
                ? property.Value.GetString()!
                : property.Value.GetRawText();
        }

        return claims;
    }

    private static byte[] Base64UrlDecode(string input)
    {
        string normalized = input.Replace('-', '+').Replace('_', '/');
        // Restores the padding Base64URL drops: a 6-character segment gets "==", a 7-character one
        // "=".
        normalized = (normalized.Length % 4) switch
        {
            2 => normalized + "==",
            3 => normalized + "=",
            _ => normalized
        };

        return Convert.FromBase64String(normalized);
    }
}

/// <summary>
/// Local hashing helpers: a salted PBKDF2-SHA256 hash of a password and its verification.
/// </summary>
public static class LocalCredentialHasher
{
    /// <summary>
    /// Changing any of these three constants makes stored hashes unverifiable, since Verify
    /// recomputes with the same values.
    /// </summary>
    private const int SaltSizeBytes = 16;
    private const int HashSizeBytes = 32;
    private const int Iterations = 100_000;

    /// <summary>
    /// Returns a fresh salted hash of the password.
    /// </summary>
    public static (byte[] Hash, byte[] Salt) Hash(string password)
    {
        // A fresh random salt per call, so the same password yields different hashes; the salt
        // must be stored beside the hash.
        byte[] salt = System.Security.Cryptography.RandomNumberGenerator.GetBytes(SaltSizeBytes);
        byte[] hash = System.Security.Cryptography.Rfc2898DeriveBytes.Pbkdf2(
            password,
            salt,
            Iterations,
            System.Security.Cryptography.HashAlgorithmName.SHA256,
            HashSizeBytes);

        return (hash, salt);
    }

    /// <summary>
    /// Returns true if the password matches a stored hash/salt pair. Uses a constant-time comparison.
    /// </summary>
    public static bool Verify(string password, byte[] hash, byte[] salt)
    {
        byte[] computed = System.Security.Cryptography.Rfc2898DeriveBytes.Pbkdf2(
            password,
            salt,
            Iterations,
            System.Security.Cryptography.HashAlgorithmName.SHA256,
            HashSizeBytes);

        // A stored hash of a different length simply returns false.
        return System.Security.Cryptography.CryptographicOperations.FixedTimeEquals(computed, hash);
    }
}
