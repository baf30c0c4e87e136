using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

public class UnitMastRepository : IUnitMastRepository
{
    #region Private Fields

    /// <summary>
    /// These lock objects belong to the instance, so they serialise callers of this instance only.
    /// </summary>
    private readonly object _unitMastLoadSyncRoot = new object();
    private object _unitMastSaveSyncRoot = new object();

    #endregion Private Fields
}
