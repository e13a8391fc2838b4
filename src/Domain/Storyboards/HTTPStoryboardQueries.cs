/*
 * Reads storyboards over HTTP. ByID and ByBinFolder answer null when the backend returns 404. All
 * uses Get, so any failing status there, 404 included, throws HttpRequestException, and an empty
 * body throws too.
 */
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Queries;
using TELTATRO.VideoProducerContext.Core.Http;
namespace TELTATRO.VideoProducerContext.APIClient.Domain.Storyboards;
public sealed class HTTPStoryboardQueries : IStoryboardQueries
{
    private readonly VideoProducerHttpBackend _backend;

    public HTTPStoryboardQueries(VideoProducerHttpBackend backend)
    {
        _backend = backend;
    }

    public Task<Storyboard?> ByID(Guid id, CancellationToken token = default) =>
        _backend.GetOrNull<Storyboard>(VideoProducerAPIRoutes.Fill("video-producer/storyboards/{id:guid}", id), token);

    public Task<IReadOnlyList<Storyboard>> All(CancellationToken token = default) =>
        _backend.Get<IReadOnlyList<Storyboard>>("video-producer/storyboards", token);

    /// <summary>
    /// The bin folder goes in the query string.
    /// </summary>
    public Task<Storyboard?> ByBinFolder(string binFolder, CancellationToken token = default) =>
        _backend.GetOrNull<Storyboard>(
            VideoProducerAPIRoutes.WithQuery("video-producer/storyboards/by-bin-folder", ("binFolder", binFolder)), token);
}
