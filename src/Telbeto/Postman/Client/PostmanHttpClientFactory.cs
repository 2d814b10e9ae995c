/*
 * Builds PostmanHttpClient instances for a given API key and product key instead of the ones set
 * at registration. It shares its HTTP factory, bus, service provider and logger factory with every
 * client it creates. Each client gets a callback that writes the captured keys into any
 * ClientConfiguration it is given.
 */
using System;
using Telbeto.Event.Abstraction;
using Telbeto.Postman.Client.Abstraction;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Net.Http;

namespace Telbeto.Postman.Client
{
    public sealed class PostmanHttpClientFactory : IPostmanHttpClientFactory, IDisposable
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ITelbetoBus _telbetoBus;
        private readonly IServiceProvider _serviceProvider;
        private readonly ILoggerFactory _loggerFactory;

        public PostmanHttpClientFactory(IHttpClientFactory httpClientFactory, ITelbetoBus telbetoBus, IServiceProvider serviceProvider, ILoggerFactory loggerFactory)
        {
            _httpClientFactory = httpClientFactory;
            _telbetoBus = telbetoBus;
            _serviceProvider = serviceProvider;
            _loggerFactory = loggerFactory;
        }

        /// <summary>
        /// The keys are copied now, so later changes to the configuration object do not reach the
        /// client. The callback leaves Endpoint unset, and the HTTP send methods still use the
        /// named client's registered endpoint and header. The API key therefore reaches only the
        /// events published by AddQueueAsync.
        /// </summary>
        public IPostmanHttpClient CreatePostmanHttpClient(PostmanConfiguration configuration)
        {
            IOptions<ClientConfiguration> opt = Options.Create(new ClientConfiguration { AccessToken = configuration.ApiKey, ProductKey = configuration.ProductKey });
            return new PostmanHttpClient(_serviceProvider, _httpClientFactory, _loggerFactory.CreateLogger<PostmanHttpClient>(), _telbetoBus, (sp, c) =>
            {
                c.AccessToken = opt.Value.AccessToken;
                c.ProductKey = opt.Value.ProductKey;
            });
        }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
