/*
 * Holds a nickname, active skin id and skins; Empty is one shared default instance.
 */
namespace Launcher.Shared.Models;

public sealed record PlayerProfile(
    string Nickname,
    string ActiveSkinId,
    IReadOnlyList<PlayerSkin> Skins)
{
    public static PlayerProfile Empty { get; } = new("Player", "", Array.Empty<PlayerSkin>());
}
