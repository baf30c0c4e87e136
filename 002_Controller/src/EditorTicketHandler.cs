/*
 * Each EditorTicketHandler creates and keeps one EditorTicketDao in a readonly field.
 */
using System.Net.Http;
using System.Web.Http;

public class EditorTicketHandler
{
    private readonly EditorTicketDao _editorTicketDao;

    public EditorTicketHandler()
    {
        _editorTicketDao = new EditorTicketDao();
    }
}
