/*
 * Each Clientehandler builds and keeps its own ClienteDao at construction.
 */
using System.Web.Http;

public class Clientehandler
{
    private readonly ClienteDao _clienteDao;

    public Clientehandler()
    {
        _clienteDao = new ClienteDao();
    }
}
