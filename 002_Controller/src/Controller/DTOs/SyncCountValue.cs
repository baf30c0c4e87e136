/*
 * Pairs an int counter with an int sync status code.
 */
namespace Controller.DTOs
{
    public class SyncCountValue
    {
        public int F_Counter { get; set; }
        public int F_SyncStatus { get; set; }
    }
}
