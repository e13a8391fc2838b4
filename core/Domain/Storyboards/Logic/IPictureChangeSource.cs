namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
/// <summary>Who changes the pictures: the author, in which conversation (chat) and at which turn of it.</summary>
public interface IPictureChangeSource
{
    string Author { get; }
    string? Chat { get; }
    string? Turn { get; }
}
