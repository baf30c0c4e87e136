using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

public class STPTMastRepository : ISTPTMastRepository
{

    #region Private Fields

    /// <summary>
    /// Load and save have their own locks per instance, so instances never block each other.
    /// </summary>
    private object _loadSyncRoot = new object();
    private object _saveSyncRoot = new object();

    #endregion Private Fields


}
