namespace Controller.DTOs
{
    public partial class RepOptionsDTO
    {
        /// <summary>
        /// Whether the chosen report layout forbids resizing its columns; the report option screens
        /// set it per layout.
        /// </summary>
        public bool DisAllowColumnResize { get; set; }

        /// <summary>First heading line of the report ("From ... To ... (F.Y. ...)"), set by the option screens.</summary>
        public string TopLabel1 { get; set; }
    }
}
