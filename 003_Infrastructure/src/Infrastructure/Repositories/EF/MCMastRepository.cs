/*
 * Stores material-centre masters through ShortMasterStore, taking each record as XML whose child
 * elements fill a Master1Entity. The record's Address element, a JSON document, is kept in a
 * Config row of RECTYPE_MC_ADDRESS keyed by the master code. Create and modify first write the
 * master and then call saveAddress with its code, so an address row is written only after a master
 * is saved. getMCMasterByName reads the master back and, when an address row exists, adds the
 * parsed JSON as an Address property beside the master's columns. Saves share one lock and reads
 * share another, both held per repository instance.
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

public class MCMastRepository : IMCMastRepository
{
    #region Private Fields

    /// <summary>
    /// Reads lock this object and writes lock _saveSyncRoot; being separate objects, a read does
    /// not wait for a write in progress.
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
    /// Config RecType of a material centre's address (Code = its code, Value = the JSON of its AddressDTO,
    /// the Address element of its XML record, with the settings no Master1 column holds beside it):
    /// Station is its from place, PINCode its PIN.
    /// </summary>
    public const short RECTYPE_MC_ADDRESS = 261;

    /// <summary>
    /// The XML root's Address child carries the JSON text; when it is missing or blank, any stored
    /// address row is left untouched.
    /// </summary>
    private void saveAddress(int code, string xmlData)
    {
        string json = System.Xml.Linq.XElement.Parse(xmlData).Element("Address")?.Value;
        if (string.IsNullOrWhiteSpace(json)) return;
        // The first save stores the JSON as given; later saves merge into the stored object
        // instead of replacing it.
        var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_MC_ADDRESS && c.Code == code);
        if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_MC_ADDRESS, Code = code, Value = json });
        else
        {
            // What the record does not name (the address, when only the settings beside it come) stays.
            var kept = Newtonsoft.Json.Linq.JObject.Parse(row.Value);
            // Properties absent from the new JSON keep their stored values, while with
            // MergeNullValueHandling.Merge an explicit null overwrites. For example, stored
            // {"Station":"A","PINCode":"1"} merged with {"PINCode":"2"} becomes
            // {"Station":"A","PINCode":"2"}.
            kept.Merge(Newtonsoft.Json.Linq.JObject.Parse(json), new Newtonsoft.Json.Linq.JsonMergeSettings { MergeNullValueHandling = Newtonsoft.Json.Linq.MergeNullValueHandling.Merge });
            row.Value = kept.ToString(Formatting.None);
        }
        // Commits the address on its own, after the master's changes were already saved by the
        // caller's path.
        oDbcontext.SaveChanges();
    }

    /// <summary>
    /// Adds a material centre from its XML record (child elements named as the Master1 columns);
    /// barcodeQRValue gets the new master's code.
    /// </summary>
    public bool createMCMaster(Int16 codeMstType, string xmlData, ref string barcodeQRValue)
    {
        lock (_saveSyncRoot)
        {
            // This scratch record is filled only to get the Name for Create's name check; Create
            // fills the real new master from the same XML through the callback.
            var record = new Master1Entity();
            ShortMasterStore.FillFromXml(record, xmlData);
            string error = null;
            var created = ShortMasterStore.Create(oDbcontext, codeMstType, record.Name, ref error, m => ShortMasterStore.FillFromXml(m, xmlData));
            // A null from Create means nothing was added, so no address is written and the caller
            // only sees false.
            if (created == null) return false;
            saveAddress(created.Code, xmlData);
            barcodeQRValue = created.Code.ToString();
            return true;
        }
    }

    public bool modifyMCMaster(Int16 codeMstType, string code, string xmlData, ref string barcodeQRValue)
    {
        lock (_saveSyncRoot)
        {
            // A code that is not an integer returns false before anything is read or changed.
            if (!int.TryParse(code, out int masterCode)) return false;
            var master = ShortMasterStore.FindByCode(oDbcontext, codeMstType, masterCode);
            if (master == null) return false;
            // The XML is parsed into a scratch record first so the new name can be checked before
            // the found master is touched; a blank name skips the check.
            var record = new Master1Entity();
            ShortMasterStore.FillFromXml(record, xmlData);
            if (!string.IsNullOrWhiteSpace(record.Name))
            {
                var clash = ShortMasterStore.FindByName(oDbcontext, codeMstType, record.Name);
                // A name held by a different master refuses the change; the master's own name, in
                // any case, passes.
                if (clash != null && clash.Code != master.Code) return false;
            }
            ShortMasterStore.FillFromXml(master, xmlData);
            master.ModifiedOn = DateTime.Now;
            Help1Store.Keep(oDbcontext, master);
            oDbcontext.SaveChanges();
            // The address is saved only after the master's SaveChanges succeeds, in a second
            // commit.
            saveAddress(master.Code, xmlData);
            barcodeQRValue = master.Code.ToString();
            return true;
        }
    }

    public string getMCMasterByName(Int16 codeMstType, string name)
    {
        lock (_loadSyncRoot)
        {
            var master = ShortMasterStore.FindByName(oDbcontext, codeMstType, name);
            string address = master == null ? null : oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_MC_ADDRESS && c.Code == master.Code).Select(c => c.Value).FirstOrDefault();
            // With no master or no address row the plain master JSON is returned; otherwise the
            // address goes in as a parsed JSON object, not as a string.
            if (address == null) return ShortMasterStore.ToJson(master);
            var record = Newtonsoft.Json.Linq.JObject.FromObject(master);
            record["Address"] = Newtonsoft.Json.Linq.JToken.Parse(address);
            return record.ToString(Formatting.None);
        }
    }
}

