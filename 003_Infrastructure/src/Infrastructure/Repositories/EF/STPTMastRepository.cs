using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF.Helpers;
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

    private readonly IMasterDbContext oDbcontext;

    public STPTMastRepository(IMasterDbContext dbContext)
    {
        oDbcontext = dbContext;
    }

    public bool createStPtMaster(short mastType, string stptName, ref string errorMessage)
    {
        lock (_saveSyncRoot)
            return ShortMasterStore.Create(oDbcontext, mastType, stptName, ref errorMessage) != null;
    }

    public bool modifyStPtMaster(short mastType, string oldName, string newName, ref string errorMessage)
    {
        lock (_saveSyncRoot)
            return ShortMasterStore.Rename(oDbcontext, mastType, oldName, newName, ref errorMessage) != null;
    }

    public string getStPtMasterByName(short stPtMastType, string name)
    {
        lock (_loadSyncRoot)
            return ShortMasterStore.ToJson(ShortMasterStore.FindByName(oDbcontext, stPtMastType, name));
    }

    public string getStPtMasterByCode(short stPtMastType, long masterCode)
    {
        lock (_loadSyncRoot)
            return ShortMasterStore.ToJson(ShortMasterStore.FindByCode(oDbcontext, stPtMastType, masterCode));
    }
}

