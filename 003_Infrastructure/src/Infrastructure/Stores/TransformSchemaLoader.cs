/*
 * Builds a fixed default transform schema in memory: three order columns, each cast as string with
 * no default, formats or transforms, inside an auto schema with FailOnCastError off.
 */
using System;
using System.Collections.Generic;
using Domain.Mapping;

namespace Infrastructure.Stores
{
    public class TransformSchemaLoader
    {
        public TransformSchema LoadDefault()
        {
            var cols = new[]
            {
                "ORDER_ID",
                "CUSTOMER_ID",
                "ORDER_TOTAL"
            };

            var fields = new List<ColumnMapping>();
            foreach (var c in cols)
            {
                // Source, target, column, field and path names all equal the column name, giving
                // an identity mapping.
                fields.Add(new ColumnMapping
                {
                    SourceName = c,
                    TargetName = c,
                    Casting = "string",
                    DefaultValue = null,
                    DatePath = null,
                    NumericFormat = null,
                    ColumnName = c,
                    TargetField = c,
                    SourcePath = c,
                    Transforms = new List<string>()
                });
            }

            // The field list becomes an array, and Unmapped starts empty.
            return new TransformSchema
            {
                Name = "DefaultTransform",
                SchemaName = "DefaultTransform",
                Version = "1.0",
                IsAuto = true,
                FailOnCastError = false,
                Fields = fields.ToArray(),
                Unmapped = new List<UnmappedRule>()
            };
        }
    }
}
