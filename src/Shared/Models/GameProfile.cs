/*
 * Immutable profile data: game and loader versions, recommended memory, state, optional modpack
 * manifest and launch settings.
 */
namespace Launcher.Shared.Models;

/// <summary>
/// Manifest and PreservedPaths may be null; omitted options default to a visible 900x600 window.
/// </summary>
public sealed record GameProfile(
    string Id,
    string Name,
    string GameVersion,
    LoaderKind Loader,
    string LoaderVersion,
    string Description,
    int RecommendedRamMb,
    ProfileState State,
    ModpackManifest? Manifest,
    string JavaArguments = "",
    string GameArguments = "",
    int WindowWidth = 900,
    int WindowHeight = 600,
    bool AutoConnect = false,
    string ServerId = "",
    bool IsVisible = true,
    string IconUrl = "",
    string IconFileName = "",
    IReadOnlyList<string>? PreservedPaths = null);
