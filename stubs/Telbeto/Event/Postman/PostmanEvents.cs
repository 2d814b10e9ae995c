/*
 * Stand-in for the maker's Telbeto.Event.Postman library: the events that queue a message.
 */
using System.Collections.Generic;

namespace Telbeto.Event.Postman
{
    public abstract class ContentEventBase
    {
        public Dictionary<string, string> Attributes { get; set; }
        public string ValueAsJson { get; set; }
        public List<string> Recipients { get; set; }
        public string TenantId { get; set; }
        public string Content { get; set; }
        public string AccessToken { get; set; }
    }

    public class SendSmsContentEvent : ContentEventBase
    {
    }

    public class SendPushNotificationContentEvent : ContentEventBase
    {
        public string Subject { get; set; }
    }

    public class SendEmailContentEvent : ContentEventBase
    {
        public string Subject { get; set; }
        public List<string> Cc { get; set; }
        public List<string> Bcc { get; set; }
        public bool IsBodyHtml { get; set; }
        public Dictionary<string, byte[]> Attachments { get; set; }
    }

    public class SendPredefinedContentEvent
    {
        public string TenantId { get; set; }
        public List<string> Recipients { get; set; }
        public string ValueAsJson { get; set; }
        public int? ContentProviderType { get; set; }
        public string Language { get; set; }
        public int TemplateType { get; set; }
        public string ProductKey { get; set; }
        public string AccessToken { get; set; }
    }
}
