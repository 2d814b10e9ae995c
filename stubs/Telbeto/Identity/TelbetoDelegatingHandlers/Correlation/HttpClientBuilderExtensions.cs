/*
 * Stand-in for the maker's correlation header handler library: puts the handler on a named client.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Telbeto.Identity.TelbetoDelegatingHandlers.Correlation
{
    public static class HttpClientBuilderExtensions
    {
        public static IHttpClientBuilder AddIdpCorrelationIdHeaderHandler(this IHttpClientBuilder builder) =>
            builder.AddHttpMessageHandler(() => new CorrelationIdHeaderHandler());
    }
}
