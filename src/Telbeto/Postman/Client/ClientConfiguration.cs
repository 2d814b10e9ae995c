/*
 * Holds the settings that each registration callback fills for the clients.
 */
namespace Telbeto.Postman.Client
{
    public class ClientConfiguration
    {
        public string Endpoint { get; set; }

        public string ProductKey { get; set; }

        public string? AccessToken { get; set; }
    }
}
