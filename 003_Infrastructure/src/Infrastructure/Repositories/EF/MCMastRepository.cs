using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

public class MCMastRepository : IMCMastRepository
{
    #region Private Fields

    /// <summary>
    /// Load and save use separate locks, and each instance has its own pair, so locks held in one
    /// instance never block another.
    /// </summary>
    private object _loadSyncRoot = new object();
    private object _saveSyncRoot = new object();

    #endregion Private Fields
}
