using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// The auto-numbering structures of item serial numbers and of batches: one Config row per structure
/// (RECTYPE_ITEM_SR_AUTONUM / RECTYPE_ITEM_BATCH_AUTONUM, Code = serial no., Value = the JSON of the
/// ItemSrAutoNumStructDTO); names compare trimmed and case-insensitively.
/// </summary>
public partial class MasterServiceRepository
{
    public const short RECTYPE_ITEM_SR_AUTONUM = 166;
    public const short RECTYPE_ITEM_BATCH_AUTONUM = 167;

    private List<(ConfigEntity Row, ItemSrAutoNumStructDTO Dto)> autoNums(short recType)
        => oDbcontext.ConfigSet.Where(c => c.RecType == recType).OrderBy(c => c.Code).ToList()
            .Select(c => (c, JsonConvert.DeserializeObject<ItemSrAutoNumStructDTO>(c.Value ?? "{}"))).Where(x => x.Item2 != null).ToList();

    private (ConfigEntity Row, ItemSrAutoNumStructDTO Dto) autoNum(short recType, string name)
        => autoNums(recType).FirstOrDefault(x => key(x.Dto.StructureName) == key(name));

    /// <summary>
    /// Adds the structure, or replaces the one of the same name; refused when the name is blank.
    /// </summary>
    private bool saveAutoNum(short recType, ItemSrAutoNumStructDTO config, ref string errorMsg)
    {
        if (config == null || string.IsNullOrWhiteSpace(config.StructureName))
        {
            errorMsg = "Structure name cannot be blank.";
            return false;
        }
        config.StructureName = config.StructureName.Trim();
        var found = autoNum(recType, config.StructureName);
        string json = JsonConvert.SerializeObject(config);
        if (found.Row != null) found.Row.Value = json;
        else
        {
            int code = (oDbcontext.ConfigSet.Where(c => c.RecType == recType).Select(c => (int?)c.Code).Max() ?? 0) + 1;
            oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = recType, Code = code, Value = json });
        }
        oDbcontext.SaveChanges();
        return true;
    }

    private bool deleteAutoNum(short recType, string name)
    {
        var found = autoNum(recType, name);
        if (found.Row == null) return false;
        oDbcontext.ConfigSet.Remove(found.Row);
        oDbcontext.SaveChanges();
        return true;
    }

    /// <summary>
    /// Renames the structure; refused when it is missing or another structure has the new name.
    /// </summary>
    private bool renameAutoNum(short recType, string oldName, string newName)
    {
        var found = autoNum(recType, oldName);
        if (found.Row == null || string.IsNullOrWhiteSpace(newName)) return false;
        var clash = autoNum(recType, newName);
        if (clash.Row != null && clash.Row != found.Row) return false;
        found.Dto.StructureName = newName.Trim();
        found.Row.Value = JsonConvert.SerializeObject(found.Dto);
        oDbcontext.SaveChanges();
        return true;
    }

    public List<string> getAllItemSrAutoNumFormats() => autoNums(RECTYPE_ITEM_SR_AUTONUM).Select(x => x.Dto.StructureName).ToList();
    public List<string> getAllItemBatchAutoNumFormats() => autoNums(RECTYPE_ITEM_BATCH_AUTONUM).Select(x => x.Dto.StructureName).ToList();
    public ItemSrAutoNumStructDTO loadItemSrAutoNumConfig(string structName) => autoNum(RECTYPE_ITEM_SR_AUTONUM, structName).Dto;
    public ItemSrAutoNumStructDTO loadItemBatchAutoNumConfig(string structName) => autoNum(RECTYPE_ITEM_BATCH_AUTONUM, structName).Dto;
    public bool saveItemSrAutoNumConfig(ItemSrAutoNumStructDTO config, ref string errorMsg) => saveAutoNum(RECTYPE_ITEM_SR_AUTONUM, config, ref errorMsg);
    public bool saveItemBatchAutoNumConfig(ItemSrAutoNumStructDTO config, ref string errorMsg) => saveAutoNum(RECTYPE_ITEM_BATCH_AUTONUM, config, ref errorMsg);
    public bool deleteItemSrAutoNumConfig(string structName) => deleteAutoNum(RECTYPE_ITEM_SR_AUTONUM, structName);
    public bool deleteItemBatchAutoNumConfig(string structName) => deleteAutoNum(RECTYPE_ITEM_BATCH_AUTONUM, structName);
    public bool isItemSrAutoNumStructureExists(string structName) => autoNum(RECTYPE_ITEM_SR_AUTONUM, structName).Row != null;
    public bool isItemBatchAutoNumStructureExists(string structName) => autoNum(RECTYPE_ITEM_BATCH_AUTONUM, structName).Row != null;
    public bool updateItemSrAutoNumStructure(string oldName, string newName) => renameAutoNum(RECTYPE_ITEM_SR_AUTONUM, oldName, newName);
    public bool updateItemBatchAutoNumStructure(string oldName, string newName) => renameAutoNum(RECTYPE_ITEM_BATCH_AUTONUM, oldName, newName);
}
