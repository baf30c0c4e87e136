using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF.Helpers
{
    /// <summary>
    /// Common work of the master repositories over Master1: masters of one master type are found
    /// by name (case and surrounding spaces ignored) or code, added under the next free code and
    /// renamed. A master handed to the services is the JSON of its Master1Entity row.
    /// </summary>
    public static class ShortMasterStore
    {
        public static Master1Entity FindByName(IMasterDbContext db, short masterType, string name)
        {
            string key = (name ?? string.Empty).Trim().ToUpperInvariant();
            return db.Master1Set.Where(m => m.MasterType == masterType).ToList()
                .FirstOrDefault(m => (m.Name ?? string.Empty).Trim().ToUpperInvariant() == key);
        }

        /// <summary>
        /// True when a master of the type other than code already has the name (case and
        /// surrounding spaces ignored). Safe after the record itself was renamed in memory.
        /// </summary>
        public static bool NameUsedByOther(IMasterDbContext db, short masterType, string name, long code)
        {
            string key = (name ?? string.Empty).Trim().ToUpperInvariant();
            return db.Master1Set.Where(m => m.MasterType == masterType && m.Code != code).ToList()
                .Any(m => (m.Name ?? string.Empty).Trim().ToUpperInvariant() == key);
        }

        /// <summary>
        /// The name target would have after ApplyJson(target, json, fieldnames), worked out on a copy
        /// so the tracked record stays as it is until the change is accepted.
        /// </summary>
        public static string NameAfterApply(Master1Entity target, string json, string fieldnames = null)
        {
            var probe = JsonConvert.DeserializeObject<Master1Entity>(JsonConvert.SerializeObject(target));
            ApplyJson(probe, json, fieldnames);
            return probe.Name;
        }

        /// <summary>
        /// Copies every column of source (scalar read/write properties, Code and MasterType excepted)
        /// into target, nulls included.
        /// </summary>
        public static void CopyColumns(Master1Entity target, Master1Entity source)
        {
            foreach (var prop in typeof(Master1Entity).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!prop.CanRead || !prop.CanWrite || prop.Name == nameof(Master1Entity.Code) || prop.Name == nameof(Master1Entity.MasterType)) continue;
                Type t = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                if (!(t.IsPrimitive || t == typeof(string) || t == typeof(DateTime))) continue;
                prop.SetValue(target, prop.GetValue(source));
            }
        }

        /// <summary>
        /// Adds a master of the type with every column of entity.
        /// </summary>
        public static Master1Entity CreateFromEntity(IMasterDbContext db, short masterType, Master1Entity entity, ref string errorMessage)
        {
            if (entity == null)
            {
                errorMessage = "No master data.";
                return null;
            }
            return Create(db, masterType, entity.Name, ref errorMessage, m =>
            {
                string name = m.Name;
                CopyColumns(m, entity);
                m.Name = name;
                if (string.IsNullOrWhiteSpace(m.PrintName)) m.PrintName = name;
                m.CreatedOn = m.CreatedOn ?? DateTime.Now;
            });
        }

        /// <summary>
        /// Updates every column of the master of the type named oldName from entity (its code and
        /// type kept); a blank name or one another master of the type has is refused.
        /// </summary>
        public static Master1Entity ModifyFromEntity(IMasterDbContext db, short masterType, string oldName, Master1Entity entity, ref string errorMessage)
        {
            var master = FindByName(db, masterType, oldName);
            if (master == null)
            {
                errorMessage = "'" + oldName + "' not found.";
                return null;
            }
            if (entity == null || string.IsNullOrWhiteSpace(entity.Name))
            {
                errorMessage = "Name cannot be blank.";
                return null;
            }
            if (NameUsedByOther(db, masterType, entity.Name, master.Code))
            {
                errorMessage = "'" + entity.Name.Trim() + "' already exists.";
                return null;
            }
            CopyColumns(master, entity);
            master.Name = entity.Name.Trim();
            if (string.IsNullOrWhiteSpace(master.PrintName)) master.PrintName = master.Name;
            master.ModifiedOn = DateTime.Now;
            new MasterServiceRepository(db).setApprovalOnSave(master);
            Help1Store.Keep(db, master);
            db.SaveChanges();
            return master;
        }

        public static Master1Entity FindByCode(IMasterDbContext db, short masterType, long code)
            => db.Master1Set.FirstOrDefault(m => m.MasterType == masterType && m.Code == code);

        /// <summary>
        /// The code of a new master: after the highest in use, and never below 1001, since the screens take
        /// codes 1 to 999 for pre-defined masters (which they refuse to delete or copy).
        /// </summary>
        public static int NextCode(IMasterDbContext db) => Math.Max((db.Master1Set.Select(m => (int?)m.Code).Max() ?? 0) + 1, 1001);

        public static string ToJson(Master1Entity master) => master == null ? null : JsonConvert.SerializeObject(master);

        /// <summary>
        /// Adds a master of the type with the name; fill sets its other columns first. A blank or
        /// already used name is refused through errorMessage.
        /// </summary>
        public static Master1Entity Create(IMasterDbContext db, short masterType, string name, ref string errorMessage, Action<Master1Entity> fill = null)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                errorMessage = "Name cannot be blank.";
                return null;
            }
            if (FindByName(db, masterType, name) != null)
            {
                errorMessage = "'" + name.Trim() + "' already exists.";
                return null;
            }
            var master = new Master1Entity { MasterType = masterType, Name = name.Trim(), PrintName = name.Trim(), CreatedOn = DateTime.Now };
            fill?.Invoke(master);
            master.MasterType = masterType;
            master.Code = NextCode(db);
            new MasterServiceRepository(db).setApprovalOnSave(master);
            db.Master1Set.Add(master);
            Help1Store.Keep(db, master);
            db.SaveChanges();
            return master;
        }

        /// <summary>
        /// Renames the master oldName to newName; a missing master or a newName used by another
        /// master of the type is refused.
        /// </summary>
        public static Master1Entity Rename(IMasterDbContext db, short masterType, string oldName, string newName, ref string errorMessage)
        {
            var master = FindByName(db, masterType, oldName);
            if (master == null)
            {
                errorMessage = "'" + oldName + "' not found.";
                return null;
            }
            if (string.IsNullOrWhiteSpace(newName))
            {
                errorMessage = "Name cannot be blank.";
                return null;
            }
            var clash = FindByName(db, masterType, newName);
            if (clash != null && clash.Code != master.Code)
            {
                errorMessage = "'" + newName.Trim() + "' already exists.";
                return null;
            }
            if (string.Equals(master.PrintName, master.Name, StringComparison.Ordinal)) master.PrintName = newName.Trim();
            master.Name = newName.Trim();
            master.ModifiedOn = DateTime.Now;
            Help1Store.Keep(db, master);
            db.SaveChanges();
            return master;
        }

        /// <summary>
        /// Copies the child elements of an XML record (&lt;Master&gt;&lt;Name&gt;..&lt;/Name&gt;..&lt;/Master&gt;)
        /// into the Master1Entity properties of the same names.
        /// </summary>
        public static void FillFromXml(Master1Entity master, string xmlData)
        {
            if (string.IsNullOrWhiteSpace(xmlData)) return;
            var root = XElement.Parse(xmlData);
            foreach (var element in root.Elements())
            {
                var prop = typeof(Master1Entity).GetProperty(element.Name.LocalName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (prop == null || !prop.CanWrite || prop.Name == nameof(Master1Entity.Code) || prop.Name == nameof(Master1Entity.MasterType)) continue;
                Type t = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                if (!(t.IsPrimitive || t == typeof(string) || t == typeof(DateTime))) continue;
                string text = element.Value;
                object value = string.IsNullOrEmpty(text) && t != typeof(string) ? null : Convert.ChangeType(text, t, System.Globalization.CultureInfo.InvariantCulture);
                prop.SetValue(master, value);
            }
        }
    
        /// <summary>
        /// Copies from the JSON of a Master1Entity record into target the properties named in
        /// fieldnames (comma separated); with no names, every property the record sets (not null).
        /// Code and MasterType are never copied.
        /// </summary>
        public static void ApplyJson(Master1Entity target, string json, string fieldnames = null)
        {
            if (string.IsNullOrWhiteSpace(json)) return;
            var record = JsonConvert.DeserializeObject<Master1Entity>(json);
            var names = (fieldnames ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToList();
            foreach (var prop in typeof(Master1Entity).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!prop.CanRead || !prop.CanWrite || prop.Name == nameof(Master1Entity.Code) || prop.Name == nameof(Master1Entity.MasterType)) continue;
                object value = prop.GetValue(record);
                bool listed = names.Any(n => string.Equals(n, prop.Name, StringComparison.OrdinalIgnoreCase));
                if (names.Count > 0 ? listed : value != null)
                    prop.SetValue(target, value);
            }
        }
    }
}
