/*
 * Carries one group master record as plain auto-properties, with no methods, validation or derived
 * values. Numbers start at zero and flags at false. Strings, the two double arrays, the
 * StockParamDetail list and ApprovalDetails all start as null. Any field the filling code skips
 * therefore reaches readers in that default state, and nested members need a null check before
 * use.
 */
using System.Collections.Generic;
using Controller.Constants;

namespace Controller.DTOs
{
    public partial class GroupMastDTO
    {
        public short GroupType { get; set; }
        public long GroupId { get; set; }
        public string GroupCode { get; set; }
        public string GroupName { get; set; }
        public string AliasName { get; set; }
        public bool IsPrimary { get; set; }
        public string ParentGroupName { get; set; }
        public string Nature { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public bool IsSystemGroup { get; set; }
        public string ShortName { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// CreatedOn and ModifiedOn are strings rather than DateTime, so no date format is enforced
        /// here and any parsing happens wherever they are read.
        /// </summary>
        public string CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public int ParentGroupId { get; set; }
        public short Level { get; set; }
        public int SeqNo { get; set; }
        public int BranchId { get; set; }
        public int UserId { get; set; }
        public int SortOrder { get; set; }
        public string HSNCode { get; set; }
        public bool IsTaxable { get; set; }
        public double TaxRate { get; set; }
        public int TaxGroupId { get; set; }
        public int UnitId { get; set; }
        public bool AllowDiscount { get; set; }
        public string DiscountType { get; set; }
        public bool AllowBatch { get; set; }
        public int ReorderDays { get; set; }
        public int CreditDays { get; set; }
        public int ExpiryAlertDays { get; set; }
        public string ImagePath { get; set; }
        public string Description { get; set; }
        public string ModifiedOn { get; set; }
        public bool UseStockParams { get; set; }
        public double DiscountPct { get; set; }
        /// <summary>
        /// RatePercents and MarkupPercents have no fixed length set here; how many slots each holds
        /// and what each slot means is decided by the code that fills them, and both stay null
        /// until assigned.
        /// </summary>
        public double[] RatePercents { get; set; }
        public bool UseMarkup { get; set; }
        public double MarkupPct { get; set; }
        public double[] MarkupPercents { get; set; }
        public int SalesLedgerId { get; set; }
        public int PurchaseLedgerId { get; set; }
        public List<StockParamDetail> StockParamDetails { get; set; }
        public string Tag1 { get; set; }
        public string Tag2 { get; set; }
        public string Tag3 { get; set; }
        public bool IsApproved { get; set; }
        public bool NeedsApproval { get; set; }
        public ApprovalDetailsDTO ApprovalDetails { get; set; }
    }
}
