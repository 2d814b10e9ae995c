/*
 * An e-mail request. Attachments map each file name to its bytes.
 */
using System.Collections.Generic;

namespace Telbeto.Postman.Client.Abstraction.Model
{
    public class EmailContentRequest : ContentRequestBase
    {
        public string Subject { get; set; }

        public string Content { get; set; }

        public bool IsBodyHtml { get; set; }

        public List<string> Cc { get; set; }

        public List<string> Bcc { get; set; }

        public Dictionary<string, byte[]> Attachments { get; set; }
    }
}
