/*
 * Web API controller that creates a single EditorTicketHandler in its constructor and keeps it
 * read-only. Web API normally builds one controller per request, so the handler is not shared
 * between requests.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;
using Urovo.Sdk.Printer;
using Telerik.Pivot.Core.Data.Common;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Net.Mail;

public class EditorTicketController : ApiController
{
    private readonly EditorTicketHandler _editorTicketHandler;

    public EditorTicketController()
    {
        _editorTicketHandler = new EditorTicketHandler();
    }
}
