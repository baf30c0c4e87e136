using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Azure.WebJobs.Host;
using iText.Kernel.Font;
using iText.IO.Font;
using iText.Kernel.Pdf.Canvas.Parser;
using iText.Commons.Actions;
using System.Linq;
using iText.IO.Font.Constants;
using Microsoft.Azure.Storage.Blob;
using Microsoft.Azure.Storage; // Required for CloudStorageAccount
using Microsoft.Extensions.Logging;

namespace CrossCuttingConcerns
{
    /// <summary>
    /// Reads and writes blobs in a container given by the caller.
    /// </summary>
    public class BlobStorageService
    {
        /// <summary>
        /// Retrieves a file from Azure Blob Storage.
        /// Supports both new and old versions (debug logs).
        /// </summary>
        public async Task<byte[]?> GetFileAsync(CloudBlobContainer container, string fileName, ILogger? log = null, bool isOldestVersion = false)
        {
            try
            {
                // ✅ Get access to the file on blob storage
                CloudBlob file = container.GetBlobReference(fileName + (isOldestVersion ? "_Old" : ""));
       
                MemoryStream s1 = new MemoryStream();
                await file.DownloadToStreamAsync(s1);

                if (log != null) log.LogInformation("\nFile " + fileName + (isOldestVersion ? "_Old" : "") + " found in blob storage");
                else Console.WriteLine("\nFile " + fileName + (isOldestVersion ? "_Old" : "") + " found in blob storage");

                // The whole blob is held in memory as a byte array.
                return s1.ToArray();
            }
            catch (Exception e)
            {
                // Any failure, not only a missing blob, is swallowed and reported as null to the
                // caller.
                if (log != null) log.LogInformation("\nFailed to find the file on the blob storage");
                else Console.WriteLine("\nFailed to find the file on the blob storage");
            }
            return null;
        }

        /// <summary>
        /// Retrieves a file from Azure Blob Storage (less verbose version).
        /// This version does not support old versions (debug logs).
        /// </summary>
        public async Task<byte[]?> GetFileAsync(CloudBlobContainer container, string fileName)
        {
            // ✅ Get access to the file on blob storage
            CloudBlob file = container.GetBlobReference(fileName);
       
            MemoryStream s1 = new MemoryStream();
            // This overload does not catch errors, so a missing blob throws instead of returning
            // null.
            await file.DownloadToStreamAsync(s1);

            return s1.ToArray();
        }
        
        /// <summary>
        /// Retrieves a stream from Azure Blob Storage.
        /// </summary>
        public async Task<Stream?> GetFileStreamAsync(CloudBlobContainer container, string fileName)
        {
            try
            {
                // ✅ Get access to the file on blob storage
                CloudBlob file = container.GetBlobReference(fileName);
                // The caller owns and must dispose the returned stream; on failure it gets null.
                var result = await file.OpenReadAsync();
                return result;
            }
            catch (Exception e)
            {
                Console.WriteLine("\nFailed to find the file on the blob storage");
            }
            return null;
        }

        /// <summary>
        /// Uploads a file to Azure Blob Storage.
        /// </summary>
        public async Task UploadFileAsync(CloudBlobContainer container, MemoryStream file, string fileName)
        {
            // Uploads from the stream's current position, so a stream just written must be rewound
            // first; an existing blob of that name is overwritten.
            await container.GetBlockBlobReference(fileName).UploadFromStreamAsync(file);
        }
    }
}
