/*
 * Holds the fields that every message request carries.
 */
using System.Collections.Generic;

namespace Telbeto.Postman.Client.Abstraction.Model
{
    public abstract class ContentRequestBase
    {
        public Dictionary<string, string> Attributes { get; set; }

        public string ValueAsJson { get; set; }

        public List<string> Recipients { get; set; }

        public string TenantId { get; set; }
    }
}
