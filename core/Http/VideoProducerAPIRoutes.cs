using System.Globalization;
namespace TELTATRO.VideoProducerContext.Core.Http;
public static class VideoProducerAPIRoutes
{
    /// <summary>The route template with its {id:guid} replaced by the id.</summary>
    public static string Fill(string template, Guid id) => template.Replace("{id:guid}", id.ToString());

    /// <summary>The address with name=value pairs, both escaped; a value is written with the invariant culture, and
    /// a null value is left out.</summary>
    public static string WithQuery(string address, params (string Name, object? Value)[] parameters) =>
        address + "?" + string.Join("&", parameters
            .Where(parameter => parameter.Value != null)
            .Select(parameter => Uri.EscapeDataString(parameter.Name) + "="
                + Uri.EscapeDataString(Convert.ToString(parameter.Value, CultureInfo.InvariantCulture) ?? "")));
}
