/*
 * Event data with a saved flag fixed at construction, a settable count, and title and width arrays
 * of 21 slots each.
 */
namespace Presentation.ViewModels
{
    public class ItemDescConfigResultEventArgs : System.EventArgs
    {
        public bool Saved { get; }

        public int NoOfLines { get; set; }

        public string[] Titles { get; set; }
        public float[] Widths { get; set; }

        public ItemDescConfigResultEventArgs(bool saved)
        {
            Saved = saved;
            // Titles start as nulls and Widths as zeros; NoOfLines isn't tied to their length.
            Titles = new string[21];
            Widths = new float[21];
        }
    }
}
