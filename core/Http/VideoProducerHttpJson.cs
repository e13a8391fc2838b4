using System.Text.Json;
namespace TELTATRO.VideoProducerContext.Core.Http;
/// <summary>The JSON settings of both the client and the backend.</summary>
public static class VideoProducerHttpJson
{
    public static JsonSerializerOptions Options { get; } = new(JsonSerializerDefaults.Web);
}
