/*
 * Exposes one method taking a sales extract with its CSV content.
 */
using Domain.Ingestion;

namespace Infrastructure.Storage
{
    public class LocalFileStore
    {
        public void SaveSalesExtract(SalesExtract extract, byte[] csvContent)
        {
        }
    }
}
