namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
public sealed class Keyframe
{
    public Guid _id { get; set; }
    /// <summary>The storyboard this keyframe belongs to.</summary>
    public Guid StoryboardID { get; set; }
    /// <summary>The picture it shows.</summary>
    public Guid MediaItemID { get; set; }
}
