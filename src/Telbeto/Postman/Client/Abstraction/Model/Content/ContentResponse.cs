/*
 * The outcome of a template read, with the template when it was found.
 */
using Telbeto.System.Types;

namespace Telbeto.Postman.Client.Abstraction.Model.Content
{
    public class ContentResponse : ResponseBase
    {
        public ContentTemplateModel Content { get; set; }
    }
}
