namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
public sealed class Storyboard
{
    public Guid _id { get; set; }
    /// <summary>Raised by the backend on every save; a save sent with an older one is refused.</summary>
    public int Version { get; set; }
    public string BinFolder { get; set; } = "";
    public List<Keyframe> Keyframes { get; set; } = new();
}
