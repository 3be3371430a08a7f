namespace Launcher.Shared.Models;

public enum LoaderKind
{
    Vanilla,
    Forge,
    NeoForge,
    Fabric,
    Quilt
}
