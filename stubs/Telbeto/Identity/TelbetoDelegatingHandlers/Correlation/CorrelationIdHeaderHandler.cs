/*
 * Stand-in for the maker's correlation header handler library: adds X-Correlation-Id to every
 * request that lacks it, the current Activity's trace id when there is one, else a new Guid.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Telbeto.Identity.TelbetoDelegatingHandlers.Correlation
{
    public class CorrelationIdHeaderHandler : DelegatingHandler
    {
        public const string HeaderName = "X-Correlation-Id";

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!request.Headers.Contains(HeaderName))
                request.Headers.TryAddWithoutValidation(HeaderName, Activity.Current?.TraceId.ToString() ?? Guid.NewGuid().ToString());

            return base.SendAsync(request, cancellationToken);
        }
    }
}
