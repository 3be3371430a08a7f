/*
 * A versioned manifest lists modpack files, each with a path, SHA-256 hash, size and required
 * flag.
 */
namespace Launcher.Shared.Models;

public sealed record ModpackManifest(
    string Version,
    string BaseUrl,
    long TotalSizeBytes,
    IReadOnlyList<ManifestFile> Files);

public sealed record ManifestFile(
    string Path,
    string Sha256,
    long SizeBytes,
    bool IsRequired);
