/*
 * Declares writes of a media item's take judgement and its note on what was wrong.
 */
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Commands;
public interface IMediaTakeCommands
{
    Task SetTake(Guid mediaID, MediaTake take, CancellationToken token = default);
    Task SetTakeNote(Guid mediaID, string whatWasWrong, CancellationToken token = default);
}
