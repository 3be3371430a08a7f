namespace Launcher.Shared.Models;

public enum ServerState
{
    Online,
    Offline,
    Maintenance
}
