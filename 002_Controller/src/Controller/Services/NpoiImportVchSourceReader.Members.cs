namespace Controller.Services
{
    public sealed partial class NpoiImportVchSourceReader
    {
        /// <summary>
        /// Releases the workbook reader and the in-memory rows once; later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            npoiReader?.Dispose();
            memoryReader?.Dispose();
            memoryReader = null;
        }
    }
}
