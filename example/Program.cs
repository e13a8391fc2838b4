// The host's part: register the API client against the backend's address, then save and read back a storyboard
// and a media item that it owns.
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using TELTATRO.VideoProducerContext.APIClient;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Commands;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Queries;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Commands;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Queries;

// The first command-line argument, when given, is the backend's base address; otherwise a local
// default is used.
var backend = new Uri(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/");
// The factory gives the API client the HttpClient it sends through, set to that base address.
using var provider = new ServiceCollection()
    .AddVideoProducerAPIClient(_ => new HttpClient { BaseAddress = backend })
    .BuildServiceProvider();

var storyboard = new Storyboard { BinFolder = "bins/opening", Keyframes = { new Keyframe(), new Keyframe() } };
// Save is awaited before the media item is built, because the item's OwnerID reads storyboard._id,
// which Save writes into the object passed in.
await provider.GetRequiredService<IStoryboardCommands>().Save(storyboard);
var mediaCommands = provider.GetRequiredService<IMediaItemCommands>();
var item = await mediaCommands.Save(
    new MediaItem { RelativePath = "bins/opening/sunrise.png", OwnerKind = "storyboard", OwnerID = storyboard._id });
// The caption is set by the id of the item that Save answered.
await mediaCommands.SetCaption(item._id, "Sunrise over the bay");

var indented = new JsonSerializerOptions { WriteIndented = true };
// Either read may answer null when nothing is found, and Serialize then writes null.
Console.WriteLine(JsonSerializer.Serialize(await provider.GetRequiredService<IStoryboardQueries>().ByID(storyboard._id), indented));
Console.WriteLine(JsonSerializer.Serialize(await provider.GetRequiredService<IMediaItemQueries>().ByID(item._id), indented));
