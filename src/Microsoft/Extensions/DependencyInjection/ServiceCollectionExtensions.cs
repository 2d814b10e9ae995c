/*
 * Registers the messaging client with dependency injection so that callers can send messages over
 * HTTP or queue them, and can read and save templates. The caller's configuration callback is
 * stored as a scoped service, so the sending and template clients can run it themselves. The same
 * callback also fills a new ClientConfiguration each time the named HttpClient is built. That is
 * how the client gets its base address, its Authorization header and the product name for the
 * product header handler.
 */
using System;
using Telbeto.Identity.TelbetoDelegatingHandlers.Correlation;
using Telbeto.Identity.TelbetoDelegatingHandlers.Product;
using Telbeto.Postman.Client;
using Telbeto.Postman.Client.Abstraction;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddPostmanClient(this IServiceCollection services, Action<IServiceProvider, ClientConfiguration> conf)
        {
            // The delegate itself becomes the service, and the PostmanHttpClient and
            // PostmanTemplateHttpClient constructors ask for it. If this method is called twice,
            // resolving a single service returns the last registration.
            services.AddScoped(x => conf);

            services.AddMemoryCache();
            services.AddScoped<IPostmanHttpClient, PostmanHttpClient>();
            services.AddScoped<IPostmanTemplateHttpClient, PostmanTemplateHttpClient>();
            services.AddScoped<IPostmanHttpClientFactory, PostmanHttpClientFactory>();

            services.AddHttpClient(
                    PostmanConstants.HttpClientName,
                    (sp, cli) =>
                    {
                        // The callback runs again on a fresh ClientConfiguration each time the
                        // named client is created, so its values can change between calls.
                        var c = new ClientConfiguration();
                        conf(sp, c);

                        // A null or relative Endpoint throws here, inside CreateClient; the client
                        // methods catch this and return a failed response.
                        cli.BaseAddress = new Uri(c.Endpoint);

                        if (c.AccessToken != null)
                        {
                            // The header value is built by joining with a space, so a token "abc"
                            // becomes "Bearer abc". When AccessToken is null, no header is added.
                            cli.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", string.Join(" ", "Bearer", c.AccessToken));
                        }
                    }).AddIdpProductHeaderHandler((sp, opt) =>
                    {
                        var c = new ClientConfiguration();
                        conf(sp, c);

                        opt.ProductName = c.ProductKey;
                    })
                .AddIdpCorrelationIdHeaderHandler();

            return services;
        }

        /// <summary>
        /// Registers only the factory and the memory cache; it configures no named HTTP client.
        /// </summary>
        public static IServiceCollection AddPostmanClientFactory(this IServiceCollection services)
        {
            services.AddMemoryCache();
            services.AddScoped<IPostmanHttpClientFactory, PostmanHttpClientFactory>();

            return services;
        }
    }
}
