/*
 * A template to save, with the product and type that name it.
 */
using Telbeto.Postman.Abstraction;

namespace Telbeto.Postman.Client.Abstraction.Model.Content
{
    public class ContentTemplateSaveModel : ContentTemplateModel
    {
        public string Product { get; set; }

        public TemplateType Type { get; set; }
    }
}
