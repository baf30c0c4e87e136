namespace Controller.Services
{
    /// <summary>
    /// One progress report of a bulk branch synchronisation: the line the busy overlay shows.
    /// </summary>
    public class BulkSyncProgress
    {
        public string Message { get; set; }
    }
}
