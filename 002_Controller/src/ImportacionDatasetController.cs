/*
 * Web API controller that creates its own ImportacionDatasetHandler at construction and holds it
 * read-only.
 */
using System.IO.Compression;
using System.Web.Http;

public class ImportacionDatasetController : ApiController
{
    private readonly ImportacionDatasetHandler _importacionDatasetHandler;

    public ImportacionDatasetController()
    { 
        _importacionDatasetHandler = new ImportacionDatasetHandler();
    }
}
