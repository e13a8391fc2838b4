/*
 * Declares one write that records a media file's kind, size, modification time and whether it is
 * missing.
 */
using TELTATRO.FilesContext.Core.Files;
namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Commands;
public interface IMediaItemFileStateCommands
{
    Task SetFileState(
        Guid mediaID, FileKind kind, long? sizeBytes, DateTimeOffset? dateModified, bool isMissing,
        CancellationToken token = default);
}
