/*
 * Describes one configurable field: its VType and FieldID, two captions, position, column width,
 * ColBrush number, visibility and index, all stored without validation.
 */
namespace Controller.DTOs
{
    public partial class PRFieldInfoDTO
    {
        public int VType { get; set; }
        public int FieldID { get; set; }
        public string BCaption { get; set; }
        public string Caption { get; set; }
        public int Position { get; set; }
        public int ColWidth { get; set; }
        public int ColBrush { get; set; }
        public bool Visible { get; set; }
        public int Idx { get; set; }
        public string FieldName { get; set; }
    }
}
