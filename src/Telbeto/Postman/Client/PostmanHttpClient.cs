/*
 * Sends SMS, e-mail, push and predefined-template requests to the messaging service, and can also
 * publish the same requests as events on the bus. Each send method creates the named HttpClient,
 * posts the request as camelCase JSON and logs the status and body. It then turns the outcome into
 * a ResponseBase, so a network error or a non-2xx reply becomes a failure rather than an
 * exception. The queue path does not use HTTP. Instead it runs the stored configuration callback
 * to get the access token and product key and copies them into the event.
 */
using System;
using System.Threading.Tasks;
using Telbeto.Event;
using Telbeto.Event.Abstraction;
using Telbeto.Event.Postman;
using Telbeto.Postman.Client.Abstraction.Model;
using Telbeto.Postman.Client.Abstraction;
using static Telbeto.Postman.Client.Internal.Json;
using Telbeto.System.Types;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace Telbeto.Postman.Client
{
    public sealed class PostmanHttpClient : IPostmanHttpClient, IDisposable
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<PostmanHttpClient> _logger;
        private readonly ITelbetoBus _telbetoBus;
        /// <summary>
        /// Runs only in AddQueueAsync, once per call; the HTTP methods take their endpoint and
        /// token from the named client's own configuration.
        /// </summary>
        private readonly Action<IServiceProvider, ClientConfiguration> _configuration;

        public PostmanHttpClient(IServiceProvider serviceProvider, IHttpClientFactory httpClientFactory, ILogger<PostmanHttpClient> logger, ITelbetoBus telbetoBus, Action<IServiceProvider, ClientConfiguration> configuration)
        {
            _serviceProvider = serviceProvider;
            _httpClientFactory = httpClientFactory;
            _logger = logger;
            _telbetoBus = telbetoBus;
            _configuration = configuration;
        }

        /// <summary>
        /// The other three send methods follow this same pattern: post to one endpoint and report
        /// success when the status is 2xx. The response body is logged but never parsed.
        /// </summary>
        public async Task<ResponseBase> SendSmsAsync(SmsContentRequest request)
        {
            _logger.LogDebug("SendSmsAsync Request Begin.");

            try
            {
                // Disposing the HttpClient from the factory leaves the pooled handler alive; the
                // factory owns the handler.
                using var http = _httpClientFactory.CreateClient(PostmanConstants.HttpClientName);
                // JsonOptions leaves out null properties and writes enums as camelCase strings, so
                // optional fields that are unset never reach the service.
                var httpResponse = await http.PostAsync("/api/send/sms", new StringContent(JsonSerializer.Serialize(request, JsonOptions.Value), Encoding.UTF8, ApplicationJsonMediaType));
                // The body is read even on failure so that the debug log shows what the service
                // returned.
                var content = await httpResponse.Content.ReadAsStringAsync();

                _logger.LogDebug("SendSmsAsync Request End. StatusCode: {code}, {content}", httpResponse.StatusCode, content);

                if (httpResponse.IsSuccessStatusCode)
                    return Response.Success();
                else
                    return Response.Fail("Error in send sms content.");
            }
            catch (Exception ex)
            {
                // Any exception ends here, including a bad endpoint, a timeout or a refused
                // connection. The caller therefore always gets a ResponseBase and never an
                // exception.
                _logger.LogError(ex, "Error in send sms content.");
                return Response.Fail("Error in send sms content");
            }
        }

        /// <summary>
        /// Same flow as SendSmsAsync, posted to the e-mail endpoint.
        /// </summary>
        public async Task<ResponseBase> SendEmailAsync(EmailContentRequest request)
        {
            _logger.LogDebug("SendEmailAsync Request Begin.");

            try
            {
                using var http = _httpClientFactory.CreateClient(PostmanConstants.HttpClientName);
                var httpResponse = await http.PostAsync("/api/send/email", new StringContent(JsonSerializer.Serialize(request, JsonOptions.Value), Encoding.UTF8, ApplicationJsonMediaType));
                var content = await httpResponse.Content.ReadAsStringAsync();

                _logger.LogDebug("SendEmailAsync Request End. StatusCode: {code}, {content}", httpResponse.StatusCode, content);

                if (httpResponse.IsSuccessStatusCode)
                    return Response.Success();
                else
                    return Response.Fail("Error in send email content");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in send email content.");
                return Response.Fail("Error in send email content");
            }
        }

        /// <summary>
        /// Same flow as SendSmsAsync, posted to the push notification endpoint.
        /// </summary>
        public async Task<ResponseBase> SendPushNotificationAsync(PushNotificationContentRequest request)
        {
            _logger.LogDebug("SendPushNotificationAsync Request Begin.");

            try
            {
                using var http = _httpClientFactory.CreateClient(PostmanConstants.HttpClientName);
                var httpResponse = await http.PostAsync("/api/send/pushNotification", new StringContent(JsonSerializer.Serialize(request, JsonOptions.Value), Encoding.UTF8, ApplicationJsonMediaType));
                var content = await httpResponse.Content.ReadAsStringAsync();

                _logger.LogDebug("SendPushNotificationAsync Request End. StatusCode: {code}, {content}", httpResponse.StatusCode, content);

                if (httpResponse.IsSuccessStatusCode)
                    return Response.Success();
                else
                    return Response.Fail("Error in send pushNotification content");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in send pushNotification content.");
                return Response.Fail("Error in send pushNotification content");
            }
        }

        /// <summary>
        /// Same flow as SendSmsAsync, posted to the predefined content endpoint.
        /// </summary>
        public async Task<ResponseBase> SendPredefinedContentAsync(PredefinedContentRequest request)
        {
            _logger.LogDebug("SendPredefinedContentAsync Request Begin.");

            try
            {
                using var http = _httpClientFactory.CreateClient(PostmanConstants.HttpClientName);
                var httpResponse = await http.PostAsync("/api/send/predefinedContent", new StringContent(JsonSerializer.Serialize(request, JsonOptions.Value), Encoding.UTF8, ApplicationJsonMediaType));
                var content = await httpResponse.Content.ReadAsStringAsync();

                _logger.LogDebug("SendPredefinedContentAsync Request End. StatusCode: {code}, {content}", httpResponse.StatusCode, content);


                if (httpResponse.IsSuccessStatusCode)
                    return Response.Success();
                else
                    return Response.Fail("Error in send predefined template");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in send predefined template.");
                return Response.Fail("Error in send predefined template");
            }
        }

        /// <summary>
        /// Publishes the request as a bus event instead of calling the service. The event carries
        /// the access token from the configuration, because it does not pass through the named
        /// client's headers.
        /// </summary>
        public async Task AddQueueAsync(ContentRequestBase request)
        {
            // A fresh ClientConfiguration is filled on every call, so a callback that reads scoped
            // or changing values is evaluated at publish time.
            var options = new ClientConfiguration();
            _configuration(_serviceProvider, options);

            if (options.AccessToken == null)
            {
                throw new Exception("Authentication failed.");
            }

            // The event type follows the request's runtime type. A request of any other
            // ContentRequestBase type publishes nothing, and the task completes normally.
            switch (request)
            {
                case EmailContentRequest emailRequest:
                    // E-mail keeps its extra fields, such as Cc, Bcc, IsBodyHtml, Subject and
                    // Attachments, in the event.
                    await _telbetoBus.PublishAsync(new SendEmailContentEvent
                    {
                        Attributes = emailRequest.Attributes,
                        ValueAsJson = emailRequest.ValueAsJson,
                        Recipients = emailRequest.Recipients,
                        TenantId = emailRequest.TenantId,
                        Cc = emailRequest.Cc,
                        Bcc = emailRequest.Bcc,
                        IsBodyHtml = emailRequest.IsBodyHtml,
                        Subject = emailRequest.Subject,
                        Content = emailRequest.Content,
                        Attachments = emailRequest.Attachments,
                        AccessToken = options.AccessToken
                    });
                    break;
                case SmsContentRequest smsRequest:
                    await _telbetoBus.PublishAsync(new SendSmsContentEvent
                    {
                        Attributes = smsRequest.Attributes,
                        ValueAsJson = smsRequest.ValueAsJson,
                        Recipients = smsRequest.Recipients,
                        TenantId = smsRequest.TenantId,
                        Content = smsRequest.Content,
                        AccessToken = options.AccessToken
                    });
                    break;
                case PushNotificationContentRequest pushNotificationRequest:
                    await _telbetoBus.PublishAsync(new SendPushNotificationContentEvent
                    {
                        Attributes = pushNotificationRequest.Attributes,
                        ValueAsJson = pushNotificationRequest.ValueAsJson,
                        Recipients = pushNotificationRequest.Recipients,
                        TenantId = pushNotificationRequest.TenantId,
                        Content = pushNotificationRequest.Content,
                        Subject = pushNotificationRequest.Subject,
                        AccessToken = options.AccessToken
                    });
                    break;
                case PredefinedContentRequest predefinedContent:
                    // The enums are cast to integers for the event, and a null ContentProviderType
                    // stays null. ProductKey comes from the configuration and not from the
                    // request.
                    await _telbetoBus.PublishAsync(new SendPredefinedContentEvent
                    {
                        TenantId = predefinedContent.TenantId,
                        Recipients = predefinedContent.Recipients,
                        ValueAsJson = predefinedContent.ValueAsJson,
                        ContentProviderType = (int?)predefinedContent.ContentProviderType,
                        Language = predefinedContent.Language,
                        TemplateType = (int)predefinedContent.TemplateType,
                        ProductKey = options.ProductKey,
                        AccessToken = options.AccessToken
                    });
                    break;
            }
        }
        /// <summary>
        /// Only suppresses finalization; each method already disposes the HttpClient it created.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
