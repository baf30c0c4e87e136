using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Helpers
{
    /// <summary>
    /// The field names a voucher import format may map: the settable members of the DTOs a voucher is saved with
    /// (InvoiceDTO for the header, ItemDetail for item rows, BSDetail for bill sundries, AccDetail for the body of an
    /// accounting voucher), written in the format's UPPER_SNAKE style, plus the names the import screens themselves test.
    /// </summary>
    public static partial class ImportVchFieldCatalog
    {
        // Names the import screens test by text (FrmImportInvVch / FrmPartyItemCols); they are valid whatever the DTOs hold.
        private static readonly string[] ScreenHeaderNames = { "VCH_NO", "DATE", "VCH_SERIES", "PARTY_NAME", "ACC_NAME", "ACC_ALIAS",
            "BILL_REF_NO", "BILL_REF_AMOUNT", "BILL_REF_DUE_DATE", "BILL_REF_GROUP", "GST_REPORT_BASIS", "MC_NAME", "NARRATION" };
        private static readonly string[] ScreenItemNames = { "ITEM_NAME", "ITEM_ALIAS", "PARTY_ITEM_CODE", "MULTIPLE_ALIAS", "QTY", "UNIT", "PRICE", "AMOUNT", "MC_NAME" };
        private static readonly string[] ScreenBsNames = { "BS_NAME", "BS_PERCENT", "BS_AMOUNT" };
        private static readonly string[] ScreenBodyNames = { "ACC_NAME", "ACC_ALIAS", "ACC_NAME_DR", "ACC_NAME_CR", "AMOUNT_DR", "AMOUNT_CR", "SHORT_NARRATION" };

        private static Dictionary<string, IList<string>> _componentsByType;

        /// <summary>Inventory import formats: those whose voucher type is an inventory voucher (CommonFnc.invVch).</summary>
        public static bool IsInventoryPrid(int prid)
        {
            int vchType = PridToVchType(prid);
            return vchType > 0 && CommonFnc.invVch(vchType);
        }

        /// <summary>The voucher type of an import report id (the inverse of the import screen's voucher-type list).</summary>
        public static int PridToVchType(int prid)
        {
            switch (prid)
            {
                case RepIDs.PRID_PURCHASE_INDENT: return VoucherConstants.PURCHASE_INDENT;
                case RepIDs.PRID_SALE_QUOTATION: return VoucherConstants.SALE_QUOTATION;
                case RepIDs.PRID_PURCHASE_QUOTATION: return VoucherConstants.PURCHASE_QUOTATION;
                case RepIDs.PRID_IMPORT_SALEORDER_FROM_EXCEL: return VoucherConstants.SALE_ORDER;
                case RepIDs.PRID_IMPORT_PURCORDER_FROM_EXCEL: return VoucherConstants.PURCHASE_ORDER;
                case RepIDs.PRID_IMPORT_SALE_VOUCHER_FROM_EXCEL: return VoucherConstants.SALE;
                case RepIDs.PRID_IMPORT_PURC_VOUCHER_FROM_EXCEL: return VoucherConstants.PURCHASE;
                case RepIDs.PRID_IMPORT_SALERET_VOUCHER_FROM_EXCEL: return VoucherConstants.SALE_RETURN;
                case RepIDs.PRID_IMPORT_PURCRET_VOUCHER_FROM_EXCEL: return VoucherConstants.PURCHASE_RETURN;
                case RepIDs.PRID_IMPORT_STKTFR_VOUCHER_FROM_EXCEL: return VoucherConstants.STOCK_TRANSFER;
                case RepIDs.PRID_IMPORT_MATISSUE_VOUCHER_FROM_EXCEL: return VoucherConstants.MATERIAL_ISSUE;
                case RepIDs.PRID_IMPORT_MATRCPT_VOUCHER_FROM_EXCEL: return VoucherConstants.MATERIAL_RECEIPT;
                case RepIDs.PRID_IMPORT_PAYMENT_VOUCHER_FROM_EXCEL: return VoucherConstants.PAYMENT;
                case RepIDs.PRID_IMPORT_RECEIPT_VOUCHER_FROM_EXCEL: return VoucherConstants.RECEIPT;
                case RepIDs.PRID_IMPORT_JOURNAL_VOUCHER_FROM_EXCEL: return VoucherConstants.JOURNAL;
                case RepIDs.PRID_IMPORT_CONTRA_VOUCHER_FROM_EXCEL: return VoucherConstants.CONTRA;
                case RepIDs.PRID_IMPORT_DEBIT_NOTE_FROM_EXCEL: return VoucherConstants.DR_NOTE;
                case RepIDs.PRID_IMPORT_CREDIT_NOTE_FROM_EXCEL: return VoucherConstants.CR_NOTE;
                default: return 0;
            }
        }

        /// <summary>Field kinds of a format: inventory vouchers have header, item and bill sundry fields, others header and body.</summary>
        public static IList<string> AvailableTypes(int prid)
        {
            return IsInventoryPrid(prid)
                ? new List<string> { TYPE_HEADER, TYPE_ITEM, TYPE_BS }
                : new List<string> { TYPE_HEADER, TYPE_BODY };
        }

        /// <summary>Sheet column names A..Z, AA..ZZ.</summary>
        public static IList<string> ExcelColumns()
        {
            var cols = new List<string>();
            for (char c = 'A'; c <= 'Z'; c++) cols.Add(c.ToString());
            for (char a = 'A'; a <= 'Z'; a++)
                for (char c = 'A'; c <= 'Z'; c++) cols.Add(a.ToString() + c);
            return cols;
        }

        /// <summary>Stored field kind number (print section id) to its label.</summary>
        public static string PrsubIdToType(int prsubId, bool isInventory)
        {
            switch (prsubId)
            {
                case RepIDs.PRSUBID_HEADER: return TYPE_HEADER;
                case RepIDs.PRSUBID_BODY_ITEM: return isInventory ? TYPE_ITEM : TYPE_BODY;
                case RepIDs.PRSUBID_BODY_BS: return TYPE_BS;
                case RepIDs.PRSUBID_BODY_ACCOUNT: return TYPE_BODY;
                default: return string.Empty;
            }
        }

        /// <summary>Field kind label to the stored number (print section id); 0 for an unknown label.</summary>
        public static int TypeToPrsubId(string type, bool isInventory)
        {
            switch (type)
            {
                case TYPE_HEADER: return RepIDs.PRSUBID_HEADER;
                case TYPE_ITEM: return RepIDs.PRSUBID_BODY_ITEM;
                case TYPE_BS: return RepIDs.PRSUBID_BODY_BS;
                case TYPE_BODY: return isInventory ? RepIDs.PRSUBID_BODY_ITEM : RepIDs.PRSUBID_BODY_ACCOUNT;
                default: return 0;
            }
        }

        /// <summary>Component names a field kind offers for the format's voucher type (empty for a kind the type lacks).</summary>
        public static IList<string> AvailableComponents(int prid, string type)
        {
            if (!AvailableTypes(prid).Contains(type ?? string.Empty)) return new List<string>();
            lock (_gate)
            {
                if (_componentsByType == null)
                {
                    _componentsByType = new Dictionary<string, IList<string>>
                    {
                        [TYPE_HEADER] = Build(ScreenHeaderNames, typeof(InvoiceDTO)),
                        [TYPE_ITEM] = Build(ScreenItemNames, typeof(ItemDetail)),
                        [TYPE_BS] = Build(ScreenBsNames, typeof(BSDetail)),
                        [TYPE_BODY] = Build(ScreenBodyNames, typeof(AccDetail)),
                    };
                }
                return _componentsByType[type];
            }
        }

        public static bool IsValidComponentFor(int prid, string type, string component)
        {
            return AvailableComponents(prid, type).Contains((component ?? string.Empty).Trim().ToUpperInvariant());
        }

        /// <summary>
        /// Default rows of a new format: date and voucher number, then the must-have item (inventory) or account and
        /// amount columns (accounting), in sheet columns A, B, C... No stored default layout exists in the tree, so only
        /// the fields the format's save requires are seeded. dateType and enableChallan change no default here (no rule
        /// for them is known); MC at item level adds the item's material centre.
        /// </summary>
        public static List<OtherServicesExt.ImportVchFormatField> BuildDefaultRows(int prid, int dateType, bool enableChallan, bool mcAtItemLevel)
        {
            bool inv = IsInventoryPrid(prid);
            var rows = new List<(int type, string name)> { (RepIDs.PRSUBID_HEADER, "DATE"), (RepIDs.PRSUBID_HEADER, "VCH_NO") };
            if (inv)
            {
                rows.Add((RepIDs.PRSUBID_HEADER, "PARTY_NAME"));
                rows.Add((RepIDs.PRSUBID_BODY_ITEM, "ITEM_NAME"));
                if (mcAtItemLevel) rows.Add((RepIDs.PRSUBID_BODY_ITEM, "MC_NAME"));
                rows.Add((RepIDs.PRSUBID_BODY_ITEM, "QTY"));
                rows.Add((RepIDs.PRSUBID_BODY_ITEM, "PRICE"));
                rows.Add((RepIDs.PRSUBID_BODY_ITEM, "AMOUNT"));
            }
            else
            {
                rows.Add((RepIDs.PRSUBID_BODY_ACCOUNT, "ACC_NAME"));
                rows.Add((RepIDs.PRSUBID_BODY_ACCOUNT, "AMOUNT_DR"));
                rows.Add((RepIDs.PRSUBID_BODY_ACCOUNT, "AMOUNT_CR"));
            }
            var cols = ExcelColumns();
            return rows.Select((r, i) => new OtherServicesExt.ImportVchFormatField
            {
                SrNo = i + 1, FldType = r.type, FldName = r.name, FldCaption = r.name, ExcelColValue = cols[i]
            }).ToList();
        }

        /// <summary>Builds the component lists once, before an import run reads them row by row.</summary>
        public static void PrewarmFieldMeta(int prid)
        {
            foreach (var t in AvailableTypes(prid)) AvailableComponents(prid, t);
        }

        private static IList<string> Build(IEnumerable<string> screenNames, Type dto)
        {
            var names = new List<string>(screenNames);
            foreach (var p in dto.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanWrite || p.GetIndexParameters().Length > 0) continue;
                var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                if (!(t.IsPrimitive || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime))) continue;
                string n = ToUpperSnake(p.Name);
                if (!names.Contains(n)) names.Add(n);
            }
            return names;
        }

        /// <summary>VchNo -> VCH_NO, HSNCode -> HSN_CODE.</summary>
        internal static string ToUpperSnake(string name)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (i > 0 && char.IsUpper(c) && (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]) && char.IsUpper(name[i - 1]))))
                    sb.Append('_');
                sb.Append(char.ToUpperInvariant(c));
            }
            return sb.ToString();
        }
    }
}
