/*
 * Stand-in for the maker's product header handler library: puts the handler on a named client.
 * The callback runs each time the client's handler chain is built.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Telbeto.Identity.TelbetoDelegatingHandlers.Product
{
    public static class HttpClientBuilderExtensions
    {
        public static IHttpClientBuilder AddIdpProductHeaderHandler(this IHttpClientBuilder builder, Action<IServiceProvider, ProductHeaderOptions> configure) =>
            builder.AddHttpMessageHandler(sp =>
            {
                var options = new ProductHeaderOptions();
                configure(sp, options);
                return new ProductHeaderHandler(options.ProductName);
            });
    }
}
