using System;

namespace Controller.Services
{
    /// <summary>
    /// A source of voucher import rows (an Excel workbook read through NPOI, or rows held in
    /// memory); disposing it releases the source.
    /// </summary>
    public interface IImportVchSourceReader : IDisposable
    {
    }
}
