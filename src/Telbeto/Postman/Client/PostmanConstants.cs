/*
 * Names the one HttpClient that registration configures and that the clients request.
 */
namespace Telbeto.Postman.Client
{
    class PostmanConstants
    {
        public const string HttpClientName = "Postman";
    }
}
