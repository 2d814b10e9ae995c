/*
 * Reads and saves the message templates kept on the messaging service.
 */
using System.Threading.Tasks;
using Telbeto.Postman.Abstraction;
using Telbeto.Postman.Client.Abstraction.Model.Content;
using Telbeto.System.Types;

namespace Telbeto.Postman.Client.Abstraction
{
    public interface IPostmanTemplateHttpClient
    {
        Task<ContentResponse> GetContentAsync(TemplateType type);

        Task<ResponseBase> SaveContentAsync(ContentTemplateSaveModel content);
    }
}
