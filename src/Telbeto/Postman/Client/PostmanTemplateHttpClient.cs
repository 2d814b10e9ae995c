/*
 * Reads and saves message templates on the messaging service through the named HttpClient. The
 * configuration callback runs once in the constructor, and its product key is sent with every
 * template lookup. Both methods log the status and body. Both turn a non-2xx reply or any
 * exception into a failed response instead of throwing.
 */
using System;
using System.Threading.Tasks;
using Telbeto.Postman.Abstraction;
using Telbeto.Postman.Client.Abstraction;
using Telbeto.Postman.Client.Abstraction.Model.Content;
using static Telbeto.Postman.Client.Internal.Json;
using Telbeto.System.Types;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace Telbeto.Postman.Client
{
    public class PostmanTemplateHttpClient : IPostmanTemplateHttpClient
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<PostmanTemplateHttpClient> _logger;

        /// <summary>
        /// Filled once in the constructor, so a scoped instance keeps the same product key for its
        /// whole lifetime.
        /// </summary>
        private readonly ClientConfiguration _options = new();
        public PostmanTemplateHttpClient(IHttpClientFactory httpClientFactory, ILogger<PostmanTemplateHttpClient> logger, IServiceProvider serviceProvider, Action<IServiceProvider, ClientConfiguration> configuration)
        {
            _httpClientFactory = httpClientFactory;
            _logger = logger;
            configuration(serviceProvider, _options);
        }
        /// <summary>
        /// The template is looked up by the configured product key together with the requested
        /// type.
        /// </summary>
        public async Task<ContentResponse> GetContentAsync(TemplateType type)
        {
            _logger.LogDebug("GetContent request begin. {product} {type}", _options.ProductKey, type);
            try
            {
                using var http = _httpClientFactory.CreateClient(PostmanConstants.HttpClientName);
                // Builds a relative path with product and type as query values; the named client's
                // BaseAddress makes it absolute.
                string requestUri = "/api/content".ToUri()
                    .AddQuery(new
                    {
                        product = _options.ProductKey,
                        type
                    }).ToString();
                var httpResponse = await http.GetAsync(requestUri);
                var responseContent = await httpResponse.Content.ReadAsStringAsync();
                _logger.LogDebug("GetContent request end. StatusCode: {code}, {content}", httpResponse.StatusCode, responseContent);

                // On success, the body is deserialized into the Content property. A JSON body of
                // null leaves Content null, and malformed JSON throws into the catch below.
                if (httpResponse.IsSuccessStatusCode)
                {
                    return new ContentResponse
                    {
                        Content = JsonSerializer.Deserialize<ContentTemplateModel>(responseContent, JsonOptions.Value)
                    };
                }

                _logger.LogError("Error in get contents. {statusCode} {responseContent}", httpResponse.StatusCode, responseContent);
                return Response.Fail<ContentResponse>("Error in get content");

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in get content.");
                return Response.Fail<ContentResponse>("Error in get content");
            }
        }

        /// <summary>
        /// Sends the whole model as JSON with PUT. The model itself decides which template is
        /// written, since no product key is added here.
        /// </summary>
        public async Task<ResponseBase> SaveContentAsync(ContentTemplateSaveModel content)
        {
            _logger.LogDebug("SaveContent request begin.");
            try
            {
                using var http = _httpClientFactory.CreateClient(PostmanConstants.HttpClientName);
                var httpResponse = await http.PutAsync(
                    "/api/content",
                    new StringContent(JsonSerializer.Serialize(content, JsonOptions.Value), Encoding.UTF8, ApplicationJsonMediaType));
                var responseContent = await httpResponse.Content.ReadAsStringAsync();

                _logger.LogDebug("SaveContent request end. StatusCode: {code}, {content}", httpResponse.StatusCode, responseContent);

                // Only the status code matters; the response body is logged but not parsed.
                if (httpResponse.IsSuccessStatusCode)
                    return Response.Success();

                _logger.LogError("Error in get save contents. {statusCode} {responseContent}", httpResponse.StatusCode, responseContent);
                return Response.Fail("Error in save content");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in save content.");
                return Response.Fail("Error in save content");
            }
        }
    }
}
