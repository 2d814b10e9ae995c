/*
 * Holds the JSON settings that every request body and response read in the client shares. The
 * options are built once, on first use, and then reused, so all payloads agree on naming and enum
 * format.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Telbeto.Postman.Client.Internal
{
    internal class Json
    {
        internal const string ApplicationJsonMediaType = "application/json";
        /// <summary>
        /// Lazy builds the options once in a thread-safe way. Reusing one instance also keeps
        /// System.Text.Json's per-options metadata cache.
        /// </summary>
        internal static readonly Lazy<JsonSerializerOptions> JsonOptions = new Lazy<JsonSerializerOptions>(() =>
        {
            var jsonOptions = new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                WriteIndented = false,
                PropertyNameCaseInsensitive = true
            };
            // Enums are written as camelCase names, so a member named EmailBody becomes
            // "emailBody". The true argument also lets integer values be read back into enums.
            jsonOptions.Converters.Add(new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, true));

            return jsonOptions;
        });

        /// <summary>
        /// Wraps the serialized object as UTF-8 JSON content with the same settings the clients
        /// use.
        /// </summary>
        internal static StringContent ToJson(object obj) =>
            new StringContent(JsonSerializer.Serialize(obj, JsonOptions.Value), Encoding.UTF8, ApplicationJsonMediaType);

    }
}
