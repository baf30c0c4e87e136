/*
 * Holds one transaction line as plain data. Most fields describe an item on a document: its codes,
 * rate, discount, GST and TCS values, stock and posting flags, and cost-centre and posting stamps.
 * Public auto-properties at the end carry voucher header values. No member computes or checks
 * anything, so each value is only what a caller or mapper assigns. Nearly every field is nullable,
 * so null, rather than zero or false, marks a value that was never set. The public properties have
 * their own backing storage, so setting VchNo, for example, leaves INV_NO_Tran_Year and every
 * other field untouched.
 */
using System;

namespace Domain.Entities
{
    public partial class Tran1Entity
    {
        /// <summary>
        /// This is the one non-nullable field in the list, an int that starts at 0 rather than
        /// null, so an unset branch number cannot be told apart from branch 0.
        /// </summary>
        private int Branch_No_Tran_Year;
        private short? Year_Div_Tran_Year;
        /// <summary>
        /// The date and the time are separate DateTime? fields, and nothing here joins them or
        /// keeps them consistent with each other.
        /// </summary>
        private DateTime? DOC_DATE_Tran_Year;
        private DateTime? DOC_TIME_Tran_Year;
        private short? Type_Of_Order_Tran_Year;
        private string INV_NO_Tran_Year;
        private int? Receipt_No_Tran_Year;
        private int? Journal_No_Tran_Year;
        private int? Payment_No_Tran_Year;
        private int? Doc_No_Tran_Year;
        private int? Sysdate_Time_Tran_Year;
        private int? Class_Code_Tran_Year;
        private int? SubClass_Code_Tran_Year;
        private int? Item_Code_Tran_Year;
        private int? Size_Code_Tran_Year;
        private int? Flavour_Code_Tran_Year;
        private int? BarCode_Tran_Year;
        private int? Item_Ctrl_No_Tran_Year;
        /// <summary>
        /// Rates, quantities and amounts are double?, so decimal values such as 0.1 are held only
        /// approximately, and a sum of several can differ from the exact decimal total in its last
        /// places.
        /// </summary>
        private double? ItemRate_Tran_Year;
        private double? Disc_Amt_On_DiscPer_Tran_Year;
        private double? Net_Amt_After_Disc_Tran_Year;
        private double? Bill_Qty_Tran_Year;
        private double? Bill_Amt_Tran_Year;
        /// <summary>
        /// The bool? flags have three states: true, false and null. A null flag is neither set nor
        /// cleared, and code that reads it must handle that case.
        /// </summary>
        private bool? IsDeal_Tran_Year;
        private string ItemDescription_Tran_Year;
        /// <summary>
        /// The GST percentage and GSTCode are independent fields, and nothing here derives one from
        /// the other.
        /// </summary>
        private double? ItemGST_Percentage_Tran_Year;
        private short? GSTCode_Tran_Year;
        private double? GST_Amt_Tran_Year;
        private double? NetInclusiveRate_Tran_Year;
        private double? Net_Amt_After_Dic_Inc_Gst_Tran_Year;
        private bool? IsPriceChanged_Tran_Year;
        private bool? IsProperDiscPer_Tran_Year;
        private bool? IsQtyChange_Tran_Year;
        private bool? IsMrpOverWrite_Tran_Year;
        private short? Counter_Code_Tran_Year;
        private short? Store_Code_Tran_Year;
        private short? Counter_Status_Tran_Year;
        private short? Posting_Status_Tran_Year;
        private bool? IsItemOut_Tran_Year;
        private bool? IsLock_Tran_Year;
        /// <summary>
        /// Cost-centre and posting times are strings beside DateTime? dates. The type therefore
        /// enforces no time format, and an empty string and null are distinct values.
        /// </summary>
        private string Cost_Center_Tran_Year;
        private DateTime? Cost_Center_Date_Tran_Year;
        private string Cost_Center_Time_Tran_Year;
        private DateTime? Posting_Date_Tran_Year;
        private string Posting_Time_Tran_Year;
        private DateTime? Deal_Start_Date_Tran_Year;
        private short? Deal_Day_No_Tran_Year;
        private bool? IsItemUpdatedInStock_Tran_Year;
        private bool? IsRedeem_Tran_Year;
        private short? Pur_Rate_Ctrl_No_Tran_Year;
        private bool? IsFIFORateCtrl_Tran_Year;
        private short? IS_Bad_Item_Ctrl_No_Tran_Year;
        /// <summary>
        /// Billed and accepted online quantities are separate double? fields, and nothing here
        /// keeps the accepted quantity at or below the billed one.
        /// </summary>
        private double? OnlineOrderBillQty_Tran_Year;
        private double? OnlineOrderAcceptQty_Tran_Year;
        private short? Store_Code_Disc_Ctrl_No_Tran_Year;
        private bool? IsItemPOSTED_Tran_Year;
        private bool? IsLastInTractn_Tran_Year;
        private double? ALTERNATE_ITEM_EXCESS_QTY_Tran_Year;
        private short? BuyGroup_Code_Tran_Year;
        private bool? Is_Deal_Service_Item_Tran_Year;
        private short? Deal_Code_Tran_Year;
        private short? Offer_Code_Tran_Year;
        private double? MRP_Rate_Tran_Year;
        private string ItemDescriptionWithHindi_Tran_Year;
        private string Courier_Name_Tran_Year;
        private string Comment_Tran_Year;
        private DateTime? Serv_Start_Date_Tran_Year;
        private DateTime? Serv_End_Date_Tran_Year;
        private short? Item_Manufacturing_Year_tran_Year;
        private short? Net_Expiry_After_Month_Tran_Year;
        private short? Item_Expiry_After_Month_Tran_Year;
        private short? Item_Packing_Tran_Year;
        private short? POS_Extra_Item_Ctrl_No_Temp_Year;
        private short? PromoRetAreaId_Tran_Year;
        /// <summary>
        /// The TCS source ids are short?, so each holds null or a value from -32,768 to 32,767.
        /// </summary>
        private short? Tcs_ItemExcise_From_Id_Tran_Year;
        private short? Tcs_ItemExcise_From_Sale_Year_Id_Tran_Year;
        private short? Tcs_ItemExcise_From_Sale_Year_Range_Id_Tran_Year;
        private short? Tcs_ItemExcise_From_Customer_Id_Tran_Year;
        private bool? IsRateMinusItem_Tran_Year;
        private bool? Is_ExciseItem_Tran_Year;
        private bool? IS_Tcs_Item_Tran_Year;
        private short? Tcs_From_Zone_Id_Tran_Year;
        private int? Bahi_No_Tran_Year;
        private string ItemUnit_Tran_Year;
        private string PromoRetArea_Tran_Year;
        private string Item_TCS_ITEM_ROUNDOFFTYPE_Tran_Year;
        private short? Tcs_From_Division_Id_Tran_Year;
        private short? Tcs_From_Area_Executive_Id_Tran_Year;
        /// <summary>
        /// TCS status is a bool? rather than a code, so it carries only true, false or unset.
        /// </summary>
        private bool? Tcs_Status_Tran_Year;
        private short? Total_Tcs_Rate_slab_Number_Tran_Year;
        private short? Ecom_Site_Xref_No_Tran_Year;
        private short? Bogo_Code_Tran_Year;
        private short? Offer_Xref_No_Tran_Year;
        private string Tcs_Invoice_No_Tran_Year;
        private short? TRAN_ACCESS_NO_TRANSACTION_YEAR_Tran_Year;
        private short? Tran_Loyalty_Action_Code_Tran_Year;
        private short? Sub_Class_Mapping_No_Tran_Year;
        private bool? Is_Igst_Billing_Tran_Year;
        private bool? Is_Offline_Movement_Tran_Year;
        private short? Store_Category_Type_No_Tran_Year;
        private short? Sub_Class_P_Class_L_Tran_Year;
        private short? C_LPG_N_Tran_Year;
        private string Tran_EDC_Serial_Number_Tran_Year;
        private string Tran_Error_Code_Tran_Year;
        private DateTime? Tcs_Invoice_No_Date_Tran_Year;
        private string Uploaded_From_Asset_Time_Tran_Year;
        private string Product_Type_Tran_Year;
        private string Lot_No_Tran_Year;
        private string Rate_Change_On_Time_Tran_Year;
        private string Rate_Start_Time_Tran_Year;
        private string Receipt_Type_Tran_Year;
        private string SubClassDesc_Tran_Year;
        private string Mrp_Or_Computer_Rate_Tran_Year;
        private string Barcode_Creation_Parameter_Tran_Year;
        private string Receipt_Refund_No_Tran_Year;
        private string Item_From_Chiller_Or_Godown_Tran_Year;
        private string Affix_Price_Tran_Year;
        private bool? Is_Adjustment_Tran_Year;

        // Voucher header columns the screens read by these names.
        public int VchCode { get; set; }
        /// <summary>
        /// Unlike VchCode above, these header values are nullable. A fresh object therefore has
        /// VchCode 0 while VchType, Date, VchNo and the rest are null.
        /// </summary>
        public int? VchType { get; set; }
        public DateTime? Date { get; set; }
        public string VchNo { get; set; }
        public int? VchSeriesCode { get; set; }
        public int? MasterCode1 { get; set; }
        /// <summary>
        /// The base-currency amount is a double?, held approximately like the line amounts above.
        /// </summary>
        public double? VchAmtBaseCur { get; set; }
    }
}
