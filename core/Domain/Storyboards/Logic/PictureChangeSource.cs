namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
public sealed record PictureChangeSource(string Author, string? Chat = null, string? Turn = null) : IPictureChangeSource
{
    /// <summary>A person at the screen: no chat, no turn.</summary>
    public static PictureChangeSource Screen { get; } = new("screen");
}
