/*
 * Creates and keeps one AdminDao instance for each AdminHandler.
 */
using Domain;
using System.Net.Http;
using System.Web;
using System.Web.Http;

public class AdminHandler
{
    private readonly AdminDao _adminDao;

    public AdminHandler()
    {
        _adminDao = new AdminDao();
    }
}
