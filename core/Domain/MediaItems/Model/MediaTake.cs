namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
/// <summary>How a take was judged.</summary>
public enum MediaTake
{
    None,
    Good,
    Retake
}
