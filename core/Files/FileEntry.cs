namespace TELTATRO.FilesContext.Core.Files;
/// <summary>One file of a folder listing.</summary>
public sealed class FileEntry
{
    public string Name { get; set; } = "";
    public FileKind Kind { get; set; }
    public long SizeBytes { get; set; }
    public DateTimeOffset DateModified { get; set; }
}
