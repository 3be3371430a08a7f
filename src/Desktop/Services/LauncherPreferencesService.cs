/*
 * Stores the launcher's theme, login, user id and access token as indented JSON in one settings
 * file, by default under the user's roaming application data folder. Load and Save swallow every
 * exception, so a missing, unreadable or malformed file yields default preferences, and a failed
 * write leaves the old file untouched. Save writes to a uniquely named temp file first and then
 * moves it over the target, rather than writing the settings file in place.
 */
using System.Text.Json;

namespace Launcher.Desktop.Services;

public sealed class LauncherPreferencesService
{
    /// <summary>
    /// Web defaults write camelCase property names and match names case-insensitively when reading.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true
    };

    private readonly string _settingsPath;

    public LauncherPreferencesService(string? settingsPath = null)
    {
        _settingsPath = settingsPath ?? GetDefaultSettingsPath();
    }

    /// <summary>
    /// GetFullPath first, so a bare relative file name still yields a directory (the current one)
    /// rather than null.
    /// </summary>
    public string SettingsFolder => Path.GetDirectoryName(Path.GetFullPath(_settingsPath))!;

    public LauncherPreferences Load()
    {
        try {
            if (!File.Exists(_settingsPath)) {
                return new LauncherPreferences();
            }

            // FileShare.ReadWrite lets this open succeed even while another handle has the file
            // open for writing.
            using var stream = new FileStream(_settingsPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // A file holding the JSON literal null deserializes to null, which also falls back to
            // defaults.
            return JsonSerializer.Deserialize<LauncherPreferences>(stream, JsonOptions) ?? new LauncherPreferences();
        } catch {
            return new LauncherPreferences();
        }
    }

    public void Save(LauncherPreferences preferences)
    {
        try {
            // A path with no directory part falls back to the app base directory, so
            // CreateDirectory always gets a path.
            Directory.CreateDirectory(Path.GetDirectoryName(_settingsPath) ?? AppContext.BaseDirectory);

            // The N format gives 32 hex digits, and CreateNew throws instead of overwriting if
            // that name already exists.
            var tempPath = $"{_settingsPath}.{Guid.NewGuid():N}.tmp";
            using (var stream = new FileStream(tempPath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                JsonSerializer.Serialize(stream, preferences, JsonOptions);
                stream.Flush();
            }

            File.Move(tempPath, _settingsPath, overwrite: true);
        } catch {
            // Preferences are best-effort. A bad config folder must not break launch flows.
        }
    }

    private static string GetDefaultSettingsPath()
    {
        var root = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        return Path.Combine(root, ".goyga-launcher", "settings.json");
    }
}

public sealed class LauncherPreferences
{
    public string Theme { get; init; } = "light";
    public string Login { get; init; } = "";
    public string UserUuid { get; init; } = "";
    public string AccessToken { get; init; } = "";
}
