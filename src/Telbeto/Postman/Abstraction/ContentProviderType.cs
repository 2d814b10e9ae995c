/*
 * Names the channel that a predefined template is sent on.
 */
namespace Telbeto.Postman.Abstraction
{
    public enum ContentProviderType
    {
        Sms,
        Email,
        PushNotification
    }
}
