/*
 * Turns each media-item command into one HTTP call on the shared backend, filling the item's id
 * into a route template and, for some calls, adding a query string. Save, RenameFile, Rebase and
 * MoveReferences read the backend's JSON answer, and a missing or unreadable body makes the
 * backend throw. The other calls only need a success status. Any other status comes back as an
 * HttpRequestException.
 */
using TELTATRO.FilesContext.Core.Files;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Commands;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Http;
namespace TELTATRO.VideoProducerContext.APIClient.Domain.MediaItems;
/// <summary>
/// The registration resolves a single instance of this class behind all four of these interfaces.
/// </summary>
public sealed class HTTPMediaItemCommands : IMediaItemCommands, IMediaItemFileStateCommands, IMediaStyleStampCommands,
    IMediaTakeCommands
{
    private readonly VideoProducerHttpBackend _backend;

    public HTTPMediaItemCommands(VideoProducerHttpBackend backend)
    {
        _backend = backend;
    }

    public Task<MediaItem> Save(MediaItem item, CancellationToken token = default)
    {
        // A new item gets its id here, before the call, so the id in the route and the one in the
        // body agree and the caller's object keeps it.
        if (item._id == Guid.Empty)
            item._id = Guid.NewGuid();
        // The item returned is the one the backend answers with, not the item passed in.
        return _backend.Put<MediaItem, MediaItem>(
            VideoProducerAPIRoutes.Fill("video-producer/media-items/{id:guid}", item._id), item, token);
    }

    public Task Delete(Guid id, CancellationToken token = default) =>
        _backend.Delete(VideoProducerAPIRoutes.Fill("video-producer/media-items/{id:guid}", id), token);

    public Task SetUsed(Guid mediaID, bool isUsed, CancellationToken token = default) =>
        _backend.Put(VideoProducerAPIRoutes.Fill("video-producer/media-items/{id:guid}/used", mediaID), isUsed, token);

    /// <summary>
    /// A null caption goes out as an empty string, so the body is always a JSON string and never
    /// null.
    /// </summary>
    public Task SetCaption(Guid mediaID, string caption, CancellationToken token = default) =>
        _backend.Put(VideoProducerAPIRoutes.Fill("video-producer/media-items/{id:guid}/caption", mediaID), caption ?? "", token);

    /// <summary>
    /// Both folders travel in the query and the body is null; the result is the int the backend
    /// answers.
    /// </summary>
    public Task<int> Rebase(string oldFolder, string newFolder, CancellationToken token = default) =>
        _backend.Post<int, object?>(
            VideoProducerAPIRoutes.WithQuery("video-producer/media-items/folder-rebase",
                ("oldFolder", oldFolder), ("newFolder", newFolder)),
            null, token);

    public Task<MediaItem> RenameFile(Guid mediaID, string newRelativePath, CancellationToken token = default) =>
        _backend.Put<MediaItem, string>(
            VideoProducerAPIRoutes.Fill("video-producer/media-items/{id:guid}/path", mediaID), newRelativePath, token);

    /// <summary>
    /// The old id sits in the path and the new one in the query.
    /// </summary>
    public Task<int> MoveReferences(Guid oldMediaID, Guid newMediaID, CancellationToken token = default) =>
        _backend.Post<int, object?>(
            VideoProducerAPIRoutes.WithQuery(
                VideoProducerAPIRoutes.Fill("video-producer/media-items/{id:guid}/move-references", oldMediaID),
                ("newMediaItemID", newMediaID)),
            null, token);

    /// <summary>
    /// All file state goes in the query and the body is null. dateModified uses the round-trip "O"
    /// format, and isMissing is spelled in lowercase because bool.ToString() would give "True" or
    /// "False".
    /// </summary>
    public Task SetFileState(
        Guid mediaID, FileKind kind, long? sizeBytes, DateTimeOffset? dateModified, bool isMissing,
        CancellationToken token = default) =>
        _backend.Put<object?>(
            VideoProducerAPIRoutes.WithQuery(
                VideoProducerAPIRoutes.Fill("video-producer/media-items/{id:guid}/file-state", mediaID),
                ("kind", kind), ("sizeBytes", sizeBytes), ("dateModified", dateModified?.ToString("O")),
                ("isMissing", isMissing ? "true" : "false")),
            null, token);

    public Task SetStyleStamp(Guid mediaID, StyleStamp stamp, CancellationToken token = default) =>
        _backend.Put(VideoProducerAPIRoutes.Fill("video-producer/media-items/{id:guid}/style-stamp", mediaID), stamp, token);

    /// <summary>
    /// A null value goes out as an empty string, as with SetCaption.
    /// </summary>
    public Task SetMadeWith(Guid mediaID, string madeWith, CancellationToken token = default) =>
        _backend.Put(VideoProducerAPIRoutes.Fill("video-producer/media-items/{id:guid}/made-with", mediaID), madeWith ?? "",
            token);

    public Task SetTake(Guid mediaID, MediaTake take, CancellationToken token = default) =>
        _backend.Put(VideoProducerAPIRoutes.Fill("video-producer/media-items/{id:guid}/take", mediaID), take, token);

    /// <summary>
    /// A null note is likewise sent as an empty string.
    /// </summary>
    public Task SetTakeNote(Guid mediaID, string whatWasWrong, CancellationToken token = default) =>
        _backend.Put(VideoProducerAPIRoutes.Fill("video-producer/media-items/{id:guid}/take-note", mediaID), whatWasWrong ?? "",
            token);
}
