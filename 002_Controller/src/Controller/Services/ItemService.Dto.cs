using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;

namespace Controller.Services
{
    /// <summary>
    /// The item master screens (ItemMast, the item imports, bulk item updates) save and load whole ItemDTOs; the
    /// repository keeps an item as its master row plus the XML record it was saved with. The record carries the
    /// master columns (Name, Alias, PrintName), the item group's name (the row's parent group), the HSN code and date-wise HSNs (read by getItemHSNAsOfDate) as elements and the whole DTO as JSON in a Dto element, so the DTO
    /// saved is the DTO loaded.
    /// </summary>
    public partial class ItemService
    {
        public bool createItem(ItemDTO dto, ref string errorMessage)
        {
            string msg = null;
            if (!Repo.createItem(toXml(dto), ref msg))
            {
                errorMessage = msg ?? (string.IsNullOrWhiteSpace(dto?.Name) ? "Name cannot be blank." : "'" + dto.Name.Trim() + "' already exists.");
                return false;
            }
            return true;
        }

        /// <summary>oldName is the item's name before the change.</summary>
        public bool modifyItem(string oldName, ItemDTO dto, ref string errorMessage)
        {
            string msg = null;
            if (!Repo.modifyItem(oldName, toXml(dto), ref msg))
            {
                errorMessage = msg ?? "'" + (dto?.Name ?? "").Trim() + "' already exists.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// The item of the name as it was last saved through createItem/modifyItem (with its master code); an
        /// item saved otherwise gives its master columns only; null when there is no such item.
        /// </summary>
        public ItemDTO getItemByName(string name)
        {
            string json = Repo.getItemByName(name);
            var master = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Master1Entity>(json);
            if (master == null) return null;
            ItemDTO dto = null;
            string xml = Repo.getItemXmlByName(name);
            if (!string.IsNullOrEmpty(xml))
            {
                string dtoJson = XElement.Parse(xml).Element("Dto")?.Value;
                if (!string.IsNullOrEmpty(dtoJson)) dto = JsonConvert.DeserializeObject<ItemDTO>(dtoJson);
            }
            if (dto == null) dto = new ItemDTO();
            // The master row's columns win over the saved record: others (the alias generator) change them.
            dto.Name = master.Name;
            dto.Alias = master.Alias;
            dto.PrintName = master.PrintName;
            dto.Code = master.Code;
            return dto;
        }

        private static string toXml(ItemDTO dto)
        {
            var root = new XElement("Item",
                new XElement("Name", dto?.Name ?? ""),
                new XElement("Alias", dto?.Alias ?? ""),
                new XElement("PrintName", dto?.PrintName ?? ""),
                new XElement("ParentGroup", dto?.ParentGroup ?? dto?.ParentGrpName ?? ""),
                new XElement("HSNCode", dto?.HSNCode ?? ""),
                new XElement("DateWiseHSNInfo", (dto?.DateWiseHSNInfo ?? new List<DateWiseHSN>()).Select(h =>
                    new XElement("DateWiseHSN", new XElement("HSN", h.HSN ?? ""), new XElement("wef", h.wef.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))))),
                new XElement("Dto", JsonConvert.SerializeObject(dto)));
            return root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
