/*
 * Sets up the shared Azure Blob Storage container at startup. It reads the connection string from
 * the storageAccountConnection process environment variable, parses it and builds a blob client.
 * It then makes sure a container named pdfdocs exists and stores it in the static Container. Font
 * loading reads that field, so StartUp must finish first.
 */
using Microsoft.Azure.Storage;
using Microsoft.Azure.Storage.Blob;
using System;
using System.Threading.Tasks;
using Microsoft.Azure.WebJobs;
using iText.Commons.Actions;
using Microsoft.Extensions.Logging;

namespace CrossCuttingConcerns
{
    public static class BlobStorageStartup
    {
        /// <summary>
        /// Stays null on every early-return path. It is assigned only after CreateIfNotExistsAsync
        /// has completed.
        /// </summary>
        public static CloudBlobContainer? Container;

        /// <summary>
        /// Initializes Azure Blob Storage.
        /// </summary>
        public static async Task StartUp(ILogger? log = null)
        {
            CloudStorageAccount storageAccount = null;

            // ✅ Pull our account string
            string account_str = Environment.GetEnvironmentVariable("storageAccountConnection", EnvironmentVariableTarget.Process);

            if (log != null) log.LogInformation("\n\nAccount string retrieved");

            // ✅ Log if the account string is null
            if (String.IsNullOrEmpty(account_str))
            {
                if (log != null) log.LogInformation("\n\nStorage connection string is missing or empty!");
                // A missing connection string ends setup without an exception. Log messages appear
                // only when a logger is passed.
                return;
            }

            if (CloudStorageAccount.TryParse(account_str, out storageAccount))
            {
                if (log != null) log.LogInformation("We have parsed an endpoint, now we can initialize the client");

                CloudBlobClient client = storageAccount.CreateCloudBlobClient();
                if (client == null)
                {
                    if (log != null) log.LogInformation("\nInitialization of the Blob Storage client failed");
                    return;
                }

                CloudBlobContainer locContainer = client.GetContainerReference("pdfdocs");

                if (locContainer != null)
                {
                    if (log != null) log.LogInformation("We have initialized the client, we can now request the container");
                    // Exceptions from creating the container are not caught here and reach the
                    // caller.
                    await locContainer.CreateIfNotExistsAsync();

                    Container = locContainer;
                }
                else
                {
                    if (log != null) log.LogInformation("\nContainer failed to initialize");
                }
            }
            else
            {
                if (log != null) log.LogInformation("\nstorageAccount failed to initialize");
            }
        }
    }
}
