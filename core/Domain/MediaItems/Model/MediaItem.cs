using TELTATRO.FilesContext.Core.Files;
namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
/// <summary>A media file that an owner (a storyboard, say) uses, with what was said and judged of it.</summary>
public sealed class MediaItem
{
    public Guid _id { get; set; }
    public string RelativePath { get; set; } = "";
    public string OwnerKind { get; set; } = "";
    public Guid OwnerID { get; set; }
    public bool IsUsed { get; set; }
    public string Caption { get; set; } = "";
    public FileKind Kind { get; set; }
    public long? SizeBytes { get; set; }
    public DateTimeOffset? DateModified { get; set; }
    public bool IsMissing { get; set; }
    public StyleStamp? StyleStamp { get; set; }
    public string MadeWith { get; set; } = "";
    public MediaTake Take { get; set; }
    public string TakeNote { get; set; } = "";
}
