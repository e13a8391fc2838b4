using TELTATRO.FilesContext.Core.Files;
using TELTATRO.VideoProducerContext.Core.Http;
using TELTATRO.VideoProducerContext.Core.Media;
namespace TELTATRO.VideoProducerContext.APIClient.Domain.MediaItems;
/// <summary>Hands the files of a folder to the overlay pass on the backend, which runs there, where the files are.</summary>
public sealed class HTTPMediaOverlayApply : IMediaOverlayApply
{
    private readonly VideoProducerHttpBackend _backend;

    public HTTPMediaOverlayApply(VideoProducerHttpBackend backend)
    {
        _backend = backend;
    }

    public Task<int> Apply(string folder, string ownerKind, Guid ownerID, IReadOnlyList<FileEntry> files,
        CancellationToken token = default)
    {
        // The list becomes the request body, so null is rejected here before anything is sent.
        ArgumentNullException.ThrowIfNull(files);
        var address = VideoProducerAPIRoutes.WithQuery("video-producer/media-items/overlay-pass",
            ("folder", folder), ("ownerKind", ownerKind), ("ownerID", ownerID));
        // Folder and owner travel in the query and the files as the JSON body. The int in the
        // answer is returned as it comes.
        return _backend.Post<int, IReadOnlyList<FileEntry>>(address, files, token);
    }
}
