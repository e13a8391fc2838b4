namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
public sealed class StyleStamp
{
    /// <summary>The style the picture was made in.</summary>
    public string Style { get; set; } = "";
}
