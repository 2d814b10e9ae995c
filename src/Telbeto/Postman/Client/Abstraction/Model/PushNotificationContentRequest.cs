/*
 * A push notification request.
 */
namespace Telbeto.Postman.Client.Abstraction.Model
{
    /// <summary>
    /// Adds a Subject to the base fields, whereas SMS requests carry only Content.
    /// </summary>
    public class PushNotificationContentRequest : ContentRequestBase
    {
        public string Subject { get; set; }

        public string Content { get; set; }
    }
}
