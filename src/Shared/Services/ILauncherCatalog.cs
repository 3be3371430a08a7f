using Launcher.Shared.Models;

namespace Launcher.Shared.Services;

/// <summary>
/// Where the launcher reads its project from and keeps the players' profiles and skins.
/// </summary>
public interface ILauncherCatalog
{
    Task<LauncherProject> LoadAsync(CancellationToken cancellationToken = default);

    Task SavePlayerAsync(PlayerProfile player, CancellationToken cancellationToken = default);

    Task<PlayerSkin> UploadSkinAsync(string nickname, string fileName, byte[] png, string model, CancellationToken cancellationToken = default);
}
