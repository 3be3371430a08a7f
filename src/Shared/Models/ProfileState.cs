namespace Launcher.Shared.Models;

public enum ProfileState
{
    Available,
    Maintenance,
    ComingSoon
}
