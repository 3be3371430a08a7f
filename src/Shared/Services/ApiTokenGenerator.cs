/*
 * Builds API tokens from a fixed prefix and 32 cryptographically random bytes.
 */
namespace Launcher.Shared.Services;

public static class ApiTokenGenerator
{
    /// <summary>
    /// Hex doubles the bytes to 64 characters, so tokens are 73 characters long.
    /// </summary>
    public static string Create() => "lanmevan_" + Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
}
