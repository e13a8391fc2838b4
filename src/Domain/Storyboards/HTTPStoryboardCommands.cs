/*
 * Saves storyboards and keyframes with a PUT to routes keyed by their ids, and gives out any
 * missing ids on the client first. Only the two save methods turn a 409 into
 * StoryboardChangedException. MoveKeyframe and Delete let the backend's HttpRequestException
 * through unchanged, whatever its status.
 */
using System.Net;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Commands;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.Http;
namespace TELTATRO.VideoProducerContext.APIClient.Domain.Storyboards;
/// <summary>Over HTTP: every save answers with the new version, which is copied onto the saved storyboard so the next save
/// builds on it; a refusal with 409 becomes a StoryboardChangedException, so the caller can tell a conflict apart from
/// broken.</summary>
public sealed class HTTPStoryboardCommands : IStoryboardCommands
{
    private readonly VideoProducerHttpBackend _backend;

    public HTTPStoryboardCommands(VideoProducerHttpBackend backend)
    {
        _backend = backend;
    }

    public async Task<Storyboard> Save(Storyboard storyboard, CancellationToken token = default)
    {
        if (storyboard._id == Guid.Empty)
            storyboard._id = Guid.NewGuid();
        // Every keyframe without an id gets one, so the storyboard is sent with all its ids filled
        // in.
        foreach (var keyframe in storyboard.Keyframes.Where(keyframe => keyframe._id == Guid.Empty))
            keyframe._id = Guid.NewGuid();
        try
        {
            var result = await _backend.Put<Storyboard, Storyboard>(
                VideoProducerAPIRoutes.Fill("video-producer/storyboards/{id:guid}", storyboard._id), storyboard, token);
            // Only Version is copied back onto the caller's storyboard; every other field of the
            // answer lives only in the returned object.
            storyboard.Version = result.Version;
            return result;
        }
        catch (HttpRequestException refused) when (refused.StatusCode == HttpStatusCode.Conflict)
        {
            throw Changed(refused);
        }
    }

    public async Task<Keyframe> SaveKeyframe(Keyframe keyframe, CancellationToken token = default)
    {
        if (keyframe._id == Guid.Empty)
            keyframe._id = Guid.NewGuid();
        try
        {
            return await _backend.Put<Keyframe, Keyframe>(
                VideoProducerAPIRoutes.Fill("video-producer/keyframes/{id:guid}", keyframe._id), keyframe, token);
        }
        catch (HttpRequestException refused) when (refused.StatusCode == HttpStatusCode.Conflict)
        {
            throw Changed(refused);
        }
    }

    /// <summary>
    /// The message is the ProblemDetails title or reason phrase that the backend put in; when that
    /// is blank, the exception's default message is used instead.
    /// </summary>
    private static StoryboardChangedException Changed(HttpRequestException refused) =>
        string.IsNullOrWhiteSpace(refused.Message)
            ? new StoryboardChangedException()
            : new StoryboardChangedException(refused.Message);

    /// <summary>
    /// The new index travels as the JSON body.
    /// </summary>
    public Task MoveKeyframe(Guid keyframeID, int newIndex, CancellationToken token = default) =>
        _backend.Put(VideoProducerAPIRoutes.Fill("video-producer/keyframes/{id:guid}/position", keyframeID), newIndex, token);

    public Task Delete(Guid id, CancellationToken token = default) =>
        _backend.Delete(VideoProducerAPIRoutes.Fill("video-producer/storyboards/{id:guid}", id), token);
}
