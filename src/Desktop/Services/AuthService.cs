using System.Net.Http.Json;
using System.Text.Json;

namespace Launcher.Desktop.Services;

public sealed class AuthService
{
    private readonly HttpClient _httpClient = new();

    public async Task<AuthResult> SignInAsync(string apiBaseUrl, string login, string password, CancellationToken cancellationToken = default)
    {
        using var response = await _httpClient.PostAsJsonAsync(
            $"{NormalizeApiBase(apiBaseUrl)}/api/v1/integrations/auth/signin",
            new AuthRequest(login, password),
            cancellationToken);

        return await ReadAuthResultAsync(response, "Успешная авторизация", "Ошибка авторизации", "Неверный логин или пароль", cancellationToken);
    }

    public async Task<AuthResult> SignUpAsync(string apiBaseUrl, string login, string password, CancellationToken cancellationToken = default)
    {
        using var response = await _httpClient.PostAsJsonAsync(
            $"{NormalizeApiBase(apiBaseUrl)}/api/v1/integrations/auth/signup",
            new AuthRequest(login, password),
            cancellationToken);

        return await ReadAuthResultAsync(response, "Регистрация выполнена", "Ошибка регистрации", "Не удалось зарегистрировать аккаунт", cancellationToken);
    }

    private static async Task<AuthResult> ReadAuthResultAsync(HttpResponseMessage response, string successMessage, string errorMessage, string fallbackError, CancellationToken cancellationToken)
    {
        // The body is read before the status check so a failing response can still pass its server
        // message into the exception. An empty JSON body falls back to a message picked by status; a
        // failing response whose body is empty or not JSON is treated the same way.
        AuthResult? result;
        try {
            result = await response.Content.ReadFromJsonAsync<AuthResult>(cancellationToken);
        } catch (JsonException) when (!response.IsSuccessStatusCode) {
            result = null;
        }

        result ??= new AuthResult("", "", response.IsSuccessStatusCode ? successMessage : errorMessage);

        if (!response.IsSuccessStatusCode) {
            // Failures never return a result. Callers get InvalidOperationException with the
            // server's message, or fallbackError when that message is blank.
            throw new InvalidOperationException(string.IsNullOrWhiteSpace(result.Message) ? fallbackError : result.Message);
        }

        return result;
    }

    private static string NormalizeApiBase(string apiBaseUrl) =>
        string.IsNullOrWhiteSpace(apiBaseUrl)
            ? "https://launcher-api.example"
            : apiBaseUrl.TrimEnd('/');

    private sealed record AuthRequest(string Login, string Password);
}

public sealed record AuthResult(string Login, string UserUuid, string Message, string AccessToken = "");
