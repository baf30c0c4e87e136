using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;

namespace Controller.OCR
{
    /// <summary>
    /// The units and items of a scanned invoice matched to the masters, as the account pass does it for receipts and
    /// payments: a unit or item found by name or alias takes the master's name, the rest go to the mapping screen (the
    /// unit pass first, then the item pass) with the closest existing names as suggestions; commitItemMappings carries
    /// out the screen's choices of a pass.
    /// </summary>
    public static partial class OcrMasterMappingService
    {
        public static OcrMasterMappingDataDTO buildInvoiceUnitPass(InvoiceDTO dto)
        {
            var data = invoicePass(dto, MasterConstants.UNIT_MAST, r => r.UnitName, (r, n) => r.UnitName = n, UnitThreshold);
            data.NeedsUnitMapping = data.HasAny;
            return data;
        }

        public static OcrMasterMappingDataDTO buildInvoiceItemPass(InvoiceDTO dto)
        {
            var data = invoicePass(dto, MasterConstants.ITEM_MAST, r => r.ItemName, (r, n) => r.ItemName = n, ItemThreshold);
            data.NeedsItemMapping = data.HasAny;
            if (data.HasAny)
            {
                data.ItemGroups = OtherServices.getMasterNamesList(MasterConstants.IGRP_MAST, 0);
                data.AvailableUnits = OtherServices.getMasterNamesList(MasterConstants.UNIT_MAST, 0);
            }
            return data;
        }

        private static OcrMasterMappingDataDTO invoicePass(InvoiceDTO dto, short mastType, Func<ItemDetail, string> name,
            Action<ItemDetail, string> setName, int threshold)
        {
            var data = new OcrMasterMappingDataDTO();
            if (dto?.ItemEntries == null) return data;
            bool unit = mastType == MasterConstants.UNIT_MAST;
            List<string> masters = null;
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (ItemDetail row in dto.ItemEntries)
            {
                string ocrName = row == null ? null : name(row)?.Trim();
                if (string.IsNullOrEmpty(ocrName)) continue;
                int code = MasterHelper.masterName2CodeIfExist(ocrName, mastType);
                if (code == 0) code = MasterHelper.masterAlias2Code(ocrName, mastType);
                if (code != 0)
                {
                    setName(row, MasterHelper.masterCode2NameIfExist(code));
                    continue;
                }
                if (!seen.Add(ocrName)) continue;
                masters = masters ?? OtherServices.getMasterNamesList(mastType, 0);
                List<string> suggested = closest(ocrName, masters, threshold);
                data.MissingMasters.Add(new OcrPendingMasterDTO
                {
                    MasterType = unit ? OcrMasterKind.Unit : OcrMasterKind.Item,
                    OcrName = ocrName,
                    Name = ocrName,
                    PrintName = ocrName,
                    Action = OcrMasterAction.Create,
                    MainUnit = unit ? null : row.UnitName,
                    AltUnit = unit ? null : row.UnitName,
                    SuggestedMasters = string.Join(",", suggested)
                });
                foreach (string s in suggested)
                {
                    var list = unit ? data.SuggestedUnits : data.SuggestedItems;
                    if (!list.Contains(s)) list.Add(s);
                }
            }
            if (data.HasAny)
            {
                if (unit) data.AvailableUnits = masters; else data.AvailableItems = masters;
            }
            return data;
        }

        /// <summary>
        /// Carries out a unit or item pass: a mapped row takes the existing master's name, a created row makes the unit
        /// or item (failure throws with the reason); the invoice rows with the scanned name take the final one.
        /// </summary>
        public static void commitItemMappings(InvoiceDTO dto, OcrMasterMappingDataDTO data)
        {
            if (data?.MissingMasters == null) return;
            var chosen = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            bool unit = false;
            foreach (OcrPendingMasterDTO m in data.MissingMasters)
            {
                if (m == null || string.IsNullOrWhiteSpace(m.OcrName)) continue;
                unit = m.MasterType == OcrMasterKind.Unit;
                short mastType = unit ? MasterConstants.UNIT_MAST : MasterConstants.ITEM_MAST;
                string name;
                if (m.Action == OcrMasterAction.Map)
                {
                    name = (m.MapToName ?? "").Trim();
                    if (name.Length == 0) throw new InvalidOperationException("Choose the " + (unit ? "unit" : "item") + " to map '" + m.OcrName + "' to.");
                }
                else
                {
                    name = string.IsNullOrWhiteSpace(m.Name) ? m.OcrName.Trim() : m.Name.Trim();
                    if (!MasterHelper.MasterNameExist(name, mastType))
                    {
                        string msg = string.Empty;
                        bool ok = unit
                            ? new UnitMasterService().createUnitMaster(new UnitMastDTO
                            {
                                Name = name, Alias = m.Alias, PrintName = string.IsNullOrWhiteSpace(m.PrintName) ? name : m.PrintName,
                                MasterType = mastType, UQC = m.UQC, UQCEInvoice = m.UQCEInvoice, UQCEWayBill = m.UQCEWayBill
                            }, ref msg)
                            : new ItemService().createItem(new ItemDTO
                            {
                                Name = name, Alias = m.Alias, PrintName = string.IsNullOrWhiteSpace(m.PrintName) ? name : m.PrintName,
                                ParentGroup = m.ParentGroup, MainUnit = m.MainUnit, AltUnit = m.AltUnit, HSNCode = m.HSNCode, TaxCategory = m.TaxCategory
                            }, ref msg);
                        if (!ok)
                            throw new InvalidOperationException(string.IsNullOrEmpty(msg) ? "Could not create the " + (unit ? "unit" : "item") + " '" + name + "'." : msg);
                    }
                }
                chosen[m.OcrName.Trim()] = name;
            }
            foreach (ItemDetail row in dto?.ItemEntries ?? new List<ItemDetail>())
            {
                string current = unit ? row?.UnitName : row?.ItemName;
                if (current == null || !chosen.TryGetValue(current.Trim(), out string name)) continue;
                if (unit) row.UnitName = name; else row.ItemName = name;
            }
        }
    }
}
