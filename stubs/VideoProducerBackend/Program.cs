// A stand-in for the video producer backend, which can't be had here: it keeps storyboards and media items in
// memory only, serves the addresses that the API client calls and no other, and writes one line a request.
using Microsoft.AspNetCore.Mvc;
using TELTATRO.FilesContext.Core.Files;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
var storyboards = new Dictionary<Guid, Storyboard>();
var items = new Dictionary<Guid, MediaItem>();
var gate = new SemaphoreSlim(1);

// One request at a time, so the handlers below need no locks of their own.
app.Use(async (context, next) =>
{
    var request = context.Request;
    Console.WriteLine($"{request.Method} {request.Path}{request.QueryString} author={request.Headers["X-VP-Author"]} "
        + $"chat={request.Headers["X-VP-Chat"]} turn={request.Headers["X-VP-Turn"]}");
    await gate.WaitAsync();
    try
    {
        await next();
    }
    finally
    {
        gate.Release();
    }
});

IResult Conflict(string title) => Results.Problem(title: title, statusCode: StatusCodes.Status409Conflict);
IResult Found<T>(T? found) => found is null ? Results.NotFound() : Results.Ok(found);
string InFolder(string folder, string name) => folder.TrimEnd('/') + "/" + name.TrimStart('/');
bool IsUnder(string path, string folder) => folder == "" || path.StartsWith(InFolder(folder, ""));
Keyframe? FindKeyframe(Guid id, out Storyboard? owner)
{
    owner = storyboards.Values.FirstOrDefault(storyboard => storyboard.Keyframes.Any(keyframe => keyframe._id == id));
    return owner?.Keyframes.First(keyframe => keyframe._id == id);
}
IResult Edit(Guid id, Action<MediaItem> change)
{
    if (!items.TryGetValue(id, out var item))
        return Results.NotFound();
    change(item);
    return Results.Ok(item);
}
IResult? Taken(Guid id, string path) => items.Values.Any(other => other._id != id && other.RelativePath == path)
    ? Conflict($"Another media item is at {path}.")
    : null;

const string storyboardAddress = "video-producer/storyboards/{id:guid}";
app.MapGet("video-producer/storyboards", () => storyboards.Values.ToList());
app.MapGet(storyboardAddress, (Guid id) => Found(storyboards.GetValueOrDefault(id)));
app.MapGet("video-producer/storyboards/by-bin-folder", (string binFolder) =>
    Found(storyboards.Values.FirstOrDefault(stored => stored.BinFolder == binFolder)));
app.MapPut(storyboardAddress, (Guid id, Storyboard sent) =>
{
    if (storyboards.TryGetValue(id, out var stored) && stored.Version != sent.Version)
        return Conflict($"The storyboard is at version {stored.Version}, not {sent.Version}.");
    sent._id = id;
    sent.Version++;
    sent.Keyframes.ForEach(keyframe => keyframe.StoryboardID = id);
    return Results.Ok(storyboards[id] = sent);
});
app.MapDelete(storyboardAddress, (Guid id) => storyboards.Remove(id) ? Results.NoContent() : Results.NotFound());

app.MapPut("video-producer/keyframes/{id:guid}", (Guid id, Keyframe keyframe) =>
{
    if (!storyboards.TryGetValue(keyframe.StoryboardID, out var owner))
        return Conflict($"The storyboard {keyframe.StoryboardID} no longer exists.");
    keyframe._id = id;
    var index = owner.Keyframes.FindIndex(stored => stored._id == id);
    if (index < 0)
        owner.Keyframes.Add(keyframe);
    else
        owner.Keyframes[index] = keyframe;
    owner.Version++;
    return Results.Ok(keyframe);
});
app.MapPut("video-producer/keyframes/{id:guid}/position", (Guid id, [FromBody] int newIndex) =>
{
    if (FindKeyframe(id, out var owner) is not { } keyframe)
        return Results.NotFound();
    owner!.Keyframes.Remove(keyframe);
    owner.Keyframes.Insert(Math.Clamp(newIndex, 0, owner.Keyframes.Count), keyframe);
    return Results.NoContent();
});

const string itemAddress = "video-producer/media-items/{id:guid}";
app.MapGet("video-producer/media-items", (string? ownerKind, Guid? ownerID, string? underFolder) =>
    items.Values.Where(stored => underFolder != null
        ? IsUnder(stored.RelativePath, underFolder)
        : stored.OwnerKind == ownerKind && stored.OwnerID == ownerID).ToList());
app.MapGet(itemAddress, (Guid id) => Found(items.GetValueOrDefault(id)));
app.MapGet("video-producer/media-items/by-relative-path", (string relativePath) =>
    Found(items.Values.FirstOrDefault(stored => stored.RelativePath == relativePath)));
app.MapPut(itemAddress, (Guid id, MediaItem sent) =>
{
    sent._id = id;
    return Taken(id, sent.RelativePath) ?? Results.Ok(items[id] = sent);
});
app.MapDelete(itemAddress, (Guid id) => items.Remove(id) ? Results.NoContent() : Results.NotFound());
app.MapPut(itemAddress + "/used", (Guid id, [FromBody] bool isUsed) => Edit(id, stored => stored.IsUsed = isUsed));
app.MapPut(itemAddress + "/caption", (Guid id, [FromBody] string caption) => Edit(id, stored => stored.Caption = caption));
app.MapPut(itemAddress + "/made-with", (Guid id, [FromBody] string madeWith) => Edit(id, stored => stored.MadeWith = madeWith));
app.MapPut(itemAddress + "/take", (Guid id, [FromBody] MediaTake take) => Edit(id, stored => stored.Take = take));
app.MapPut(itemAddress + "/take-note", (Guid id, [FromBody] string note) => Edit(id, stored => stored.TakeNote = note));
app.MapPut(itemAddress + "/style-stamp", (Guid id, StyleStamp stamp) => Edit(id, stored => stored.StyleStamp = stamp));
app.MapPut(itemAddress + "/path", (Guid id, [FromBody] string path) =>
    Taken(id, path) ?? Edit(id, stored => stored.RelativePath = path));
app.MapPut(itemAddress + "/file-state", (Guid id, FileKind kind, long? sizeBytes, DateTimeOffset? dateModified, bool isMissing) =>
    Edit(id, stored =>
    {
        stored.Kind = kind;
        stored.SizeBytes = sizeBytes;
        stored.DateModified = dateModified;
        stored.IsMissing = isMissing;
    }));
app.MapPost("video-producer/media-items/folder-rebase", (string oldFolder, string newFolder) =>
{
    var moved = items.Values.Where(stored => IsUnder(stored.RelativePath, oldFolder)).ToList();
    foreach (var stored in moved)
        stored.RelativePath = InFolder(newFolder, stored.RelativePath[oldFolder.TrimEnd('/').Length..]);
    return moved.Count;
});
app.MapPost(itemAddress + "/move-references", (Guid id, Guid newMediaItemID) =>
{
    var moved = storyboards.Values.SelectMany(stored => stored.Keyframes).Where(keyframe => keyframe.MediaItemID == id).ToList();
    moved.ForEach(keyframe => keyframe.MediaItemID = newMediaItemID);
    return moved.Count;
});
app.MapPost("video-producer/media-items/overlay-pass", (string folder, string ownerKind, Guid ownerID, List<FileEntry> files) =>
{
    var added = 0;
    foreach (var file in files)
    {
        var path = InFolder(folder, file.Name);
        if (items.Values.Any(stored => stored.RelativePath == path))
            continue;
        var id = Guid.NewGuid();
        items[id] = new MediaItem
        {
            _id = id, RelativePath = path, OwnerKind = ownerKind, OwnerID = ownerID, Kind = file.Kind,
            SizeBytes = file.SizeBytes, DateModified = file.DateModified
        };
        added++;
    }
    return added;
});

app.Run();
