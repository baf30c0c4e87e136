/*
 * Manages sale and purchase type masters. Name-level create, rename and lookups delegate to
 * ShortMasterStore under a save or load lock, while the whole STPTMastDTO is kept as JSON in a
 * Config row of RECTYPE_STPT_DTO keyed by master code. getStPtMasterDTOByName joins the two,
 * overwriting the stored Code, Name and MasterType with the master's current values.
 * saveStPtMasterDTO creates or renames the master first and then upserts the JSON under its code.
 */
using System;
using System.Linq;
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

    private object _loadSyncRoot = new object();
    private object _saveSyncRoot = new object();

    #endregion Private Fields

    private readonly IMasterDbContext oDbcontext;

    public STPTMastRepository(IMasterDbContext dbContext)
    {
        oDbcontext = dbContext;
    }

    /// <summary>
    /// True when ShortMasterStore.Create hands back a master; on refusal it sets errorMessage.
    /// </summary>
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

    /// <summary>
    /// Config.RecType of a sale/purchase type's whole DTO (Code = its master code, Value = JSON).
    /// </summary>
    public const short RECTYPE_STPT_DTO = 132;

    public Controller.DTOs.STPTMastDTO getStPtMasterDTOByName(short mastType, string name)
    {
        lock (_loadSyncRoot)
        {
            var master = ShortMasterStore.FindByName(oDbcontext, mastType, name);
            if (master == null) return null;
            string json = oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_STPT_DTO && c.Code == master.Code).Select(c => c.Value).FirstOrDefault();
            // With no stored row an empty DTO is returned, so a master saved only by name still
            // loads.
            var dto = string.IsNullOrEmpty(json) ? new Controller.DTOs.STPTMastDTO() : Newtonsoft.Json.JsonConvert.DeserializeObject<Controller.DTOs.STPTMastDTO>(json);
            // Identity fields come from the master, not from the JSON, so a rename made after the
            // DTO was stored shows up.
            dto.Code = master.Code;
            dto.Name = master.Name;
            dto.MasterType = mastType;
            return dto;
        }
    }

    public bool saveStPtMasterDTO(Controller.DTOs.STPTMastDTO dto, string oldName, ref string errorMessage)
    {
        if (dto == null)
        {
            errorMessage = "No data.";
            return false;
        }
        lock (_saveSyncRoot)
        {
            Master1Entity master;
            // A blank oldName means a new master; otherwise the master is found by its old name
            // and renamed.
            if (string.IsNullOrWhiteSpace(oldName))
                master = ShortMasterStore.Create(oDbcontext, dto.MasterType, dto.Name, ref errorMessage);
            else
            {
                master = ShortMasterStore.FindByName(oDbcontext, dto.MasterType, oldName);
                if (master == null)
                {
                    errorMessage = "'" + oldName + "' not found.";
                    return false;
                }
                // Refuses a blank name or a name another master of the same type already uses; the
                // master's own name passes.
                if (string.IsNullOrWhiteSpace(dto.Name) || ShortMasterStore.NameUsedByOther(oDbcontext, dto.MasterType, dto.Name, master.Code))
                {
                    errorMessage = string.IsNullOrWhiteSpace(dto.Name) ? "Name cannot be blank." : "'" + dto.Name.Trim() + "' already exists.";
                    return false;
                }
                // PrintName follows the rename only when it equalled the old name exactly. For
                // example, Name and PrintName "Local" renamed to "Local Sale" become both "Local
                // Sale", while a PrintName of "Local Tax" would stay.
                if (string.Equals(master.PrintName, master.Name, StringComparison.Ordinal)) master.PrintName = dto.Name.Trim();
                master.Name = dto.Name.Trim();
                master.ModifiedOn = DateTime.Now;
                Help1Store.Keep(oDbcontext, master);
            }
            // Reached on the create path when Create refused; errorMessage was set by Create.
            if (master == null) return false;
            // The code is put on the DTO before serializing, so the stored JSON carries it.
            dto.Code = master.Code;
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(dto);
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_STPT_DTO && c.Code == master.Code);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_STPT_DTO, Code = master.Code, Value = json });
            else row.Value = json;
            // One commit writes the rename and the JSON row together.
            oDbcontext.SaveChanges();
            return true;
        }
    }
}
