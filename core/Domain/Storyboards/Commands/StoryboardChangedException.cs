namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Commands;
/// <summary>The storyboard was changed (or removed) since it was read, so the change was refused.</summary>
public sealed class StoryboardChangedException : Exception
{
    public StoryboardChangedException()
        : base("The storyboard was changed since it was read.")
    {
    }

    public StoryboardChangedException(string message)
        : base(message)
    {
    }
}
