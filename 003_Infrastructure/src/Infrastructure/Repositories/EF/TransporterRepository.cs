using System.Data.SqlClient;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Infrastructure.Repositories.EF.Helpers;

namespace Infrastructure.Repositories.EF;

public class TransporterRepository : ITransporterRepository
{
    #region Private Fields

    /// <summary>
    /// This field is readonly and can be set only during construction.
    /// </summary>
    private readonly IInvoiceRepository _vchRepository;

    #endregion Private Fields
}
