/*
 * Web API controller that creates a single TransaccionHandler in its constructor and keeps it
 * read-only.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;

public class TransaccionController : ApiController
{
    private readonly TransaccionHandler _transaccionHandler;

    public TransaccionController()
    {
        _transaccionHandler = new TransaccionHandler();
    }
}
