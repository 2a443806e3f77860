using System.Security.Cryptography;
using System.Text;

namespace SelmeMex.Common.Auth;

/// <summary>
/// Encrypts a password with the server's public RSA key (PKCS#1 padding) and Base64-encodes
/// the ciphertext.
/// </summary>
public static class RsaPasswordEncryptor
{
    /// <summary>
    /// Must match the server's private key; replacing it requires a matching server change.
    /// </summary>
    private const string PublicKeyPem =
        "-----BEGIN PUBLIC KEY-----\n" +
        "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAruzidSHRz8Pk6wy/aw3z\n" +
        "U1lp+pB6BGU1LxsWGJMsJ2dRCks5+G3MBGttwOHwIMd42+PTy4tIwxBg3yI7yf2C\n" +
        "mOKz+7UaG/pVQII4HfRmMxN7K5W9lf6+GSnmCdxDBtWc/4/AtRNrwHkDHwwK6bPn\n" +
        "mysKZ9ymfxAT3MxKE9HpOUPaZzqqGEw7LbGW9nIWpAiBcbRTgvGRDsOuq4XVVDka\n" +
        "v8H06TRgFrUtJ1HffIdW4XDJ/hUbAtzD3sLwomH4o0cLv/gnntf6HZNs51axB5Ep\n" +
        "qIWXPSyHHd6Wi6Suij9/PDmrhTfOQSrrLrGxtOvchGO5H6IxGJJEhPYbozlGvJ90\n" +
        "iQIDAQAB\n" +
        "-----END PUBLIC KEY-----";

    /// <summary>
    /// Encrypts a plaintext password into a Base64-encoded string ready to send as
    /// LoginRequest.Password.
    /// </summary>
    public static string EncryptAndEncode(string plaintext)
    {
        using var rsa = RSA.Create();
        // The key is parsed again on every call.
        rsa.ImportFromPem(PublicKeyPem);

        // With PKCS#1 padding and this 2048-bit key, plaintext over 245 UTF-8 bytes makes Encrypt
        // throw CryptographicException.
        byte[] cipherBytes = rsa.Encrypt(Encoding.UTF8.GetBytes(plaintext), RSAEncryptionPadding.Pkcs1);

        return Convert.ToBase64String(cipherBytes);
    }
}
