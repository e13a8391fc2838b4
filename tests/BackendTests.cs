/*
 * Checks the API client as a whole: its registration in the container, the X-VP headers it sends,
 * and how refusals and unreadable answers surface. Each test builds a provider through
 * RecordingHandler.Host, queues answers on the handler in call order, and then reads back the
 * requests it recorded. Where nothing is queued, the handler answers 200 with an empty object.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using TELTATRO.VideoProducerContext.APIClient.Domain.MediaItems;
using TELTATRO.VideoProducerContext.APIClient.Domain.Storyboards;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Commands;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Queries;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Queries;
namespace TELTATRO.VideoProducerContext.APIClient.Tests;
public sealed class BackendTests
{
    /// <summary>
    /// xUnit makes a new instance per test, so Requests and the queued answers start empty in each
    /// test.
    /// </summary>
    private readonly RecordingHandler _backend = new();

    [Fact]
    public async Task Registration_replaces_local_services_and_shares_one_command_object()
    {
        // The host registers a throwing IStoryboardQueries first and Host adds the API client
        // after it, so resolving the interface must give the HTTP class and never run this
        // factory.
        using var host = _backend.Host(services =>
            services.AddSingleton<IStoryboardQueries>(_ => throw new InvalidOperationException("the local service")));

        Assert.IsType<HTTPStoryboardQueries>(host.GetRequiredService<IStoryboardQueries>());
        Assert.IsType<HTTPMediaItemQueries>(host.GetRequiredService<IMediaItemQueries>());
        var commands = host.GetRequiredService<IMediaItemCommands>();
        Assert.IsType<HTTPMediaItemCommands>(commands);
        // The four media command interfaces all resolve to one HTTPMediaItemCommands instance.
        Assert.Same(commands, host.GetRequiredService<IMediaItemFileStateCommands>());
        Assert.Same(commands, host.GetRequiredService<IMediaStyleStampCommands>());
        Assert.Same(commands, host.GetRequiredService<IMediaTakeCommands>());
        await host.GetRequiredService<IStoryboardQueries>().ByID(Guid.NewGuid());
        // With no IPictureChangeSource registered, the request still names the author screen and
        // carries no other X-VP header, as PictureChangeSource.Screen has no chat or turn.
        Assert.Equal("screen", _backend.Requests[0].Headers["X-VP-Author"]);
        Assert.Equal(["X-VP-Author"], _backend.Requests[0].Headers.Keys.Where(name => name.StartsWith("X-VP")));
    }

    [Fact]
    public async Task Headers_name_who_acts_and_only_when_a_source_exists()
    {
        // The source has an empty author, a chat and an empty turn: the expected headers show that
        // an empty author is still sent while an empty turn is left out.
        using var host = _backend.Host(services =>
            services.AddSingleton<IPictureChangeSource>(new PictureChangeSource("", "chat-7", "")));
        // All reads a JSON array, so an empty one is queued; the second call gets the default
        // empty object.
        _backend.Answer(HttpStatusCode.OK, "[]");
        await host.GetRequiredService<IStoryboardQueries>().All();
        // A VideoProducerHttpBackend built by hand, outside the container, has no source and so
        // must send no X-VP header at all.
        await new VideoProducerHttpBackend(new HttpClient(_backend) { BaseAddress = new Uri("http://backend.test/") })
            .Get<object>("video-producer/storyboards");

        Assert.Equal(new Dictionary<string, string> { ["X-VP-Author"] = "", ["X-VP-Chat"] = "chat-7" },
            _backend.Requests[0].Headers.Where(header => header.Key.StartsWith("X-VP")).ToDictionary());
        Assert.DoesNotContain(_backend.Requests[1].Headers.Keys, name => name.StartsWith("X-VP"));
    }

    [Fact]
    public async Task Refusals_and_empty_or_unreadable_answers_throw_HttpRequestException()
    {
        using var host = _backend.Host();
        var queries = host.GetRequiredService<IStoryboardQueries>();
        // Four answers in call order: a refusal with a problem title, a refusal whose body is not
        // JSON, a 200 whose body is null, and a 200 with broken JSON.
        _backend.Answer(HttpStatusCode.BadRequest, """{"title":"No such bin."}""");
        _backend.Answer(HttpStatusCode.Forbidden, "not json");
        _backend.Answer(HttpStatusCode.OK, "null");
        _backend.Answer(HttpStatusCode.OK, "{not json");

        var refused = await Assert.ThrowsAsync<HttpRequestException>(() => queries.ByBinFolder("x"));
        // A refusal's problem title becomes the message; with no readable title the message falls
        // back to Forbidden, the status's standard phrase.
        Assert.Equal((HttpStatusCode.BadRequest, "No such bin."), (refused.StatusCode, refused.Message));
        refused = await Assert.ThrowsAsync<HttpRequestException>(() => queries.ByBinFolder("x"));
        Assert.Equal((HttpStatusCode.Forbidden, "Forbidden"), (refused.StatusCode, refused.Message));
        // A 200 whose body is null is refused too and keeps status OK on the exception, so All
        // gives no null list.
        Assert.Equal(HttpStatusCode.OK, (await Assert.ThrowsAsync<HttpRequestException>(() => queries.All())).StatusCode);
        // Broken JSON on a 200 is wrapped, with the JsonException kept as InnerException.
        Assert.IsType<System.Text.Json.JsonException>(
            (await Assert.ThrowsAsync<HttpRequestException>(() => queries.ByBinFolder("x"))).InnerException);
    }
}
