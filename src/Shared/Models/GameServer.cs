/*
 * Immutable snapshot of a game server's address, player counts and state.
 */
namespace Launcher.Shared.Models;

public sealed record GameServer(
    string Id,
    string Name,
    string Host,
    int Port,
    int OnlinePlayers,
    int MaxPlayers,
    ServerState State);
