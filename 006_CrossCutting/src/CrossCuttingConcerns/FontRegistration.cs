/*
 * Copies every block blob from the first listing segment of the shared container into a Fonts
 * folder under the current directory, and records each name. BlobStorageStartup.StartUp must have
 * set the container before this runs.
 */
using Microsoft.Azure.Storage;
using Microsoft.Azure.Storage.Blob;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace CrossCuttingConcerns
{
    public static class FontRegistration
    {
        public static List<string> AvailableFonts = new List<string>();
        
        private static string DownloadPath = "";
        private static List<string> LocalFonts = new List<string>();

        /// <summary>
        /// Downloads fonts from Azure Blob Storage to the local disk.
        /// </summary>
        public static async Task DownloadFontsAsync()
        {
            DownloadPath = Path.Combine(Directory.GetCurrentDirectory(), "Fonts");
            
            if (!Directory.Exists(DownloadPath))
                Directory.CreateDirectory(DownloadPath);

            // Only the first segment of the listing is read, and the call waits on it
            // synchronously.
            foreach (var blobItem in BlobStorageStartup.Container?.ListBlobsSegmentedAsync(null).Result.Results!)
            {
                if (blobItem is CloudBlockBlob blockBlob)
                {
                    var fileName = blockBlob.Name;
                    await blockBlob.DownloadToFileAsync(Path.Combine(DownloadPath, fileName), FileMode.Create);
                    LocalFonts.Add(fileName);
                    // Both lists are appended to without being cleared, so calling this again adds
                    // duplicate names. Files already on disk are overwritten.
                    AvailableFonts.Add(Path.GetFileNameWithoutExtension(fileName)); // Store only font name without extension
                }
            }
        }
    }
}
