/*
 * Stand-in for the maker's product header handler library: adds the X-Product header to every
 * request when a product name is set.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Telbeto.Identity.TelbetoDelegatingHandlers.Product
{
    public class ProductHeaderHandler : DelegatingHandler
    {
        private readonly string _productName;

        public ProductHeaderHandler(string productName)
        {
            _productName = productName;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!string.IsNullOrEmpty(_productName))
                request.Headers.TryAddWithoutValidation("X-Product", _productName);

            return base.SendAsync(request, cancellationToken);
        }
    }
}
