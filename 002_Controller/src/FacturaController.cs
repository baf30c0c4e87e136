/*
 * Web API controller that creates its own FacturaHandler at construction and keeps it in a
 * readonly field.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Linq.Expressions;
using System.Web.Http;

public class FacturaController : ApiController
{
    private readonly FacturaHandler _facturaHandler;

    public FacturaController()
    {
        _facturaHandler = new FacturaHandler();
    }
}
