using System.Net;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
namespace TELTATRO.VideoProducerContext.APIClient.Tests;
/// <summary>Keeps each request and answers what the test queued (200 with an empty object when nothing is).</summary>
public sealed class RecordingHandler : HttpMessageHandler
{
    public sealed record Request(HttpMethod Method, string Address, Dictionary<string, string> Headers, string Body);

    /// <summary>A provider as a host builds it: its own registrations, then the API client over this handler.</summary>
    public ServiceProvider Host(Action<IServiceCollection>? host = null)
    {
        var services = new ServiceCollection();
        host?.Invoke(services);
        return services.AddVideoProducerAPIClient(_ => new HttpClient(this) { BaseAddress = new Uri("http://backend.test/") })
            .BuildServiceProvider();
    }

    public List<Request> Requests { get; } = new();
    private readonly Queue<HttpResponseMessage> _answers = new();

    public void Answer(HttpStatusCode status, string body = "{}", string? reason = null) =>
        _answers.Enqueue(new HttpResponseMessage(status)
        {
            Content = new StringContent(body, Encoding.UTF8, "application/json"), ReasonPhrase = reason
        });

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
    {
        Requests.Add(new Request(request.Method, request.RequestUri!.PathAndQuery,
            request.Headers.ToDictionary(header => header.Key, header => string.Join(",", header.Value)),
            request.Content == null ? "" : await request.Content.ReadAsStringAsync(token)));
        if (_answers.Count == 0)
            Answer(HttpStatusCode.OK);
        return _answers.Dequeue();
    }
}
