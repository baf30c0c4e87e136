using iText.Kernel.Font;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CrossCuttingConcerns
{
    /// <summary>
    /// Caches PdfFont objects per font name, loading missing fonts from blob storage.
    /// </summary>
    public class FontService
    {
        private readonly Dictionary<string, PdfFont> _fontCache = new Dictionary<string, PdfFont>();
        private readonly object _lock = new object();
        private readonly BlobStorageService _blobService = new BlobStorageService();

        /// <summary>
        /// Retrieves an iText `PdfFont` from Azure Blob Storage, caching it for reuse.
        /// </summary>
        public async Task<PdfFont> GetPdfFontFromBytesAsync(string fontName)
        {  
            // ✅ Load font bytes from Blob Storage
            byte[] fontBytes = await _blobService.GetFileAsync(BlobStorageStartup.Container, fontName);
            // A missing blob makes fontBytes null, and font creation fails rather than caching
            // anything.
            PdfFont pdfFont = PdfFontFactory.CreateFont(fontBytes);
            
            // The lock covers only the dictionary; two callers that miss together both download,
            // and the last to finish stays cached.
            lock (_lock)
            {
                // ✅ Store `PdfFont` in cache
                _fontCache[fontName] = pdfFont;
            }
            
            return pdfFont;
        }

        /// <summary>
        /// Ensures that a font is available before proceeding.
        /// If the font is missing, it fetches it from storage.
        /// </summary>
        public async Task<PdfFont> EnsureFontAsync(string fontName)
        {
            // The lock cannot span the await, so only the lookup is guarded and the load happens
            // outside it.
            lock (_lock)
            {
                if (_fontCache.TryGetValue(fontName, out PdfFont pdfFont))
                {
                    return pdfFont;
                }
            }
            
            return await GetPdfFontFromBytesAsync(fontName);
        }
    
    }
}
