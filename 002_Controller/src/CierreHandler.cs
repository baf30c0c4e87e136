/*
 * Handler that creates one CierreDao and one CierresDao in its constructor and keeps both in
 * readonly fields.
 */
using System.DirectoryServices;
using System.Runtime.CompilerServices;
using System.Web.Http;
using System.Web.Http.Results;

public class CierreHandler
{
    private readonly CierreDao _cierreDao;
    private readonly CierresDao _cierresDao;

    public CierreHandler()
    {
        _cierreDao = new CierreDao();
        _cierresDao = new CierresDao();
    }
}
