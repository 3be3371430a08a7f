/*
 * An immutable skin record whose Model defaults to classic. ModelName gives slim, matched without
 * regard to case, one label and any other value another.
 */
namespace Launcher.Shared.Models;

public sealed record PlayerSkin(
    string Id,
    string Name,
    string FileName,
    string Url,
    DateTimeOffset UploadedAt,
    string Model = "classic")
{
    public string ModelName => Model.Equals("slim", StringComparison.OrdinalIgnoreCase)
        ? "Тонкие руки"
        : "Обычная модель";
}
