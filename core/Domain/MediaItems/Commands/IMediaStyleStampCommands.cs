/*
 * Declares writes of a media item's style stamp and its made-with text, keyed by media ID.
 */
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Commands;
public interface IMediaStyleStampCommands
{
    Task SetStyleStamp(Guid mediaID, StyleStamp stamp, CancellationToken token = default);
    Task SetMadeWith(Guid mediaID, string madeWith, CancellationToken token = default);
}
