using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Http;
namespace TELTATRO.VideoProducerContext.APIClient;
/// <summary>The one place where this app talks JSON to its backend.
/// Every request may be tagged with who acts: when a source is known, it travels along as the X-VP-Author / X-VP-Chat /
/// X-VP-Turn headers.</summary>
public sealed class VideoProducerHttpBackend
{
    private readonly HttpClient _http;
    /// <summary>
    /// When this is null, requests carry no X-VP headers at all.
    /// </summary>
    private readonly IPictureChangeSource? _source;

    public VideoProducerHttpBackend(HttpClient http, IPictureChangeSource? source = null)
    {
        _http = http;
        _source = source;
    }

    public async Task<T> Get<T>(string address, CancellationToken token = default)
    {
        using var response = await Send(HttpMethod.Get, address, false, token);
        return await Read<T>(response, token);
    }

    /// <summary>Like Get, but a 404 of the backend means *empty*, not failed &mdash; the queries answer null then.</summary>
    public async Task<T?> GetOrNull<T>(string address, CancellationToken token = default) where T : class
    {
        // Passing allowNotFound makes Send return a 404 instead of throwing, and this method turns
        // it into null.
        using var response = await Send(HttpMethod.Get, address, true, token);
        return response.StatusCode == HttpStatusCode.NotFound ? null : await Read<T>(response, token);
    }

    public async Task<TResult> Put<TResult, TBody>(string address, TBody body, CancellationToken token = default)
    {
        using var response = await Send(HttpMethod.Put, address, false, token, Json(body));
        return await Read<TResult>(response, token);
    }

    public async Task Put<TBody>(string address, TBody body, CancellationToken token = default)
    {
        // The answer body is never read; the response is only disposed.
        using var _ = await Send(HttpMethod.Put, address, false, token, Json(body));
    }

    public async Task<TResult> Post<TResult, TBody>(string address, TBody body, CancellationToken token = default)
    {
        using var response = await Send(HttpMethod.Post, address, false, token, Json(body));
        return await Read<TResult>(response, token);
    }

    public async Task Delete(string address, CancellationToken token = default)
    {
        using var _ = await Send(HttpMethod.Delete, address, false, token);
    }

    private static JsonContent Json<TBody>(TBody body) =>
        JsonContent.Create(body, typeof(TBody), options: VideoProducerHttpJson.Options);

    private async Task<HttpResponseMessage> Send(HttpMethod method, string address, bool allowNotFound,
        CancellationToken token, HttpContent? content = null)
    {
        // Disposing the request also disposes its content. The response is returned undisposed,
        // and every caller disposes it with using.
        using var request = new HttpRequestMessage(method, address) { Content = content };
        Label(request);
        var response = await _http.SendAsync(request, token);
        // Only 2xx counts as success, plus 404 when the caller allows it. Every other status
        // throws and carries its StatusCode, which callers filter on, for example 409.
        if (response.IsSuccessStatusCode || (allowNotFound && response.StatusCode == HttpStatusCode.NotFound))
            return response;
        // The backend names its refusals as a ProblemDetails; its title says more than the bare status the call
        // would raise.
        using (response)
            throw new HttpRequestException(await ProblemTitle(response, token), null, response.StatusCode);
    }

    /// <summary>Tags the request with who acts, in which conversation, at which turn. (No source: no header at
    /// all.)</summary>
    private void Label(HttpRequestMessage request)
    {
        if (_source == null)
            return;
        // Author is sent whenever a source exists, even when it is empty; Chat and Turn are sent
        // only when non-empty. Values are added without header parsing.
        request.Headers.TryAddWithoutValidation("X-VP-Author", _source.Author);
        if (!string.IsNullOrEmpty(_source.Chat))
            request.Headers.TryAddWithoutValidation("X-VP-Chat", _source.Chat);
        if (!string.IsNullOrEmpty(_source.Turn))
            request.Headers.TryAddWithoutValidation("X-VP-Turn", _source.Turn);
    }

    /// <summary>The ProblemDetails title of an error body, or, when there is none, the reason phrase.</summary>
    private static async Task<string> ProblemTitle(HttpResponseMessage response, CancellationToken token)
    {
        try
        {
            // An empty or non-JSON body throws JsonException here and falls through to the reason
            // phrase.
            using var document = JsonDocument.Parse(await response.Content.ReadAsStringAsync(token));
            if (document.RootElement.TryGetProperty("title", out var title)
                && title.ValueKind == JsonValueKind.String)
                return title.GetString() ?? "";
        }
        catch (JsonException)
        {
            // The error body is no JSON: the ProblemDetails title is not there.
        }
        // With no reason phrase either, the exception message is empty; Changed in the storyboard
        // commands handles that case.
        return response.ReasonPhrase ?? "";
    }

    private static async Task<T> Read<T>(HttpResponseMessage response, CancellationToken token)
    {
        try
        {
            // A body of JSON null, or a null result, throws with the success status kept, so it
            // cannot be mistaken for a valid answer.
            return await response.Content.ReadFromJsonAsync<T>(VideoProducerHttpJson.Options, token)
                ?? throw new HttpRequestException("The backend sent an empty answer.", null, response.StatusCode);
        }
        catch (JsonException exception)
        {
            // Unreadable JSON is rethrown as HttpRequestException, so callers only have to catch
            // one exception type.
            throw new HttpRequestException("The backend sent an answer this app could not read: " + exception.Message,
                exception, response.StatusCode);
        }
    }
}
