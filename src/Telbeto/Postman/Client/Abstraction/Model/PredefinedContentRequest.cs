/*
 * A request to send a template kept on the service, filled with the values in ValueAsJson.
 */
using Telbeto.Postman.Abstraction;

namespace Telbeto.Postman.Client.Abstraction.Model
{
    public class PredefinedContentRequest : ContentRequestBase
    {
        public ContentProviderType? ContentProviderType { get; set; }

        public string Language { get; set; }

        public TemplateType TemplateType { get; set; }
    }
}
