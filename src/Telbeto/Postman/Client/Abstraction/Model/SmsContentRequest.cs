/*
 * An SMS message request.
 */
namespace Telbeto.Postman.Client.Abstraction.Model
{
    public class SmsContentRequest : ContentRequestBase
    {
        public string Content { get; set; }
    }
}
