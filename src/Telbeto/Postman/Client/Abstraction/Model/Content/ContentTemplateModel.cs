/*
 * The subject and content of a message template.
 */
namespace Telbeto.Postman.Client.Abstraction.Model.Content
{
    public class ContentTemplateModel
    {
        public string Subject { get; set; }

        public string Content { get; set; }
    }
}
