/*
 * Handler that creates one TransaccionDao at construction. The object is stored in the field
 * _transaccionesDao, whose name is plural although the type is singular.
 */
using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Web.Http.Results;

using Microsoft.Ajax.Utilities;
using System.Web.Http;
using System.Web.Services.Description;

public class TransaccionHandler
{
    private readonly TransaccionDao _transaccionesDao;

    public TransaccionHandler()
    {
        _transaccionesDao = new TransaccionDao();
    }
}
