namespace Controller.DTOs
{
    /// <summary>The scanned document's data in the program's standard JSON form (OCR batch scan).</summary>
    public partial class AILogInfoDTO
    {
        public string StandardJson { get; set; }
    }
}
