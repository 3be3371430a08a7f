/*
 * A news entry record whose computed image flags are left out of JSON serialization.
 */
using System.Text.Json.Serialization;

namespace Launcher.Shared.Models;

public sealed record NewsPost(
    string Id,
    string Title,
    string Category,
    DateOnly PublishedAt,
    string Summary,
    string ImageUrl = "",
    string ImageFileName = "")
{
    /// <summary>
    /// An ImageUrl that is empty or only whitespace counts as no image.
    /// </summary>
    [JsonIgnore]
    public bool HasImage => !string.IsNullOrWhiteSpace(ImageUrl);

    [JsonIgnore]
    public bool HasNoImage => !HasImage;
}
