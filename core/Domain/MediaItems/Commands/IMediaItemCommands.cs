/*
 * Declares the writes on media items: a whole-item save that answers the stored item, deletion,
 * single-field edits keyed by media ID, and bulk moves of paths or keyframe references that answer
 * how many changed.
 */
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Commands;
public interface IMediaItemCommands
{
    Task<MediaItem> Save(MediaItem item, CancellationToken token = default);
    Task Delete(Guid id, CancellationToken token = default);
    Task SetUsed(Guid mediaID, bool isUsed, CancellationToken token = default);
    Task SetCaption(Guid mediaID, string caption, CancellationToken token = default);
    Task<int> Rebase(string oldFolder, string newFolder, CancellationToken token = default);
    Task<MediaItem> RenameFile(Guid mediaID, string newRelativePath, CancellationToken token = default);
    Task<int> MoveReferences(Guid oldMediaID, Guid newMediaID, CancellationToken token = default);
}
