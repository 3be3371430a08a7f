namespace Launcher.Shared.Models;

public sealed record AdminAccount(
    string Login,
    string Email = "");
