/*
 * Checks the HTTP media item client request by request: each test queues answers on
 * RecordingHandler, calls one interface taken from the container, and compares the recorded path,
 * query and body with what the backend expects. Between them the tests pin down how nulls are
 * handled (404 gives null on single reads, null strings go as empty JSON strings, null query
 * values are dropped), how values are written and escaped in the query, and which failures surface
 * as which exceptions.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using TELTATRO.FilesContext.Core.Files;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Commands;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Queries;
using TELTATRO.VideoProducerContext.Core.Media;
namespace TELTATRO.VideoProducerContext.APIClient.Tests;
public sealed class MediaItemTests
{
    /// <summary>
    /// A fixed id, so the expected addresses can be written out in full.
    /// </summary>
    private static readonly Guid ID = Guid.Parse("11111111-2222-3333-4444-555555555555");
    private readonly RecordingHandler _backend = new();
    private readonly ServiceProvider _host;

    /// <summary>
    /// xUnit makes a new instance per test, so each test has its own handler and provider.
    /// </summary>
    public MediaItemTests() => _host = _backend.Host();

    private T Get<T>() where T : notnull => _host.GetRequiredService<T>();

    /// <summary>
    /// Address is the path with its query; Body is the request content, or empty text when there is
    /// none.
    /// </summary>
    private (string Address, string Body) Sent(int index) => (_backend.Requests[index].Address, _backend.Requests[index].Body);

    [Fact]
    public async Task Reads_answer_null_on_404_and_lists_throw()
    {
        // Answers are used in call order: 404 for ByID, an object for ByRelativePath, an array for
        // ForOwner and 404 for UnderFolder.
        var queries = Get<IMediaItemQueries>();
        _backend.Answer(HttpStatusCode.NotFound);
        _backend.Answer(HttpStatusCode.OK, """{"caption":"dawn"}""");
        _backend.Answer(HttpStatusCode.OK, """[{"relativePath":"a/b.png"}]""");
        _backend.Answer(HttpStatusCode.NotFound);

        // Single reads turn 404 into null instead of throwing.
        Assert.Null(await queries.ByID(ID));
        // The path value is escaped in full, slash and space included: a/b c.png goes as
        // a%2Fb%20c.png.
        Assert.Equal("dawn", (await queries.ByRelativePath("a/b c.png"))!.Caption);
        Assert.Equal("a/b.png", Assert.Single(await queries.ForOwner("storyboard", ID)).RelativePath);
        // List reads throw on 404. A null folder still shows up as underFolder with an empty
        // value, so it is not dropped the way WithQuery drops a null.
        await Assert.ThrowsAsync<HttpRequestException>(() => queries.UnderFolder(null!));
        Assert.Equal(
            [$"/video-producer/media-items/{ID}", "/video-producer/media-items/by-relative-path?relativePath=a%2Fb%20c.png",
                $"/video-producer/media-items?ownerKind=storyboard&ownerID={ID}", "/video-producer/media-items?underFolder="],
            _backend.Requests.Select(request => request.Address));
    }

    [Fact]
    public async Task Save_gives_an_id_keeps_409_as_HttpRequestException_and_Delete_sends_DELETE()
    {
        var commands = Get<IMediaItemCommands>();
        var item = new MediaItem { RelativePath = "a/b.png" };
        // The first Save answers the backend's object; the second meets a 409 with a problem
        // title.
        _backend.Answer(HttpStatusCode.OK, """{"relativePath":"a/b.png"}""");
        _backend.Answer(HttpStatusCode.Conflict, """{"title":"Another media item is at a/b.png."}""");

        Assert.Equal("a/b.png", (await commands.Save(item)).RelativePath);
        // For media items a 409 stays an HttpRequestException carrying the status and the problem
        // title, whereas storyboard saves turn it into StoryboardChangedException.
        var refused = await Assert.ThrowsAsync<HttpRequestException>(() => commands.Save(item));
        Assert.Equal((HttpStatusCode.Conflict, "Another media item is at a/b.png."), (refused.StatusCode, refused.Message));
        // Nothing is queued for Delete, so the handler's default 200 serves it.
        await commands.Delete(item._id);

        // The first Save wrote a new id into the item passed in, so the refused second Save and
        // the DELETE both target that id.
        Assert.NotEqual(Guid.Empty, item._id);
        Assert.Equal($"/video-producer/media-items/{item._id}", Sent(1).Address);
        Assert.Equal((HttpMethod.Delete, Sent(1).Address), (_backend.Requests[2].Method, _backend.Requests[2].Address));
    }

    [Fact]
    public async Task Edits_send_their_value_as_the_body()
    {
        var commands = Get<IMediaItemCommands>();
        // SetUsed and SetCaption get plain 200s; RenameFile answers the renamed item the backend
        // sends.
        _backend.Answer(HttpStatusCode.OK);
        _backend.Answer(HttpStatusCode.OK);
        _backend.Answer(HttpStatusCode.OK, """{"relativePath":"new/b.png"}""");

        await commands.SetUsed(ID, true);
        // A null caption is sent as an empty JSON string, as the expected body for this request
        // shows.
        await commands.SetCaption(ID, null!);
        Assert.Equal("new/b.png", (await commands.RenameFile(ID, "new/b.png")).RelativePath);

        // Each edited value is the whole JSON body: the bool unquoted, strings quoted.
        Assert.Equal(($"/video-producer/media-items/{ID}/used", "true"), Sent(0));
        Assert.Equal(($"/video-producer/media-items/{ID}/caption", "\"\""), Sent(1));
        Assert.Equal(($"/video-producer/media-items/{ID}/path", "\"new/b.png\""), Sent(2));
    }

    [Fact]
    public async Task Rebase_and_MoveReferences_answer_the_backends_count()
    {
        var commands = Get<IMediaItemCommands>();
        var newID = Guid.NewGuid();
        // The answers 3 and 2 are the counts the two calls must hand back unchanged.
        _backend.Answer(HttpStatusCode.OK, "3");
        _backend.Answer(HttpStatusCode.OK, "2");

        Assert.Equal(3, await commands.Rebase("old", "new folder"));
        Assert.Equal(2, await commands.MoveReferences(ID, newID));

        // Rebase puts both folders in the query, the space escaped as %20, and posts the JSON
        // literal null as its body.
        Assert.Equal(("/video-producer/media-items/folder-rebase?oldFolder=old&newFolder=new%20folder", "null"), Sent(0));
        // MoveReferences names the old id in the path and the new one as newMediaItemID in the
        // query.
        Assert.Equal($"/video-producer/media-items/{ID}/move-references?newMediaItemID={newID}", Sent(1).Address);
    }

    [Fact]
    public async Task SetFileState_sends_everything_in_the_query()
    {
        // No answers are queued, so both calls get the default 200.
        var commands = Get<IMediaItemFileStateCommands>();
        // Every value goes in the query: the kind by its enum name, the date in ISO 8601
        // round-trip form with colons and plus escaped, so 03:04:05+01:00 goes as
        // 03%3A04%3A05.0000000%2B01%3A00.
        await commands.SetFileState(ID, FileKind.Video, 2048, new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.FromHours(1)), true);
        // The null size and date are left out of the query altogether, while false is still
        // written.
        await commands.SetFileState(ID, FileKind.Image, null, null, false);

        Assert.Equal($"/video-producer/media-items/{ID}/file-state?kind=Video&sizeBytes=2048"
            + "&dateModified=2026-01-02T03%3A04%3A05.0000000%2B01%3A00&isMissing=true", Sent(0).Address);
        Assert.Equal($"/video-producer/media-items/{ID}/file-state?kind=Image&isMissing=false", Sent(1).Address);
    }

    [Fact]
    public async Task Style_stamp_and_made_with_are_sent()
    {
        var commands = Get<IMediaStyleStampCommands>();
        // The stamp goes as a JSON object with a camel-case name, and a null made-with text as an
        // empty string.
        await commands.SetStyleStamp(ID, new StyleStamp { Style = "noir" });
        await commands.SetMadeWith(ID, null!);

        Assert.Equal(($"/video-producer/media-items/{ID}/style-stamp", """{"style":"noir"}"""), Sent(0));
        Assert.Equal(($"/video-producer/media-items/{ID}/made-with", "\"\""), Sent(1));
    }

    [Fact]
    public async Task Take_and_take_note_are_sent()
    {
        var commands = Get<IMediaTakeCommands>();
        // The take goes as its number, 2 for Retake (None is 0, Good 1), not by name as the
        // file-state kind is.
        await commands.SetTake(ID, MediaTake.Retake);
        await commands.SetTakeNote(ID, "out of focus");

        Assert.Equal(($"/video-producer/media-items/{ID}/take", "2"), Sent(0));
        Assert.Equal(($"/video-producer/media-items/{ID}/take-note", "\"out of focus\""), Sent(1));
    }

    [Fact]
    public async Task Overlay_pass_posts_the_files_and_refuses_a_null_list()
    {
        var overlay = Get<IMediaOverlayApply>();
        // The one answer is the count of items added.
        _backend.Answer(HttpStatusCode.OK, "1");

        // Folder, owner kind and owner id go in the query and the files as a JSON body, where the
        // kind Image is written as 1.
        Assert.Equal(1, await overlay.Apply("bins/a", "storyboard", ID, [new FileEntry { Name = "b.png", Kind = FileKind.Image }]));
        // A null file list throws ArgumentNullException before any request is sent, so the handler
        // records the first call only.
        await Assert.ThrowsAsync<ArgumentNullException>(() => overlay.Apply("bins/a", "storyboard", ID, null!));

        var request = Assert.Single(_backend.Requests);
        Assert.Equal($"/video-producer/media-items/overlay-pass?folder=bins%2Fa&ownerKind=storyboard&ownerID={ID}", request.Address);
        Assert.Contains("\"name\":\"b.png\",\"kind\":1", request.Body);
    }
}
