/*
 * Immutable records describe a launcher project's configuration: the project record bundles admin,
 * profiles, news and servers with optional releases, players, accounts and integrations.
 */
namespace Launcher.Shared.Models;

/// <summary>
/// Optional lists and integrations default to null, not empty, so callers must check for null.
/// </summary>
public sealed record LauncherProject(
    string Id,
    string Name,
    string Slogan,
    string AccentColor,
    string ApiBaseUrl,
    string WebsiteUrl,
    string DiscordUrl,
    AdminAccount Admin,
    IReadOnlyList<GameProfile> Profiles,
    IReadOnlyList<NewsPost> News,
    IReadOnlyList<GameServer> Servers,
    string StorageRoot = "storage",
    string CurrentLauncherVersion = "0.0.1b",
    IReadOnlyList<LauncherRelease>? Releases = null,
    PlayerProfile? Player = null,
    AuthIntegration? Auth = null,
    IReadOnlyList<LauncherAuthAccount>? AuthAccounts = null,
    IReadOnlyList<PlayerProfile>? Players = null,
    SkinRestorerIntegration? SkinRestorer = null);

public sealed record AuthIntegration(
    string Type = "Any",
    string CustomEndpoint = "");

/// <summary>
/// Disabled by default, with an empty RCON host and password.
/// </summary>
public sealed record SkinRestorerIntegration(
    bool Enabled = false,
    string RconHost = "",
    int RconPort = 25575,
    string RconPassword = "",
    string ProviderName = "goyga");
/// <summary>
/// Keeps a password hash and salt, never the plain password.
/// </summary>
public sealed record LauncherAuthAccount(
    string Login,
    string PasswordHash,
    string PasswordSalt,
    string UserUuid,
    DateTimeOffset CreatedAt);
