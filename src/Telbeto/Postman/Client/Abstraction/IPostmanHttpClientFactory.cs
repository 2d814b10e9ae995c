/*
 * Creates messaging clients for another API key and product key.
 */
namespace Telbeto.Postman.Client.Abstraction
{
    public interface IPostmanHttpClientFactory
    {
        IPostmanHttpClient CreatePostmanHttpClient(PostmanConfiguration configuration);
    }
}
