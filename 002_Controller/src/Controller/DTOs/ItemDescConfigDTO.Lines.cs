namespace Controller.DTOs
{
    public partial class ItemDescConfigDTO
    {
        /// <summary>Widths of the description lines in twips (index 1..n, as Titles).</summary>
        public float[] DescWidth { get; set; }

        /// <summary>Pick the item description through F4 (a picker) while entering it.</summary>
        public bool PickItemDesc { get; set; }
    }
}
