/*
 * Extracts a product name and guideline text from a JSON payload string and never throws on blank
 * or malformed input. Parse finds the "product" object, and GetString reads its fields, keeping
 * only non-blank string values.
 */
using System.Text.Json;

namespace CertAdmin.Application.Features.Applications;

public sealed record ApplicationPayloadSummary(
    string? ProductName,
    string? Guidelines)
{
    public static ApplicationPayloadSummary Parse(string? payloadJson)
    {
        if (string.IsNullOrWhiteSpace(payloadJson))
        {
            return new ApplicationPayloadSummary(null, null);
        }

        try
        {
            using var document = JsonDocument.Parse(payloadJson);
            var root = document.RootElement;

            if (!root.TryGetProperty("product", out var product) ||
                product.ValueKind != JsonValueKind.Object)
            {
                return new ApplicationPayloadSummary(null, null);
            }

            return new ApplicationPayloadSummary(
                GetString(product, "name"),
                GetString(product, "standards") ?? GetString(product, "ead"));
        }
        catch (JsonException)
        {
            return new ApplicationPayloadSummary(null, null);
        }
    }

    private static string? GetString(JsonElement parent, string name)
    {
        if (!parent.TryGetProperty(name, out var property) ||
            property.ValueKind != JsonValueKind.String)
        {
            return null;
        }

        var value = property.GetString();
        // A whitespace-only value such as "  " becomes null.
        return string.IsNullOrWhiteSpace(value) ? null : value;
    }
}
