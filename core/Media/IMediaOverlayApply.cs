using TELTATRO.FilesContext.Core.Files;
namespace TELTATRO.VideoProducerContext.Core.Media;
/// <summary>The overlay pass: adds a media item, owned by the given owner, for each file of a folder that has none.
/// Answers how many it added.</summary>
public interface IMediaOverlayApply
{
    Task<int> Apply(string folder, string ownerKind, Guid ownerID, IReadOnlyList<FileEntry> files,
        CancellationToken token = default);
}
