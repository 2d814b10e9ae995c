/*
 * Stand-in for the maker's product header handler library: the product name to send.
 */
namespace Telbeto.Identity.TelbetoDelegatingHandlers.Product
{
    public class ProductHeaderOptions
    {
        public string ProductName { get; set; }
    }
}
