/*
 * Holds the keys that a client made by the factory uses.
 */
namespace Telbeto.Postman.Client.Abstraction
{
    public class PostmanConfiguration
    {
        public string ApiKey { get; set; }

        public string ProductKey { get; set; }
    }
}
