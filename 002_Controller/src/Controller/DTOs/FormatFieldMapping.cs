/*
 * Maps one field's name to its display name, id and data type id.
 */
namespace Controller.DTOs
{
    public partial class FormatFieldMapping
    {
        public string FieldName { get; set; }
        public string DisplayName { get; set; }
        public int FieldId { get; set; }
        public int DataTypeId { get; set; }
    }
}
