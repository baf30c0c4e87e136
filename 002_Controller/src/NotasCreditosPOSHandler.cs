/*
 * Each NotasCreditosPOSHandler creates and keeps one NotasCreditosPOSDao in a readonly field.
 */
using System.Data.SqlClient;

public class NotasCreditosPOSHandler
{
    private readonly NotasCreditosPOSDao _notasCreditoPOSDao;

    public NotasCreditosPOSHandler()
    {
        _notasCreditoPOSDao = new NotasCreditosPOSDao();
    }
}
