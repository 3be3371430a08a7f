/*
 * Describes one downloadable launcher build with its size, SHA-256 hash and publish state.
 */
namespace Launcher.Shared.Models;

public sealed record LauncherRelease(
    string Version,
    string RuntimeId,
    string FileName,
    string DownloadUrl,
    long SizeBytes,
    string Sha256,
    DateTimeOffset PublishedAt,
    bool IsPublished);
