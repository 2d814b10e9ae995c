/*
 * Sends messages to the messaging service over HTTP, or queues them as bus events.
 */
using System.Threading.Tasks;
using Telbeto.Postman.Client.Abstraction.Model;
using Telbeto.System.Types;

namespace Telbeto.Postman.Client.Abstraction
{
    public interface IPostmanHttpClient
    {
        Task<ResponseBase> SendSmsAsync(SmsContentRequest request);

        Task<ResponseBase> SendEmailAsync(EmailContentRequest request);

        Task<ResponseBase> SendPushNotificationAsync(PushNotificationContentRequest request);

        Task<ResponseBase> SendPredefinedContentAsync(PredefinedContentRequest request);

        Task AddQueueAsync(ContentRequestBase request);
    }
}
