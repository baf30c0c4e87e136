/*
 * Keeps master configuration per voucher or master type as one JSON Config row
 * (RECTYPE_MAST_CONFIG) that wraps the MastConfigDTO together with an ActionData flag, plus a
 * single PDC flags row (RECTYPE_PDC_FLAGS, Code 0). stored and store read and upsert the wrapper,
 * and SaveConfig and SaveActionData each read the existing wrapper first, so writing one part
 * keeps the other. LoadConfig starts from MastConfigService.InitConfig and fills any null lists of
 * a saved config from it. The optional-field queries read through LoadConfig.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

public class MastConfigRepository : IMastConfigRepository
{
    #region Private Fields

    private const short _allVchTypes = 2;
    private const short _spareValidationNumber = 79;
    private const char _defSymbol = '\u00FF'; //The character code for 'ÿ'
    private object _loadSyncRoot = new object();
    #endregion Private Fields

    /// <summary>
    /// Config.RecType of the master configuration rows (Code = voucher/master type, Value = JSON)
    /// and of the voucher-independent PDC flags row (Code = 0).
    /// </summary>
    public const short RECTYPE_MAST_CONFIG = 108;
    public const short RECTYPE_PDC_FLAGS = 109;

    private readonly Infrastructure.Database.DatabaseContext.IMasterDbContext oDbcontext;

    public MastConfigRepository(Infrastructure.Database.DatabaseContext.IMasterDbContext dbContext)
    {
        oDbcontext = dbContext;
    }

    /// <summary>
    /// Wrapper that lets the configuration and the ActionData flag share one Config row.
    /// </summary>
    private sealed class StoredConfig
    {
        public MastConfigDTO Config { get; set; }
        public bool ActionData { get; set; }
    }

    private ConfigEntity row(short recType, int code)
        => oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == code);

    /// <summary>
    /// Null when no row exists; a row whose Value is null deserializes from "{}" to a wrapper whose
    /// Config is null.
    /// </summary>
    private StoredConfig stored(int vchType)
    {
        var r = row(RECTYPE_MAST_CONFIG, vchType);
        return r == null ? null : JsonConvert.DeserializeObject<StoredConfig>(r.Value ?? "{}");
    }

    /// <summary>
    /// Upserts the wrapper's JSON and commits immediately.
    /// </summary>
    private void store(int vchType, StoredConfig value)
    {
        string json = JsonConvert.SerializeObject(value);
        var r = row(RECTYPE_MAST_CONFIG, vchType);
        if (r == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_MAST_CONFIG, Code = vchType, Value = json });
        else r.Value = json;
        oDbcontext.SaveChanges();
    }

    /// <summary>
    /// The saved configuration of the type, or an empty one (no optional fields) for it, as the
    /// screen's InitConfig makes it; lists a saved one lacks are taken from that.
    /// </summary>
    public MastConfigDTO LoadConfig(int vchType)
    {
        // The initial configuration is built even when a saved one exists, because its lists fill
        // the gaps of the saved one.
        var init = new Controller.Services.MastConfigService().InitConfig(vchType);
        MastConfigDTO c;
        lock (_loadSyncRoot)
            c = stored(vchType)?.Config;
        if (c == null) return init;
        // Only null members are replaced, so a list saved as empty stays empty.
        c.OF = c.OF ?? init.OF; c.OFType = c.OFType ?? init.OFType; c.MastSubDetails = c.MastSubDetails ?? init.MastSubDetails;
        c.AddnInfo = c.AddnInfo ?? init.AddnInfo; c.AddnInfoLen = c.AddnInfoLen ?? init.AddnInfoLen; c.AddnInfoBtLines = c.AddnInfoBtLines ?? init.AddnInfoBtLines;
        return c;
    }

    public bool SaveConfig(MastConfigDTO config, ref string statusMessage)
    {
        if (config == null)
        {
            statusMessage = "No configuration to save.";
            return false;
        }
        // Negative field counts are refused before anything is written.
        if (config.NoOfFld < 0)
        {
            statusMessage = "Number of optional fields cannot be negative.";
            return false;
        }
        try
        {
            lock (_loadSyncRoot)
            {
                // Reads the existing wrapper so that its ActionData survives this save of the
                // configuration.
                var value = stored(config.MasterType) ?? new StoredConfig();
                value.Config = config;
                store(config.MasterType, value);
            }
            statusMessage = "Configuration saved.";
            return true;
        }
        catch (Exception ex)
        {
            statusMessage = ex.Message;
            return false;
        }
    }

    public bool HasOptionalFields(int vchType) => GetOptionalFieldCount(vchType) > 0;

    /// <summary>
    /// Negative counts clamp to 0; for example, NoOfFld = -3 gives 0, so HasOptionalFields is
    /// false.
    /// </summary>
    public int GetOptionalFieldCount(int vchType) => Math.Max(0, LoadConfig(vchType).NoOfFld);

    public void SaveActionData(int vchType, bool actionData)
    {
        lock (_loadSyncRoot)
        {
            // With no row yet, a config holding only MasterType is created; a later LoadConfig
            // then fills its null lists from InitConfig.
            var value = stored(vchType) ?? new StoredConfig { Config = new MastConfigDTO { MasterType = vchType } };
            value.ActionData = actionData;
            store(vchType, value);
        }
    }

    /// <summary>
    /// All three flags are overwritten together as one JSON object whose property names match what
    /// LoadRetainPDCDateForVch reads.
    /// </summary>
    public void SaveRetainPDCDateForVch(bool maintainPDC, bool reIssue, bool IsDefault)
    {
        string json = JsonConvert.SerializeObject(new { maintainPDC, reIssue, IsDefault });
        var r = row(RECTYPE_PDC_FLAGS, 0);
        if (r == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_PDC_FLAGS, Code = 0, Value = json });
        else r.Value = json;
        oDbcontext.SaveChanges();
    }

    public void LoadRetainPDCDateForVch(out bool maintainPDC, out bool reIssue, out bool IsDefault)
    {
        // A missing row parses as "{}", and a missing or null property reads as false.
        var flags = Newtonsoft.Json.Linq.JObject.Parse(row(RECTYPE_PDC_FLAGS, 0)?.Value ?? "{}");
        maintainPDC = (bool?)flags["maintainPDC"] ?? false;
        reIssue = (bool?)flags["reIssue"] ?? false;
        IsDefault = (bool?)flags["IsDefault"] ?? false;
    }
}
