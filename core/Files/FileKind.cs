namespace TELTATRO.FilesContext.Core.Files;
/// <summary>The kinds of media file.</summary>
public enum FileKind
{
    Other,
    Image,
    Video,
    Audio
}
