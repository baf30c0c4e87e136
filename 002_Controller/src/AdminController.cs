/*
 * ASP.NET Web API controller that builds one AdminsHandler and one AdminHandler in its
 * constructor, so each controller instance owns its own pair.
 */
using BCrypt.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Services.Description;

public class AdminController : ApiController
{
    private readonly AdminsHandler _adminsHandler;
    private readonly AdminHandler _adminHandler;

    public AdminController()
    {
        _adminsHandler = new AdminsHandler();
        _adminHandler = new AdminHandler();
    }
}
