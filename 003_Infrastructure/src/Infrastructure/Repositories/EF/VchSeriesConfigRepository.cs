using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Infrastructure.Repositories.EF.Helpers;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

public class VchSeriesConfigRepository : IVchSeriesConfigRepository
{
    #region Private Fields

    /// <summary>
    /// This field is readonly, so the master-service repository is fixed once the object is
    /// constructed.
    /// </summary>
    private readonly IMasterServiceRepository _masterServiceRepository;
    /// <summary>
    /// These are compile-time constants, so a change needs a rebuild of every assembly that uses
    /// them.
    /// </summary>
    private const short _defaultVoucherBillTagRefNo = 1;
    private const short _fifteenCVBillcategoryType = 6;
    #endregion Private Fields
}
