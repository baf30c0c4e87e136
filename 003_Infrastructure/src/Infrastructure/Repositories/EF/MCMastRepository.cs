using System;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF.Helpers;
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

    private readonly IMasterDbContext oDbcontext;

    public MCMastRepository(IMasterDbContext dbContext)
    {
        oDbcontext = dbContext;
    }

    /// <summary>
    /// Adds a material centre from its XML record (child elements named as the Master1 columns);
    /// barcodeQRValue gets the new master's code.
    /// </summary>
    public bool createMCMaster(Int16 codeMstType, string xmlData, ref string barcodeQRValue)
    {
        lock (_saveSyncRoot)
        {
            var record = new Master1Entity();
            ShortMasterStore.FillFromXml(record, xmlData);
            string error = null;
            var created = ShortMasterStore.Create(oDbcontext, codeMstType, record.Name, ref error, m => ShortMasterStore.FillFromXml(m, xmlData));
            if (created == null) return false;
            barcodeQRValue = created.Code.ToString();
            return true;
        }
    }

    public bool modifyMCMaster(Int16 codeMstType, string code, string xmlData, ref string barcodeQRValue)
    {
        lock (_saveSyncRoot)
        {
            if (!int.TryParse(code, out int masterCode)) return false;
            var master = ShortMasterStore.FindByCode(oDbcontext, codeMstType, masterCode);
            if (master == null) return false;
            var record = new Master1Entity();
            ShortMasterStore.FillFromXml(record, xmlData);
            if (!string.IsNullOrWhiteSpace(record.Name))
            {
                var clash = ShortMasterStore.FindByName(oDbcontext, codeMstType, record.Name);
                if (clash != null && clash.Code != master.Code) return false;
            }
            ShortMasterStore.FillFromXml(master, xmlData);
            master.ModifiedOn = DateTime.Now;
            oDbcontext.SaveChanges();
            barcodeQRValue = master.Code.ToString();
            return true;
        }
    }

    public string getMCMasterByName(Int16 codeMstType, string name)
    {
        lock (_loadSyncRoot)
            return ShortMasterStore.ToJson(ShortMasterStore.FindByName(oDbcontext, codeMstType, name));
    }
}

