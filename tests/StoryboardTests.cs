/*
 * Checks the HTTP storyboard client against answers queued on RecordingHandler. The reads mirror
 * the media item ones: 404 gives null for single lookups but an exception for the list. The writes
 * show what Save changes on the object passed in (new ids where they are empty, and the returned
 * version but nothing else), that a 409 alone becomes StoryboardChangedException for storyboard
 * and keyframe saves alike, and which routes keyframe moves and deletes take.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Commands;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Queries;
namespace TELTATRO.VideoProducerContext.APIClient.Tests;
public sealed class StoryboardTests
{
    private readonly RecordingHandler _backend = new();
    private readonly IStoryboardQueries _queries;
    private readonly IStoryboardCommands _commands;

    public StoryboardTests()
    {
        // The provider is built once per test instance, and only the two storyboard services are
        // kept from it.
        var host = _backend.Host();
        (_queries, _commands) = (host.GetRequiredService<IStoryboardQueries>(), host.GetRequiredService<IStoryboardCommands>());
    }

    [Fact]
    public async Task Reads_answer_null_on_404_but_All_throws()
    {
        var id = Guid.NewGuid();
        // A full storyboard with one empty keyframe; the $$ raw string lets {{id}} interpolate
        // while single braces stay JSON.
        _backend.Answer(HttpStatusCode.OK, $$"""{"_id":"{{id}}","version":4,"binFolder":"bins/a","keyframes":[{}]}""");
        // Three 404s follow, for the second ByID, ByBinFolder and All.
        _backend.Answer(HttpStatusCode.NotFound);
        _backend.Answer(HttpStatusCode.NotFound);
        _backend.Answer(HttpStatusCode.NotFound);

        var found = await _queries.ByID(id);
        Assert.Equal((id, 4, "bins/a", 1), (found!._id, found.Version, found.BinFolder, found.Keyframes.Count));
        Assert.Null(await _queries.ByID(id));
        // ByBinFolder escapes the folder: bins/a b goes as bins%2Fa%20b.
        Assert.Null(await _queries.ByBinFolder("bins/a b"));
        // All throws on 404 instead of answering an empty list, and the status is kept on the
        // exception.
        var refused = await Assert.ThrowsAsync<HttpRequestException>(() => _queries.All());
        Assert.Equal(HttpStatusCode.NotFound, refused.StatusCode);
        Assert.Equal(
            [$"/video-producer/storyboards/{id}", $"/video-producer/storyboards/{id}",
                "/video-producer/storyboards/by-bin-folder?binFolder=bins%2Fa%20b", "/video-producer/storyboards"],
            _backend.Requests.Select(request => request.Address));
    }

    [Fact]
    public async Task Save_gives_new_ids_and_copies_the_version_back()
    {
        var kept = Guid.NewGuid();
        // One keyframe has no id and one has a set id, to show that Save fills only the empty
        // ones.
        var storyboard = new Storyboard { Keyframes = { new Keyframe(), new Keyframe { _id = kept } } };
        // The answer brings version 1 and a different bin folder.
        _backend.Answer(HttpStatusCode.OK, """{"version":1,"binFolder":"from the backend"}""");

        var saved = await _commands.Save(storyboard);

        // Save gave the storyboard and its id-less keyframe new ids and kept the set one.
        Assert.NotEqual(Guid.Empty, storyboard._id);
        Assert.NotEqual(Guid.Empty, storyboard.Keyframes[0]._id);
        Assert.Equal(kept, storyboard.Keyframes[1]._id);
        // Only the version is copied back: the bin folder on the object stays empty, while the
        // returned storyboard carries the backend's.
        Assert.Equal((1, "", "from the backend"), (storyboard.Version, storyboard.BinFolder, saved.BinFolder));
        var request = Assert.Single(_backend.Requests);
        Assert.Equal((HttpMethod.Put, $"/video-producer/storyboards/{storyboard._id}"), (request.Method, request.Address));
        // The new keyframe id is in the body, so ids are given before the PUT is sent.
        Assert.Contains(storyboard.Keyframes[0]._id.ToString(), request.Body);
    }

    [Fact]
    public async Task Save_maps_409_alone_to_StoryboardChangedException()
    {
        // Three refusals: a 409 with a problem title, a 409 with an empty body and reason phrase,
        // and a 500.
        _backend.Answer(HttpStatusCode.Conflict, """{"title":"The storyboard is at version 3, not 2."}""");
        _backend.Answer(HttpStatusCode.Conflict, "", reason: "");
        _backend.Answer(HttpStatusCode.InternalServerError, "oops");
        var storyboard = new Storyboard();

        var changed = await Assert.ThrowsAsync<StoryboardChangedException>(() => _commands.Save(storyboard));
        // The problem title becomes the message.
        Assert.Equal("The storyboard is at version 3, not 2.", changed.Message);
        changed = await Assert.ThrowsAsync<StoryboardChangedException>(() => _commands.Save(storyboard));
        // With nothing to read, the exception's default message is used.
        Assert.Equal(new StoryboardChangedException().Message, changed.Message);
        // A 500 stays an HttpRequestException whose message is the status's standard phrase.
        var broken = await Assert.ThrowsAsync<HttpRequestException>(() => _commands.Save(storyboard));
        Assert.Equal((HttpStatusCode.InternalServerError, "Internal Server Error"), (broken.StatusCode, broken.Message));
        // Version stays 0, so a refused save copies nothing back.
        Assert.Equal(0, storyboard.Version);
    }

    [Fact]
    public async Task Keyframes_are_saved_and_moved()
    {
        var keyframe = new Keyframe { StoryboardID = Guid.NewGuid() };
        // The first keyframe save answers a keyframe with a media item id; the second is refused
        // with 409.
        _backend.Answer(HttpStatusCode.OK, """{"mediaItemID":"00000000-0000-0000-0000-000000000001"}""");
        _backend.Answer(HttpStatusCode.Conflict, """{"title":"gone"}""");

        var saved = await _commands.SaveKeyframe(keyframe);
        Assert.Equal(Guid.Parse("00000000-0000-0000-0000-000000000001"), saved.MediaItemID);
        // SaveKeyframe answers a new object and leaves the passed keyframe's MediaItemID empty.
        Assert.Equal(Guid.Empty, keyframe.MediaItemID);
        // A 409 on a keyframe save also becomes StoryboardChangedException, carrying the problem
        // title.
        Assert.Equal("gone", (await Assert.ThrowsAsync<StoryboardChangedException>(() => _commands.SaveKeyframe(keyframe))).Message);
        // Nothing is queued for the move, so the default 200 serves it.
        await _commands.MoveKeyframe(keyframe._id, 3);

        // SaveKeyframe gave the keyframe an id, and that id addresses both the PUT and the move.
        Assert.NotEqual(Guid.Empty, keyframe._id);
        Assert.Equal($"/video-producer/keyframes/{keyframe._id}", _backend.Requests[0].Address);
        Assert.Contains(keyframe.StoryboardID.ToString(), _backend.Requests[0].Body);
        // The move sends the new index 3 as a bare JSON number to the position route.
        Assert.Equal(($"/video-producer/keyframes/{keyframe._id}/position", "3"), (_backend.Requests[2].Address, _backend.Requests[2].Body));
    }

    [Fact]
    public async Task Delete_sends_a_DELETE_to_the_storyboard()
    {
        var id = Guid.NewGuid();
        // Nothing is queued, so the default 200 answers the delete.
        await _commands.Delete(id);
        var request = Assert.Single(_backend.Requests);
        // Exactly one request goes out, a DELETE on the storyboard's own address.
        Assert.Equal((HttpMethod.Delete, $"/video-producer/storyboards/{id}"), (request.Method, request.Address));
    }
}
