/*
 * Each ImportacionDatasetHandler creates and keeps one ImportacionDatasetDao in a readonly field.
 */
using System.IO.Compression;

public class ImportacionDatasetHandler
{
    private readonly ImportacionDatasetDao _importacionDatasetDao;

    public ImportacionDatasetHandler()
    {
        _importacionDatasetDao = new ImportacionDatasetDao();
    }
}
