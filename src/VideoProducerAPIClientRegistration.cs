/*
 * Wires the HTTP implementations into dependency injection as singletons. Replace swaps out an
 * earlier registration of the same service type, so these win over ones registered before this
 * call. Every client class shares one VideoProducerHttpBackend. That backend is built lazily on
 * first resolve, and only then is the httpClient factory called. The backend needs an
 * IPictureChangeSource, which falls back to PictureChangeSource.Screen when none is registered.
 */
using TELTATRO.VideoProducerContext.APIClient.Domain.MediaItems;
using TELTATRO.VideoProducerContext.APIClient.Domain.Storyboards;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Commands;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Queries;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Commands;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Queries;
using TELTATRO.VideoProducerContext.Core.Media;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
namespace TELTATRO.VideoProducerContext.APIClient;
/// <summary>Registers the HTTP client in place of the local services.</summary>
public static class VideoProducerAPIClientRegistration
{
    public static IServiceCollection AddVideoProducerAPIClient(
        this IServiceCollection services, Func<IServiceProvider, HttpClient> httpClient)
    {
        // Only the factory is checked here; it is called later, when the backend is first
        // resolved.
        ArgumentNullException.ThrowIfNull(httpClient);
        // TryAddSingleton keeps a picture-change source the caller registered earlier; otherwise
        // the screen source is used.
        services.TryAddSingleton<IPictureChangeSource>(PictureChangeSource.Screen);
        // The backend is registered by its concrete type, so every client below resolves this same
        // instance.
        services.Replace(ServiceDescriptor.Singleton(provider => new VideoProducerHttpBackend(
            httpClient(provider),
            provider.GetRequiredService<IPictureChangeSource>())));
        services.Replace(ServiceDescriptor.Singleton<IStoryboardQueries>(provider =>
            new HTTPStoryboardQueries(provider.GetRequiredService<VideoProducerHttpBackend>())));
        services.Replace(ServiceDescriptor.Singleton<IStoryboardCommands>(provider =>
            new HTTPStoryboardCommands(provider.GetRequiredService<VideoProducerHttpBackend>())));
        services.Replace(ServiceDescriptor.Singleton<IMediaItemQueries>(provider =>
            new HTTPMediaItemQueries(provider.GetRequiredService<VideoProducerHttpBackend>())));
        // Registering the concrete type first lets the four interface registrations below resolve
        // one shared HTTPMediaItemCommands instead of four.
        services.Replace(ServiceDescriptor.Singleton(provider =>
            new HTTPMediaItemCommands(provider.GetRequiredService<VideoProducerHttpBackend>())));
        services.Replace(ServiceDescriptor.Singleton<IMediaItemCommands>(provider =>
            provider.GetRequiredService<HTTPMediaItemCommands>()));
        services.Replace(ServiceDescriptor.Singleton<IMediaItemFileStateCommands>(provider =>
            provider.GetRequiredService<HTTPMediaItemCommands>()));
        services.Replace(ServiceDescriptor.Singleton<IMediaStyleStampCommands>(provider =>
            provider.GetRequiredService<HTTPMediaItemCommands>()));
        services.Replace(ServiceDescriptor.Singleton<IMediaTakeCommands>(provider =>
            provider.GetRequiredService<HTTPMediaItemCommands>()));
        services.Replace(ServiceDescriptor.Singleton<IMediaOverlayApply>(provider =>
            new HTTPMediaOverlayApply(provider.GetRequiredService<VideoProducerHttpBackend>())));
        return services;
    }
}
