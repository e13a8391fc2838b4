/*
 * Reads media items over HTTP through the shared backend. ByID and ByRelativePath go through
 * GetOrNull, so a 404 answers null. ForOwner and UnderFolder use Get, so any failing status there,
 * 404 included, throws HttpRequestException.
 */
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Queries;
using TELTATRO.VideoProducerContext.Core.Http;
namespace TELTATRO.VideoProducerContext.APIClient.Domain.MediaItems;
public sealed class HTTPMediaItemQueries : IMediaItemQueries
{
    private readonly VideoProducerHttpBackend _backend;

    public HTTPMediaItemQueries(VideoProducerHttpBackend backend)
    {
        _backend = backend;
    }

    public Task<MediaItem?> ByID(Guid id, CancellationToken token = default) =>
        _backend.GetOrNull<MediaItem>(VideoProducerAPIRoutes.Fill("video-producer/media-items/{id:guid}", id), token);

    public Task<MediaItem?> ByRelativePath(string relativePath, CancellationToken token = default) =>
        _backend.GetOrNull<MediaItem>(
            VideoProducerAPIRoutes.WithQuery("video-producer/media-items/by-relative-path",
                ("relativePath", relativePath)),
            token);

    /// <summary>
    /// The owner kind and id are sent as query parameters on the plain collection route.
    /// </summary>
    public Task<IReadOnlyList<MediaItem>> ForOwner(string ownerKind, Guid ownerID,
        CancellationToken token = default) =>
        _backend.Get<IReadOnlyList<MediaItem>>(
            VideoProducerAPIRoutes.WithQuery("video-producer/media-items",
                ("ownerKind", ownerKind), ("ownerID", ownerID)),
            token);

    /// <summary>
    /// This uses the same route as ForOwner and differs only by its query parameter; a null folder
    /// is sent as an empty string.
    /// </summary>
    public Task<IReadOnlyList<MediaItem>> UnderFolder(string relativeFolder, CancellationToken token = default) =>
        _backend.Get<IReadOnlyList<MediaItem>>(
            VideoProducerAPIRoutes.WithQuery("video-producer/media-items",
                ("underFolder", relativeFolder ?? "")),
            token);
}
