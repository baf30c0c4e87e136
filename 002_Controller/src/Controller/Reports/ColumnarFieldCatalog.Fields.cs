using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;

namespace Controller.Reports
{
    // The catalogue of fields a columnar register's print format offers (ColumnarFieldCatalog.cs holds only
    // the cache fields). The tree holds no list of these fields beyond the names the register column screen's
    // own rules test (FrmAccRegColsViewModel: the PDC header fields and the account body fields), so the
    // catalogue is those fields, numbered in that order within their field type (6 header, 7 body); the
    // account and item master pickers list the masters themselves.
    public static partial class ColumnarFieldCatalog
    {
        private const int HEADER_FIELD = 6;
        private const int BODY_FIELD = 7;

        private static readonly (int fldType, string name, string category, int maxChar)[] catalogueFields =
        {
            (HEADER_FIELD, "TYPE_PDC/REGULAR", "Header", 10),
            (HEADER_FIELD, "PDC_DATE", "Header", 11),
            (BODY_FIELD, "ACC_NAME", "Account", 30),
            (BODY_FIELD, "ACC_ALIAS", "Account", 30),
            (BODY_FIELD, "ACC_GROUP", "Account", 30),
            (BODY_FIELD, "ACC_NAME_DR", "Account", 30),
            (BODY_FIELD, "ACC_ALIAS_DR", "Account", 30),
            (BODY_FIELD, "ACC_NAME_CR", "Account", 30),
            (BODY_FIELD, "ACC_ALIAS_CR", "Account", 30),
            (BODY_FIELD, "SHORT_NARRATION", "Narration", 30),
            (BODY_FIELD, "AMOUNT_TYPE", "Amount", 10),
        };

        static ColumnarFieldCatalog()
        {
            fieldCache = new Dictionary<int, List<PRFieldInfoDTO>>();
            cacheLock = new object();
        }

        /// <summary>The fields the register's format may use (a copy of the cached list).</summary>
        public static List<PRFieldInfoDTO> GetAvailableFields(int repId)
        {
            lock (cacheLock)
            {
                if (!fieldCache.TryGetValue(repId, out List<PRFieldInfoDTO> fields))
                {
                    fields = new List<PRFieldInfoDTO>();
                    foreach (var f in catalogueFields)
                        fields.Add(new PRFieldInfoDTO
                        {
                            FldTypeCode = f.fldType,
                            FldCode = fields.Count(x => x.FldTypeCode == f.fldType) + 1,
                            Name = f.name,
                            Caption = f.name,
                            Category = f.category,
                            MaxChar = f.maxChar,
                        });
                    fieldCache[repId] = fields;
                }
                return new List<PRFieldInfoDTO>(fields);
            }
        }

        /// <summary>Drops the register's cached fields, so the next read builds them again.</summary>
        public static void InvalidateCache(int repId)
        {
            lock (cacheLock) fieldCache.Remove(repId);
        }

        /// <summary>True when the catalogue files fields of the field type under the category.</summary>
        public static bool IsCategoryAllowedForArft(string category, int fldType)
            => catalogueFields.Any(f => f.fldType == fldType && string.Equals(f.category, category, StringComparison.OrdinalIgnoreCase));
    }
}
