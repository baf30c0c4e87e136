/*
 * Immutable column description that pairs a caption, a width and an alignment string, and can be
 * unpacked into all three values in one deconstruction.
 */
namespace Presentation.ViewModels
{
    public readonly struct ColumnDef
    {
        public string Caption { get; }
        public double Width { get; }
        public string Alignment { get; }

        /// <summary>
        /// Alignment is stored as given without checking, and falls back to Left when the caller
        /// omits it.
        /// </summary>
        public ColumnDef(string caption, double width, string alignment = "Left")
        {
            Caption = caption;
            Width = width;
            Alignment = alignment;
        }

        // allows: var (caption, width, align) = columnDef;
        public void Deconstruct(out string caption, out double width, out string alignment)
        {
            caption = Caption;
            width = Width;
            alignment = Alignment;
        }
    }

}
