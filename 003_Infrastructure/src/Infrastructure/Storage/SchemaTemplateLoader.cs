/*
 * Returns a new default SchemaTemplate on each call, reading no input.
 */
using Domain.Mapping;

namespace Infrastructure.Storage
{
    public class SchemaTemplateLoader
    {
        public SchemaTemplate LoadHeadersOnly()
        {
            return new SchemaTemplate();
        }
    }
}
